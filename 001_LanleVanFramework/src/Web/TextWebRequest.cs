/*
 * Fetches a URL as text through Unity's WWW class, as a GET or, when form data is given, a POST
 * with headers, and retries failed transfers. Execute starts a coroutine that polls the current
 * WWW each frame and replaces it after an error; Abort sets a flag that ends the polling and makes
 * Error report "aborted". Until Execute has created a WWW, Error, Text and ResponseHeaders cannot
 * be read unless the request was aborted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanleVan.Framework.Log;

namespace LanleVan.Framework.Web {
    public class TextWebRequest {
      private static Notify Log = Notify.GetInstance(typeof(TextWebRequest));

      /// <summary>
      /// Counts retries after the first attempt, so at most four transfers are made.
      /// </summary>
      const int AUTO_RETRIES = 3;
      private WWW _www;
      private string _url;
      private bool _aborted = false;
      private WWWForm _postData;
      private Hashtable _requestHeaders;

      public TextWebRequest(string url) {
            Log.Info(url);
        this._url = url;
      }

      public TextWebRequest(string url, WWWForm postData) {
            Log.Debug(url);
        this._url = url;
        this._postData = postData;
      }

      public TextWebRequest(string url, WWWForm postData, Hashtable headers) {
            Log.Debug(url);
        this._url = url;
        this._postData = postData;
        this._requestHeaders = headers;
      }

      public string Url {
        get {
          return this._url;
        }
      }

      public bool IsDone {
        get {
          // An abort counts as done even when no transfer was ever created.
          return _aborted || _www != null && _www.isDone;
        }
      }

      public string Error {
        get {
          return _aborted ? "aborted" : this._www.error;
        }
      }

      public WWWForm PostData {
        get {
          return this._postData;
        }
      }

      /// <summary>
      /// Explicit headers take priority. Otherwise the form's own headers are reported and sent.
      /// </summary>
      public Hashtable RequestHeaders {
        get {
          if (this._requestHeaders != null)
            return this._requestHeaders;
          else if (this._postData != null)
            return this._postData.headers;
          else
            return null;
        }
      }

      public Dictionary<string, string> ResponseHeaders {
        get {
          return _aborted ? null : this._www.responseHeaders;
        }
      }

      public string Text {
        get {
          return _aborted ? null : this._www.text;
        }
      }

        /// <summary>
        /// Fetches a cookie from the HTTP response.
        /// </summary>
        public string GetCookie(string name) {
            if (this._www != null && this._www.responseHeaders != null) {
                // Only these two spellings of the header name are checked.
                string header = _www.responseHeaders.ContainsKey("Set-Cookie") ? "Set-Cookie" :
                    _www.responseHeaders.ContainsKey("SET-COOKIE") ? "SET-COOKIE" : null;
                if (header != null) {
                    // Splits on semicolons, so attributes sit alongside cookies: for "id=42;
                    // Path=/" asking for id returns "42", while a value containing '=' splits into
                    // three parts and is skipped.
                    string[] pairs = _www.responseHeaders[header].Split(new char[] { ';' });
                    for (int i = 0; i < pairs.Length; i++) {
                        string[] kvp = pairs[i].Trim().Split(new char[] { '=' });
                        if (kvp.Length == 2 && name == kvp[0]) {
                            return kvp[1];
                        }
                    }
                }
            }
            return null;
        }

      public Coroutine Execute(MonoBehaviour behavior) {
        return behavior.StartCoroutine(DoRequest());
      }

      public void Abort() {
        if (this._www != null)
          this._www.Dispose();
        _aborted = true;
      }

      private System.Collections.IEnumerator DoRequest() {
        for (int i = 0; i <= AUTO_RETRIES; i++) {
          if (i > 0) {
              // Logs the failed attempt's error and releases that WWW before the next one replaces
              // it.
              Log.Warning("Request to url " + _url + " was unsuccesful. Retrying...\n" + _www.error);
              this._www.Dispose();
          }
          this._www = this._postData != null ? new WWW(this._url, this._postData.data, this.RequestHeaders) : new WWW(this._url);
          // Polls once per frame; an abort ends the wait early.
          while (!_aborted && !this._www.isDone)

            yield return 0;
          // Stops on success or abort; if every attempt fails, the last WWW and its error remain.
          if (_aborted || this._www.error == null)
            break;
        }
      }
    }
}
