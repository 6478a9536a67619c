// Stand-in for the game's servers (not rebuilt): one HTTP listener on 127.0.0.1 that answers the card API
// (POST /cake/<Command>, JSON body) and the story API (POST /api/<url>, form body, X-USER-TOKEN header) from
// state kept in memory and seeded from seed.json. Each issue registers its commands in Card / Story.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    public class ApiError : Exception
    {
        public int Status;
        public int? Hour;
        public ApiError(int status, string message, int? hour = null) : base(message) { Status = status; Hour = hour; }
    }

    public partial class Server
    {
        // Card API: request body → payload, sent back as the JSON string "data".
        public readonly Dictionary<string, Func<JsonObject, JsonNode>> Card = new Dictionary<string, Func<JsonObject, JsonNode>>();
        // Story API: (form, token) → reply object; an ApiError becomes a 4xx with {"errors": …}.
        public readonly Dictionary<string, Func<Dictionary<string, string>, string, JsonNode>> Story = new Dictionary<string, Func<Dictionary<string, string>, string, JsonNode>>();
        public readonly JsonObject State;
        public int Port { get; private set; }
        private HttpListener listener;
        private readonly object gate = new object();

        public Server(string seedPath = null)
        {
            State = JsonNode.Parse(File.ReadAllText(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json"))).AsObject();
            foreach (var m in GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
                if (m.Name.StartsWith("Register")) m.Invoke(this, null);
        }

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Start(int port)
        {
            Port = port;
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Loop) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            try { listener.Stop(); listener.Close(); } catch (Exception) { }
        }

        private void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch (Exception) { return; }
                // A request still running when the listener stops fails quietly instead of ending the process.
                ThreadPool.QueueUserWorkItem(_ => { try { Handle(ctx); } catch (Exception) { } });
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath.TrimStart('/');
            if (ServeResourceFiles(ctx, path)) return;
            string text = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
            string token = ctx.Request.Headers["X-USER-TOKEN"];
            Reply(ctx, path, "application/json", () => Utf8(Route(path, text, token)), e =>
            {
                // An ApiError's status with {"errors": …} (and its hour); any other exception a 500.
                var api = e as ApiError;
                var err = new JsonObject { ["errors"] = e.Message };
                if (api?.Hour != null) err["hour"] = api.Hour.Value;
                return (api?.Status ?? 500, Utf8(err.ToJsonString()));
            });
        }

        // Answers the request with answer's bytes (run under the lock of the state), status 200, or with the status
        // and bytes failure makes of its exception; logs the status and path. contentType null: none sent.
        private void Reply(HttpListenerContext ctx, string path, string contentType, Func<byte[]> answer, Func<Exception, (int, byte[])> failure)
        {
            int status = 200;
            byte[] reply;
            try
            {
                lock (gate) reply = answer();
            }
            catch (Exception e)
            {
                (status, reply) = failure(e);
            }
            Console.WriteLine(status + " " + path);
            ctx.Response.StatusCode = status;
            if (contentType != null) ctx.Response.ContentType = contentType;
            ctx.Response.ContentLength64 = reply.Length;
            ctx.Response.OutputStream.Write(reply, 0, reply.Length);
            ctx.Response.Close();
        }

        private string Route(string path, string text, string token)
        {
            if (path == "Login") return EncryptedLogin(text);
            if (path.StartsWith("cake/") && Card.TryGetValue(path.Substring(5), out var card))
            {
                var request = string.IsNullOrEmpty(text) ? new JsonObject() : JsonNode.Parse(text).AsObject();
                var payload = card(request) ?? new JsonObject();
                return new JsonObject { ["returnCode"] = 0, ["errorMessage"] = 0, ["errorDetail"] = 0, ["data"] = payload.ToJsonString() }.ToJsonString();
            }
            if (path.StartsWith("api/") && Story.TryGetValue(path.Substring(4), out var story))
                return (story(ParseForm(text), token) ?? new JsonObject()).ToJsonString();
            throw new ApiError(404, "unknown command: " + path);
        }

        public static Dictionary<string, string> ParseForm(string text)
        {
            var form = new Dictionary<string, string>();
            foreach (var pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                form[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return form;
        }
    }
}
