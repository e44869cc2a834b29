// Stand-in for the newsletter service's list API (2.0, lists/subscribe.json): keeps the subscribed addresses in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace NewsletterService
{
    public class SubscribeService : IDisposable
    {
        const int AlreadySubscribed = 214, ValidationError = -100;
        readonly HttpListener listener = new HttpListener();
        readonly HashSet<string> subscribed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        readonly JavaScriptSerializer json = new JavaScriptSerializer();

        /// <summary>The endpoint the client's setting points at: "http://127.0.0.1:PORT/2.0/".</summary>
        public string Endpoint { get; }

        public SubscribeService(int port)
        {
            Endpoint = "http://127.0.0.1:" + port + "/2.0/";
            listener.Prefixes.Add(Endpoint);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                try { Answer(context); }
                catch (Exception e) { Reply(context.Response, 500, ValidationError, e.Message); }
            }
        }

        void Answer(HttpListenerContext context)
        {
            if (context.Request.HttpMethod != "POST" || !context.Request.Url.AbsolutePath.EndsWith("/lists/subscribe.json"))
            {
                Reply(context.Response, 404, ValidationError, "Invalid method");
                return;
            }
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            // Only the nested email.email value is read here; the api key and list id that the
            // real service requires in the body are ignored, so any key or list is accepted.
            var request = json.DeserializeObject(body) as IDictionary<string, object>;
            var email = request != null && request.ContainsKey("email") ? request["email"] as IDictionary<string, object> : null;
            string address = email != null && email.ContainsKey("email") ? email["email"] as string : null;
            if (string.IsNullOrEmpty(address) || !address.Contains("@"))
                Reply(context.Response, 500, ValidationError, "An email address must contain a single @");
            else if (!subscribed.Add(address))
                Reply(context.Response, 500, AlreadySubscribed, address + " is already subscribed to the list.");
            else
                Send(context.Response, 200, new Hashtable { { "email", address }, { "euid", Guid.NewGuid().ToString("N").Substring(0, 10) }, { "leid", subscribed.Count.ToString() } });
        }

        void Reply(HttpListenerResponse response, int status, int code, string message)
        {
            response.Headers["X-MailChimp-API-Error-Code"] = code.ToString();
            Send(response, status, new Hashtable { { "status", "error" }, { "code", code }, { "error", message } });
        }

        void Send(HttpListenerResponse response, int status, Hashtable answer)
        {
            byte[] data = Encoding.UTF8.GetBytes(json.Serialize(answer));
            response.StatusCode = status;
            response.ContentType = "application/json";
            response.ContentLength64 = data.Length;
            response.OutputStream.Write(data, 0, data.Length);
            response.Close();
        }

        public void Dispose()
        {
            listener.Close();
        }

        static void Main(string[] args)
        {
            using (var service = new SubscribeService(args.Length > 0 ? int.Parse(args[0]) : 8089))
            {
                Console.WriteLine("Newsletter service stand-in at " + service.Endpoint + " (set MAILCHIMP_ENDPOINT to it; Enter stops)");
                Console.ReadLine();
            }
        }
    }
}
