// Stand-in for UnityEngine.Networking (UnityWebRequest, UnityWebRequestAsyncOperation, UnityWebRequestTexture,
// DownloadHandler/DownloadHandlerBuffer/DownloadHandlerTexture, UploadHandler/UploadHandlerRaw) and for
// UnityEngine.WWW / WWWForm: real HTTP through one shared HttpClient, run as a Task; `file://` URLs read local files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UploadHandler
    {
        internal byte[] body;
        public byte[] data { get { return body; } }
        public string contentType { get; set; }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { body = data; }
    }

    public class DownloadHandler
    {
        volatile byte[] received;
        string textCache;
        internal virtual void Receive(byte[] bytes) { received = bytes; textCache = null; }
        public byte[] data { get { return received; } }
        public string text
        {
            get
            {
                byte[] b = received;
                if (b == null) return null;
                if (textCache == null) textCache = TextAsset.Decode(b);
                return textCache;
            }
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D tex;
        /// <summary>
        /// The readable flag is ignored here, unlike Unity, where it decides whether the loaded
        /// texture's pixels stay readable from script.
        /// </summary>
        public DownloadHandlerTexture(bool readable) { }
        internal override void Receive(byte[] bytes) { base.Receive(bytes); tex = null; }
        public Texture2D texture
        {
            get
            {
                if (tex == null && data != null)
                {
                    tex = new Texture2D(2, 2);
                    tex.LoadImage(data);
                }
                return tex;
            }
        }
        public static Texture2D GetContent(UnityWebRequest www)
        {
            DownloadHandlerTexture h = www.downloadHandler as DownloadHandlerTexture;
            if (h == null) throw new InvalidOperationException("The request's downloadHandler is not a DownloadHandlerTexture");
            return h.texture;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
        public UnityWebRequest webRequest { get; private set; }
        public override bool isDone { get { return webRequest.isDone; } }
        public override float progress { get { return webRequest.isDone ? 1f : webRequest.downloadProgress; } }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseCookies = false, AllowAutoRedirect = true })
        { Timeout = Timeout.InfiniteTimeSpan };

        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        UnityWebRequestAsyncOperation operation;
        volatile bool done, networkError, uploaded;
        volatile float downProgress;
        string err;
        long code;

        public UnityWebRequest() { method = kHttpVerbGET; }
        public UnityWebRequest(string url) : this() { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            UploadHandlerRaw up = new UploadHandlerRaw(formData.data);
            up.contentType = formData.headers["Content-Type"];
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), up);
        }

        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }

        public bool isDone { get { return done; } }
        public bool isNetworkError { get { return done && networkError; } }
        public bool isHttpError { get { return done && !networkError && code >= 400; } }
        public long responseCode { get { return done ? code : 0; } }
        public string error { get { return done ? err : null; } }
        public float downloadProgress { get { return done ? 1f : downProgress; } }
        /// <summary>
        /// Upload progress jumps from 0 to 1 once the response headers arrive here, unlike Unity,
        /// which reports the share of the body sent so far.
        /// </summary>
        public float uploadProgress { get { return done || uploaded ? 1f : 0f; } }

        public void SetRequestHeader(string name, string value)
        {
            if (operation != null) throw new InvalidOperationException("request already sent: its headers can no longer change");
            headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public UnityWebRequestAsyncOperation Send()
        {
            if (operation != null) throw new InvalidOperationException("request already sent");
            operation = new UnityWebRequestAsyncOperation(this);
            Task.Run(Run);
            return operation;
        }

        public UnityWebRequestAsyncOperation SendWebRequest() { return Send(); }

        /// <summary>
        /// Dispose does nothing here, unlike Unity, where it releases the request's native
        /// resources and the request cannot be used afterwards.
        /// </summary>
        public void Dispose() { }

        async Task Run()
        {
            byte[] body = null;
            try
            {
                if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    body = ReadLocal(url.Substring(7));
                    code = 200;
                }
                else
                {
                    body = await Http();
                }
            }
            catch (Exception e)
            {
                networkError = true;
                err = Describe(e);
            }
            if (body != null && downloadHandler != null) downloadHandler.Receive(body);
            // Unity words this error from the status line, for example "HTTP/1.1 404 Not Found",
            // rather than as "HTTP status" and the bare code.
            if (!networkError && code >= 400) err = "HTTP status " + code;
            done = true;
        }

        static byte[] ReadLocal(string path)
        {
            if (!File.Exists(path) && File.Exists(Uri.UnescapeDataString(path))) path = Uri.UnescapeDataString(path);
            if (path.Length > 2 && path[0] == '/' && path[2] == ':') path = path.Substring(1); // file:///C:/...
            return File.ReadAllBytes(path);
        }

        async Task<byte[]> Http()
        {
            HttpRequestMessage msg = new HttpRequestMessage(new HttpMethod(string.IsNullOrEmpty(method) ? kHttpVerbGET : method), url);
            if (uploadHandler != null && uploadHandler.data != null)
            {
                msg.Content = new ByteArrayContent(uploadHandler.data);
                msg.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType ?? "application/octet-stream");
            }
            foreach (KeyValuePair<string, string> h in headers)
            {
                if (msg.Headers.TryAddWithoutValidation(h.Key, h.Value)) continue;
                if (msg.Content == null) continue; // a content header without a body
                msg.Content.Headers.Remove(h.Key);
                msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            using (HttpResponseMessage resp = await client.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
            {
                uploaded = true;
                code = (long)resp.StatusCode;
                long? total = resp.Content.Headers.ContentLength;
                MemoryStream ms = new MemoryStream();
                using (Stream s = await resp.Content.ReadAsStreamAsync().ConfigureAwait(false))
                {
                    byte[] buf = new byte[16384];
                    int n;
                    while ((n = await s.ReadAsync(buf, 0, buf.Length).ConfigureAwait(false)) > 0)
                    {
                        ms.Write(buf, 0, n);
                        if (total > 0) downProgress = Math.Min(0.999f, (float)ms.Length / total.Value);
                    }
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// These messages differ from Unity's, which reports for example "Cannot resolve
        /// destination host" and "Cannot connect to destination host".
        /// </summary>
        static string Describe(Exception e)
        {
            if (e is HttpRequestException)
            {
                SocketException se = e.InnerException as SocketException;
                if (se != null && (se.SocketErrorCode == SocketError.HostNotFound || se.SocketErrorCode == SocketError.NoData || se.SocketErrorCode == SocketError.TryAgain))
                    return "host not found";
                return "no connection to the host";
            }
            if (e is IOException || e is UnauthorizedAccessException) return "Cannot read file: " + e.Message;
            return e.Message;
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri, bool nonReadable)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(!nonReadable), null);
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.Networking;

    public class WWWForm
    {
        readonly List<string> names = new List<string>();
        readonly List<byte[]> values = new List<byte[]>();
        readonly List<string> fileNames = new List<string>();
        readonly List<string> types = new List<string>();
        bool binary;
        string boundary;

        public void AddField(string fieldName, string value) { Add(fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, "text/plain; charset=\"utf-8\""); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            binary = true;
            Add(fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream");
        }

        void Add(string n, byte[] v, string f, string t) { names.Add(n); values.Add(v); fileNames.Add(f); types.Add(t); }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> h = new Dictionary<string, string>();
                h["Content-Type"] = binary ? "multipart/form-data; boundary=" + Boundary() : "application/x-www-form-urlencoded";
                return h;
            }
        }

        string Boundary()
        {
            if (boundary == null) boundary = "----UnityFormBoundary" + Guid.NewGuid().ToString("N");
            return boundary;
        }

        public byte[] data
        {
            get
            {
                MemoryStream ms = new MemoryStream();
                if (!binary)
                {
                    for (int i = 0; i < names.Count; i++)
                    {
                        string pair = (i > 0 ? "&" : "") + WebUtility.UrlEncode(names[i]) + "=" + WebUtility.UrlEncode(Encoding.UTF8.GetString(values[i]));
                        byte[] b = Encoding.UTF8.GetBytes(pair);
                        ms.Write(b, 0, b.Length);
                    }
                    return ms.ToArray();
                }
                string bd = Boundary();
                for (int i = 0; i < names.Count; i++)
                {
                    string head = "--" + bd + "\r\nContent-Disposition: form-data; name=\"" + names[i] + "\""
                        + (fileNames[i] != null ? "; filename=\"" + fileNames[i] + "\"" : "")
                        + "\r\nContent-Type: " + types[i] + "\r\n\r\n";
                    byte[] hb = Encoding.UTF8.GetBytes(head);
                    ms.Write(hb, 0, hb.Length);
                    ms.Write(values[i], 0, values[i].Length);
                    ms.Write(new byte[] { 13, 10 }, 0, 2);
                }
                byte[] end = Encoding.UTF8.GetBytes("--" + bd + "--\r\n");
                ms.Write(end, 0, end.Length);
                return ms.ToArray();
            }
        }
    }

    public class WWW : CustomYieldInstruction
    {
        readonly UnityWebRequest request;

        public WWW(string url) { request = UnityWebRequest.Get(url); request.Send(); }

        public override bool keepWaiting { get { return !request.isDone; } }
        public string text { get { return request.isDone ? request.downloadHandler.text ?? "" : ""; } }
        public string error { get { return request.error; } }
    }
}
