// Stand-in for Unity's engine (UnityEngine): WWW making a real HTTP request (System.Net, on a background thread), and WWWForm.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        readonly string url;
        volatile bool done;
        byte[] body = new byte[0];

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            responseHeaders = new Dictionary<string, string>();
            new Thread(() => Fetch(postData, headers)) { IsBackground = true }.Start();
        }

        public string error { get; private set; }
        public Dictionary<string, string> responseHeaders { get; private set; }
        public string text { get { return Encoding.UTF8.GetString(body); } }
        public override bool keepWaiting { get { return !done; } }

        void Fetch(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = postData == null ? "GET" : "POST";
                if (headers != null)
                    foreach (var h in headers)
                        if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) request.ContentType = h.Value;
                        else request.Headers[h.Key] = h.Value;
                if (postData != null)
                    using (Stream s = request.GetRequestStream()) s.Write(postData, 0, postData.Length);
                HttpWebResponse response;
                try { response = (HttpWebResponse)request.GetResponse(); }
                catch (WebException e) when (e.Response != null) { response = (HttpWebResponse)e.Response; }
                using (response)
                {
                    var received = new Dictionary<string, string>();
                    received["STATUS"] = "HTTP/" + response.ProtocolVersion + " " + (int)response.StatusCode + " " + response.StatusDescription;
                    foreach (string key in response.Headers.AllKeys) received[key.ToUpperInvariant()] = response.Headers[key];
                    var ms = new MemoryStream();
                    using (Stream s = response.GetResponseStream()) s.CopyTo(ms);
                    body = ms.ToArray();
                    responseHeaders = received;
                    if ((int)response.StatusCode >= 400) error = (int)response.StatusCode + " " + response.StatusDescription;
                }
            }
            catch (Exception e) { error = e.Message; }
            done = true;
        }
    }

    public class WWWForm
    {
        public Dictionary<string, string> headers
        {
            // This stub's form holds no fields and always reports the url-encoded Content-Type,
            // while Unity's WWWForm switches to multipart/form-data with a boundary once binary
            // data is added.
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
    }
}
