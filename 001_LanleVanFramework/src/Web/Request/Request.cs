/*
 * Wraps one TextWebRequest, runs it as a coroutine on a caller's MonoBehaviour and turns the
 * outcome into Started, Succeeded or Failed notifications. Execute raises Started, then DoRequest
 * waits for the transfer, marks the request done, lets a subclass check the response through
 * OnVerifySuccess and reports the result. IsSuccess, ErrorString and RawData throw until that done
 * flag is set, so callers should read them only from handlers or after the returned coroutine
 * finishes.
 */
using System;
using System.Text;
using LanleVan.Framework.Log;
using UnityEngine;

namespace LanleVan.Framework.Web.Request {
	public abstract class Request : IRequest {

		// Class Definition ...
		private static Notify Log = Notify.GetInstance(typeof(Request));

		// Events ...
		private EventHandler Started = null;
		public void AddStartedHandler(EventHandler handler) {
			Started += handler;
		}
		public void RemoveStartedHandler(EventHandler handler) {
			Started -= handler;
		}
		
		private EventHandler Succeeded = null;
		public void AddSucceededHandler(EventHandler handler) {
			Succeeded += handler;
		}
		public void RemoveSucceededHandler(EventHandler handler) {
			Succeeded -= handler;
		}

		private EventHandler Failed = null;
		public void AddFailedHandler(EventHandler handler) {
			Failed += handler;
		}
		public void RemoveFailedHandler(EventHandler handler) {
			Failed -= handler;
		}

		// Members ...
        protected bool _isDone;
        protected bool _error;
        protected string _errorString;
        bool _aborted;
        TextWebRequest _textWebRequest;
        protected TextWebRequest textWebRequest {
            get { return this._textWebRequest; }
            set { this._textWebRequest = value; }
        }

        public bool IsDone {
            get {
		    	return this._isDone;
            }
        }
        public bool IsSuccess {
            get {
                ThrowIfNotReady();
                // Success needs both no transport error and no failure flagged by a subclass
                // through _error.
                return (!_error) && textWebRequest.Error == null;
            }
        }
        public string ErrorString {
            get {
                ThrowIfNotReady();
                // A transport error, including "aborted", takes precedence over a message a
                // subclass stored.
                return textWebRequest.Error ?? _errorString;
            }
        }

        public Request(TextWebRequest webRequest) {
            // Copies the wrapped request's state, so an already finished or aborted request can be
            // read without calling Execute.
            this._isDone = webRequest.IsDone;
            textWebRequest = webRequest;
        }

        public virtual Coroutine Execute(MonoBehaviour behavior) {
            InvokeStarted();
            return behavior.StartCoroutine(DoRequest(behavior));
        }

        public virtual void Abort() {
            _aborted = true;
            textWebRequest.Abort();
        }

        public override string ToString() {
            StringBuilder strBldr = new StringBuilder();
            strBldr.Append("URL: " + textWebRequest.Url + "\n");
            if(IsSuccess) {
                strBldr.Append("Request Successful!\n");
            } else {
                strBldr.Append("Request Failed: " + ErrorString + "\n");
            }
            strBldr.Append("\n");
            strBldr.Append("*** Raw Data Begin ***\n");
            strBldr.Append(RawData);
            strBldr.Append("*** Raw Data End ***\n");
            return strBldr.ToString();
        }

        public string RawData {
            get {
                ThrowIfNotReady();
                if (textWebRequest.Error != null)
                    return "";
                return textWebRequest.Text;
            }
        }

        protected void ThrowIfNotReady() {
            if(!IsDone) throw new InvalidOperationException("Cannot retrieve the result of a Request until it has completed. URL: " + textWebRequest.Url);;
        }

        protected void ThrowIfError() {
            if(!IsSuccess) throw new InvalidOperationException("Cannot retrieve the result of a Request because there was an error. URL: " + textWebRequest.Url);
        }

		protected virtual System.Collections.IEnumerator DoRequest(MonoBehaviour behavior) {
			yield return textWebRequest.Execute(behavior);
			this._isDone = true;
			// An aborted request ends here, neither verified nor marked as failed.
			if (_aborted)
				yield break;
			// Verification runs only after a transfer without an error text; a subclass that sets
			// _error here turns it into a failure, because IsSuccess is read afterwards.
			if (string.IsNullOrEmpty(textWebRequest.Error) == true)
				OnVerifySuccess();

			if (IsSuccess) {
				OnSucceeded();
				InvokeSucceeded();
			}
			else {
				// Formatting this calls ToString, so the warning carries the URL, the error and
				// the raw body.
				Log.Warning("A web request failed ({0}): {1}", System.DateTime.Now, this);
				InvokeFailed();
			}

		}
        protected virtual void OnVerifySuccess() {
            // no-op
        }
		protected virtual void OnSucceeded() {
		    // no-op
		}

        void InvokeStarted() 
		{
		  // Reading the delegate into a local before the null check keeps the checked value and
		  // the invoked value the same.
		  EventHandler started = Started;
		  if (started != null) started(this, EventArgs.Empty);
		}

		void InvokeSucceeded() 
		{
		  EventHandler succeeded = Succeeded;
		  if (succeeded != null) succeeded(this, EventArgs.Empty);
		}

		void InvokeFailed() 
		{
		  EventHandler failed = Failed;
		  if (failed != null) failed(this, EventArgs.Empty);
		}
	}
}
