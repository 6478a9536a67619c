// Stand-in for the resource server's PHP scripts that ResourcesUpLoad calls (<server>/php/<name>.php): the files of
// one folder of its own (ResourceFolder: env GAME_RESOURCE_FILES, default resource-files beside seed.json), their
// dates (last write time, UTC, round-trip format), their bytes, and uploads into it. Replies are raw bytes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace GameServer
{
    public partial class Server
    {
        public string ResourceFolder = Environment.GetEnvironmentVariable("GAME_RESOURCE_FILES") ?? Path.Combine(AppContext.BaseDirectory, "resource-files");
        // Resource server: (request body, its content type) → reply bytes.
        public readonly Dictionary<string, Func<byte[], string, byte[]>> Php = new Dictionary<string, Func<byte[], string, byte[]>>();

        private void RegisterResourceFiles()
        {
            // The set's creation time: the latest change of the folder or of any file in it.
            Php["GetResourcesCreateTime.php"] = (body, type) => Utf8(Stamp(ResourceNames().Select(ResourceDate).Append(Directory.GetLastWriteTimeUtc(ResourceFolder)).Max()));
            Php["GetResourcesFileName.php"] = (body, type) => Utf8(new JsonArray(ResourceNames().Select(n => (JsonNode)n).ToArray()).ToJsonString());
            Php["GetResourcesDate.php"] = (body, type) =>
            {
                var dates = new JsonObject();
                foreach (string name in ResourceNames()) dates[name] = Stamp(ResourceDate(name));
                return Utf8(dates.ToJsonString());
            };
            Php["DownloadResources.php"] = (body, type) => File.ReadAllBytes(ResourcePath(ParseForm(Encoding.UTF8.GetString(body))["filename"]));
            Php["UpLoadFile.php"] = (body, type) =>
            {
                var form = ParseMultipart(body, type);
                Directory.CreateDirectory(ResourceFolder);
                File.WriteAllBytes(ResourcePath(Encoding.UTF8.GetString(form["filename"])), form["file"]);
                return Utf8("uploaded " + Encoding.UTF8.GetString(form["filename"]));
            };
        }

        // Handle of Server.cs hands every request here first: /php/<name>.php is answered with raw bytes (404 for a
        // missing file or field); false for other paths.
        private bool ServeResourceFiles(HttpListenerContext ctx, string path)
        {
            if (!path.StartsWith("php/") || !Php.TryGetValue(path.Substring(4), out var php)) return false;
            var body = new MemoryStream();
            ctx.Request.InputStream.CopyTo(body);
            Reply(ctx, path, null, () => php(body.ToArray(), ctx.Request.ContentType ?? ""),
                e => (e is FileNotFoundException || e is KeyNotFoundException ? 404 : 500, Utf8(e.Message)));
            return true;
        }

        // The folder's file names (the folder is made if missing), in ordinal order.
        private string[] ResourceNames()
        {
            Directory.CreateDirectory(ResourceFolder);
            return Directory.GetFiles(ResourceFolder).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }

        private string ResourcePath(string name)
        {
            return Path.Combine(ResourceFolder, Path.GetFileName(name));
        }

        private DateTime ResourceDate(string name)
        {
            return File.GetLastWriteTimeUtc(ResourcePath(name));
        }

        private static string Stamp(DateTime time)
        {
            return time.ToString("o");
        }

        private static byte[] Utf8(string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }

        // multipart/form-data body → each part's bytes by field name.
        public static Dictionary<string, byte[]> ParseMultipart(byte[] body, string contentType)
        {
            var parts = new Dictionary<string, byte[]>();
            byte[] delimiter = Utf8("\r\n--" + contentType.Substring(contentType.IndexOf("boundary=") + 9).Trim('"'));
            byte[] data = Utf8("\r\n").Concat(body).ToArray();
            int at = data.AsSpan().IndexOf(delimiter);
            while (at >= 0)
            {
                int start = at + delimiter.Length;
                int next = data.AsSpan(start).IndexOf(delimiter);
                if (next < 0) break;
                int split = data.AsSpan(start, next).IndexOf("\r\n\r\n"u8);
                string name = Regex.Match(Encoding.UTF8.GetString(data, start, split), "\\bname=\"([^\"]*)\"").Groups[1].Value;
                parts[name] = data.AsSpan(start + split + 4, next - split - 4).ToArray();
                at = start + next;
            }
            return parts;
        }
    }
}
