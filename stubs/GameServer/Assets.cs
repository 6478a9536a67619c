// Stand-in for the game's asset bundle server, on the story API: "assetbundle/list" lists the bundles of a folder of
// placeholder bundles (AssetFolder: env GAME_ASSET_BUNDLES, default asset-bundles beside seed.json; one sub-folder per
// category), "assetbundle/get" (category, fileName) answers one bundle file. A category's manifest is the bundle named
// after the category, made from its sub-folder: each bundle with the MD5 of its file as hash.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        public string AssetFolder = Environment.GetEnvironmentVariable("GAME_ASSET_BUNDLES") ?? Path.Combine(AppContext.BaseDirectory, "asset-bundles");

        private void RegisterAssets()
        {
            Story["assetbundle/list"] = (form, token) =>
            {
                var list = new JsonArray();
                foreach (string category in Directory.GetDirectories(AssetFolder).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal))
                    foreach (string fileName in BundleNames(category))
                        list.Add(new JsonObject { ["fileName"] = fileName, ["category"] = category });
                return new JsonObject { ["list"] = list };
            };
            Story["assetbundle/get"] = (form, token) =>
            {
                string category = Path.GetFileName(form.GetValueOrDefault("category", "")), fileName = Path.GetFileName(form.GetValueOrDefault("fileName", ""));
                if (category != "" && fileName == category)
                {
                    var bundles = new JsonObject();
                    foreach (string name in BundleNames(category))
                        bundles[name] = Convert.ToHexString(MD5.HashData(File.ReadAllBytes(Path.Combine(AssetFolder, category, name)))).ToLowerInvariant();
                    return new JsonObject { ["assets"] = new JsonObject { ["AssetBundleManifest"] = "AssetBundleManifest" }, ["bundles"] = bundles };
                }
                string path = Path.Combine(AssetFolder, category, fileName);
                if (category == "" || !File.Exists(path)) throw new ApiError(404, "no asset bundle " + category + "/" + fileName);
                return JsonNode.Parse(File.ReadAllText(path));
            };
        }

        // A category's bundles (a missing category has none), in ordinal order.
        private string[] BundleNames(string category)
        {
            string folder = Path.Combine(AssetFolder, category);
            if (!Directory.Exists(folder)) return new string[0];
            return Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }
    }
}
