// Stand-in for Unity's WWW and WWWForm. WWW makes a real request through System.Net on a thread
// of its own (GET, or POST when it has a body; a file:// address is read from disk) and the main
// thread polls it or yields it from a coroutine. error is null on success, else the status
// ("404 Not Found") or the transport's message.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public partial class WWW : CustomYieldInstruction, IDisposable
    {
        private volatile bool _done;
        private volatile float _progress;
        private string _error;
        private byte[] _bytes = new byte[0];
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>();
        private volatile HttpWebRequest _request;
        private AssetBundle _bundle;
        private bool _bundleRead;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Hashtable headers)
        {
            this.url = url;
            new Thread(() => Fetch(postData, headers)) { IsBackground = true }.Start();
        }

        public string url { get; private set; }
        public bool isDone { get { return _done; } }
        public float progress { get { return _done ? 1f : _progress; } }
        public string error { get { return _done ? _error : null; } }
        public byte[] bytes { get { return _done ? _bytes : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public Dictionary<string, string> responseHeaders { get { return _done ? _headers : new Dictionary<string, string>(); } }
        public override bool keepWaiting { get { return !_done; } }

        /// <summary>The downloaded file read as the stand-in's bundle format (AssetBundle.cs); null if it is not one.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (!_done || _error != null) return null;
                if (!_bundleRead)
                {
                    _bundleRead = true;
                    _bundle = AssetBundle.FromBytes(_bytes, url);
                }
                return _bundle;
            }
        }

        /// <summary>Aborts a transfer still running.</summary>
        public void Dispose()
        {
            HttpWebRequest request = _request;
            if (request != null) request.Abort();
        }

        private void Fetch(byte[] body, Hashtable headers)
        {
            try
            {
                Uri uri = new Uri(url);
                if (uri.IsFile)
                    _bytes = File.ReadAllBytes(uri.LocalPath);
                else
                    Request(uri, body, headers);
            }
            catch (Exception e)
            {
                _error = e.Message;
            }
            _done = true;
        }

        private void Request(Uri uri, byte[] body, Hashtable headers)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.Proxy = null;
            _request = request;
            if (headers != null)
                foreach (DictionaryEntry h in headers)
                {
                    if (string.Equals((string)h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) request.ContentType = h.Value.ToString();
                    else request.Headers[(string)h.Key] = h.Value.ToString();
                }
            if (body != null)
            {
                request.Method = "POST";
                if (request.ContentType == null) request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = body.Length;
                using (Stream s = request.GetRequestStream()) s.Write(body, 0, body.Length);
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e)
            {
                response = e.Response as HttpWebResponse;
                if (response == null) throw;
                _error = (int)response.StatusCode + " " + response.StatusDescription;
            }
            using (response)
            {
                // Only the response's own headers are copied; Unity's WWW also puts the HTTP
                // status line under the key STATUS.
                foreach (string key in response.Headers.AllKeys) _headers[key] = response.Headers[key];
                using (Stream s = response.GetResponseStream())
                using (MemoryStream result = new MemoryStream())
                {
                    byte[] buffer = new byte[8192];
                    int n;
                    while ((n = s.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        result.Write(buffer, 0, n);
                        if (response.ContentLength > 0) _progress = Math.Min(0.99f, (float)result.Length / response.ContentLength);
                    }
                    _bytes = result.ToArray();
                }
            }
        }
    }

    /// <summary>A form: URL-encoded fields, or multipart when it holds binary data.</summary>
    public partial class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
        private readonly List<string[]> _fileInfo = new List<string[]>();
        private readonly List<byte[]> _files = new List<byte[]>();
        private readonly string _boundary = "standin-" + Guid.NewGuid().ToString("N");

        public void AddField(string fieldName, string value) { _fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty)); }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            _fileInfo.Add(new[] { fieldName, fileName ?? "file.dat", mimeType ?? "application/octet-stream" });
            _files.Add(contents);
        }

        public Hashtable headers
        {
            get
            {
                Hashtable h = new Hashtable();
                h["Content-Type"] = _files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=" + _boundary;
                return h;
            }
        }

        public byte[] data
        {
            get
            {
                if (_files.Count == 0)
                    return Encoding.UTF8.GetBytes(string.Join("&", _fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)).ToArray()));
                MemoryStream body = new MemoryStream();
                Action<string> write = s => { byte[] b = Encoding.UTF8.GetBytes(s); body.Write(b, 0, b.Length); };
                foreach (KeyValuePair<string, string> f in _fields)
                    write("--" + _boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n" + f.Value + "\r\n");
                for (int i = 0; i < _files.Count; i++)
                {
                    write("--" + _boundary + "\r\nContent-Disposition: form-data; name=\"" + _fileInfo[i][0] + "\"; filename=\"" + _fileInfo[i][1] + "\"\r\nContent-Type: " + _fileInfo[i][2] + "\r\n\r\n");
                    body.Write(_files[i], 0, _files[i].Length);
                    write("\r\n");
                }
                write("--" + _boundary + "--\r\n");
                return body.ToArray();
            }
        }
    }
}
