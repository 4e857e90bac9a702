/*
 * Starts a group of Requests together on one MonoBehaviour and reports them as one request once
 * all have finished. Unlike the sequential group it keeps no stored result: IsDone, IsSuccess and
 * ErrorString are recomputed from the members on every read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanleVan.Framework.Web.Request {
    public class SimultaneousRequests : IRequest
    {
        private readonly List<Request> _requests;
        private bool _aborted;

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

        public bool IsDone
        {
            get {
                // True only when every member is done; an empty group counts as done.
                bool result = true;
                for(int i = 0; i < _requests.Count; i++)
                    result &= _requests[i].IsDone;
                return result;
            }
        }

        public bool IsSuccess
        {
            get {
                // Reads each member's IsSuccess, which throws while that member is unfinished, so
                // this is readable only once IsDone is true; an empty group succeeds.
                bool result = true;
                for(int i = 0; i < _requests.Count; i++)
                    result &= _requests[i].IsSuccess;
                return result;
            }
        }

        public string ErrorString
        {
            get {
                // Returns the first non-null error text in list order, not the first failure in
                // time; like IsSuccess it throws for an unfinished member.
                foreach (Request request in _requests) {
                    if (request.ErrorString != null) return request.ErrorString;
                }
                return null;
            }
        }

        public SimultaneousRequests(IEnumerable<Request> requests) {
          _requests = new List<Request>(requests);
        }

        public SimultaneousRequests(params Request[] requests) {
          _requests = new List<Request>(requests);
        }

        public Coroutine Execute(MonoBehaviour behavior) {
          InvokeStarted();
          return behavior.StartCoroutine(DoRequests(behavior));
        }

        public void Abort() {
            _aborted = true;
            foreach (Request request in _requests)
                request.Abort();
        }

        private System.Collections.IEnumerator DoRequests(MonoBehaviour behavior) {
            List<Coroutine> coroutines = new List<Coroutine>(_requests.Count);
            foreach (Request request in _requests)
                coroutines.Add(request.Execute(behavior));
            // The total wait therefore follows the slowest member, for example members taking 1 s
            // and 3 s are both finished after about 3 s.
            foreach (Coroutine coroutine in coroutines)
                yield return coroutine;
            // All done
            // An aborted group ends here, marked neither succeeded nor failed.
            if (_aborted)
                yield break;
            // Success is judged across all members, so one failure among five raises Failed for
            // the group, after each member has raised its own events.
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
