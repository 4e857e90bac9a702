/*
 * Fires HTTP POST requests at a host and port held in static fields, with either a form-encoded or
 * a JSON body. URLs are built from path parts. Each request is started through WWW and logged
 * without waiting for a response.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace LanleVan.Framework.Tests
{
    public static class ServerRequestHelper
    {
		/// <summary>
		/// Host and Port are static and writable, so changing either affects every later URL.
		/// </summary>
		public static string Host = "192.168.7.105";
        public static int Port = 9393;

        public static void SendPostTo(Dictionary<string, string> values, params string[] uriParts)
        {
            var headers = new Hashtable();
            headers.Add("Content-Type", "application/x-www-form-urlencoded");

            var uri = MakeURI(uriParts);
            var content = MakeParams(values);

            byte[] body = Encoding.UTF8.GetBytes(content);
            var http = new WWW(uri, body, headers);
            
            // isDone is read right after the request starts, without waiting.
            Debug.Log(string.Format("Sent to {0} {1}", uri, http.isDone));
        }

        public static void SendPostAsJson(string json, params string[] uriParts)
        {
            var headers = new Hashtable();
            headers.Add("Content-Type", "application/json");

            var uri = MakeURI(uriParts);
            byte[] body = Encoding.UTF8.GetBytes(json);

            var post = new WWW(uri, body, headers);
            Debug.Log(string.Format("Sent to {0} {1}", uri, post.isDone));
        }

        public static string MakeParams(Dictionary<string, string> pairs)
        {
            List<string> keyValues = new List<string>();
            foreach (var kvp in pairs)
            {
				// Pairs are escaped, written as key=value and joined by "&", so {a:1, b:2} gives "a=1&b=2".
				// Order follows dictionary enumeration.
				keyValues.Add(string.Format("{0}={1}", System.Uri.EscapeDataString(kvp.Key.ToString()), System.Uri.EscapeDataString(kvp.Value.ToString())));
            }

            return string.Join("&", keyValues.ToArray());
        }

        public static string MakeURI(params string[] pathExt )
        {
            var pathExtension = pathExt.Length > 0 ? string.Join("/", pathExt) : string.Empty;
            var url = string.Format("http://{0}:{1}/{2}", Host, Port, pathExtension);
            return url;
        }
    }
}
