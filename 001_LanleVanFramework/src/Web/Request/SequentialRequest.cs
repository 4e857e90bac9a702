/*
 * Runs a fixed list of Requests one after another on the same MonoBehaviour and reports the group
 * as a single request. Each request starts only after the previous one's coroutine has finished,
 * and the first failure stops the chain and supplies the group's error text. Results are stored
 * once at the end, so IsSuccess reads false and ErrorString null until then.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanleVan.Framework.Web.Request {
    public class SequentialRequest : IRequest
    {
        /// <summary>
        /// Copied at construction, so later changes to the caller's collection do not affect the
        /// sequence.
        /// </summary>
        readonly List<Request> _requests;
        bool _isDone;
        bool _isSuccess;
        string _errorString;
        bool _aborted;

        private EventHandler Started;
        public void AddStartedHandler(EventHandler handler) {
          Started += handler;
        }
        public void RemoveStartedHandler(EventHandler handler) {
          Started -= handler;
        }

        private EventHandler Succeeded;
        public void AddSucceededHandler(EventHandler handler) {
          Succeeded += handler;
        }
        public void RemoveSucceededHandler(EventHandler handler) {
          Succeeded -= handler;
        }

        private EventHandler Failed;
        public void AddFailedHandler(EventHandler handler) {
          Failed += handler;
        }
        public void RemoveFailedHandler(EventHandler handler) {
          Failed -= handler;
        }

        public bool IsDone {
            get {
                return _isDone;
            }
        }

        public bool IsSuccess {
            get {
                return _isSuccess;
            }
        }

        public string ErrorString {
            get {
                return _errorString;
            }
        }

        public SequentialRequest(IEnumerable<Request> requests) {
          _requests = new List<Request>(requests);
        }

        public SequentialRequest(params Request[] requests) {
          _requests = new List<Request>(requests);
        }

        public Coroutine Execute(MonoBehaviour behavior) {
          InvokeStarted();
          return behavior.StartCoroutine(DoRequests(behavior));
        }

        public void Abort() {
            _aborted = true;
            // Aborts every request, including ones that have not started yet.
            foreach (Request request in _requests)
                request.Abort();
        }

        private System.Collections.IEnumerator DoRequests(MonoBehaviour behavior) {
            bool isSuccess = true;
            foreach (Request request in _requests) {
                yield return request.Execute(behavior);
                // Safe to read here because Request.DoRequest sets its done flag before ending.
                // Example: with three requests where the second fails, the third never runs and
                // the second's error text is kept; an empty list succeeds at once.
                if (!request.IsSuccess) {
                    isSuccess = false;
                    _errorString = request.ErrorString;
                    break;
                }
            }
            // All done
            _isDone = true;
            // After an abort the request running at the time reports the error "aborted", so the
            // chain has already stopped and the group is stored as failed even though no event
            // follows.
            _isSuccess = isSuccess;
            // An aborted sequence ends here, marked neither succeeded nor failed.
            if (_aborted)
                yield break;
            if (IsSuccess) InvokeSucceeded();
            else InvokeFailed();
        }

        private void InvokeStarted() {
          EventHandler started = Started;
          if (started != null) started(this, EventArgs.Empty);
        }

        private void InvokeSucceeded() {
          EventHandler succeeded = Succeeded;
          if (succeeded != null) succeeded(this, EventArgs.Empty);
        }

        private void InvokeFailed() {
          EventHandler failed = Failed;
          if (failed != null) failed(this, EventArgs.Empty);
        }
    }
}
