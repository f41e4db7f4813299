// Stand-in for the cross-promotion server the game's CrossPromotionManager talks to (the ad service is not
// rebuilt): on 127.0.0.1 it answers a "fill" action with the one campaign in its folder (campaign.json, with
// a new req_id and the icon's address made absolute) or an error {code, message} when it has none, serves
// the campaign folder's files (the icon), and logs the click actions it receives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace CrossPromotionServer
{
    public sealed class CrossPromotionServerStandIn
    {
        private readonly List<string> clickActions = new List<string>();
        private HttpListener listener;
        private string campaignFolder;

        public int Port { get; private set; }

        public string Url
        {
            get { return "http://127.0.0.1:" + Port; }
        }

        /// <summary>The JSON bodies of the click actions received, in order.</summary>
        public IReadOnlyList<string> ClickActions
        {
            get
            {
                lock (clickActions)
                {
                    return clickActions.ToArray();
                }
            }
        }

        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>Listens on 127.0.0.1:port. campaignFolder holds campaign.json and its icon; null or no campaign.json answers fills with an error.</summary>
        public void Start(int port, string campaignFolder)
        {
            Port = port;
            this.campaignFolder = campaignFolder;
            listener = new HttpListener();
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            HttpListener running = listener;
            Task.Run(() => Serve(running));
        }

        public void Stop()
        {
            if (listener != null)
            {
                // Closing the listener makes the pending GetContextAsync in Serve throw, so that
                // loop returns and the background task ends.
                listener.Close();
                listener = null;
            }
        }

        private async Task Serve(HttpListener running)
        {
            while (running.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await running.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Answer(context);
                }
                catch (Exception e)
                {
                    Console.WriteLine("CrossPromotionServer: " + e.Message);
                    context.Response.Abort();
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            if (context.Request.HttpMethod == "POST")
            {
                string body;
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                Action(context.Response, body);
            }
            else
            {
                // The requested path is resolved inside the campaign folder, and the StartsWith
                // check below answers 404 to any path that resolves outside it.
                string file = campaignFolder == null ? null : Path.GetFullPath(Path.Combine(campaignFolder, context.Request.Url.AbsolutePath.TrimStart('/')));
                if (file != null && file.StartsWith(Path.GetFullPath(campaignFolder)) && File.Exists(file))
                {
                    Send(context.Response, 200, File.ReadAllBytes(file), file.EndsWith(".png") ? "image/png" : "application/octet-stream");
                }
                else
                {
                    Error(context.Response, 404, "not_found", "No file at " + context.Request.Url.AbsolutePath);
                }
            }
        }

        private void Action(HttpListenerResponse response, string body)
        {
            JObject action;
            try
            {
                action = JObject.Parse(body);
            }
            catch (Exception)
            {
                Error(response, 400, "bad_request", "The action is not JSON");
                return;
            }
            string type = (string)action["type"];
            if (type == "fill")
            {
                string campaignFile = campaignFolder == null ? null : Path.Combine(campaignFolder, "campaign.json");
                if (campaignFile == null || !File.Exists(campaignFile))
                {
                    Console.WriteLine("CrossPromotionServer: fill -> no campaign");
                    Error(response, 404, "no_fill", "No campaign to promote");
                    return;
                }
                JObject fill = JObject.Parse(File.ReadAllText(campaignFile));
                fill["req_id"] = Guid.NewGuid().ToString("N");
                JToken campaign = fill["campaign"];
                string icon = (string)campaign["icon_url"];
                if (!Uri.IsWellFormedUriString(icon, UriKind.Absolute))
                {
                    campaign["icon_url"] = Url + "/" + icon.TrimStart('/');
                }
                Console.WriteLine("CrossPromotionServer: fill -> campaign " + campaign["id"]);
                Send(response, 200, Encoding.UTF8.GetBytes(fill.ToString(Newtonsoft.Json.Formatting.None)), "application/json");
            }
            else if (type == "click")
            {
                lock (clickActions)
                {
                    clickActions.Add(body);
                }
                Console.WriteLine("CrossPromotionServer: click " + body);
                Send(response, 200, Encoding.UTF8.GetBytes("{}"), "application/json");
            }
            else
            {
                Error(response, 400, "bad_request", "Unknown action type " + type);
            }
        }

        private static void Error(HttpListenerResponse response, int status, string code, string message)
        {
            JObject error = new JObject { ["code"] = code, ["message"] = message };
            Send(response, status, Encoding.UTF8.GetBytes(error.ToString(Newtonsoft.Json.Formatting.None)), "application/json");
        }

        private static void Send(HttpListenerResponse response, int status, byte[] body, string contentType)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }
    }
}
