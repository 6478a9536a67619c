// Stand-in for UnityEngine.AssetBundle, AssetBundleManifest and Hash128 (no real bundle format). A bundle here is a
// JSON placeholder: {"assets": {"<asset name>": "<type name>"}}, and a manifest bundle also has
// "bundles": {"<bundle name>": "<hash>"}. LoadAsset gives a blank asset of the listed type named after it (the same
// object on every call); the asset "AssetBundleManifest" gives the manifest. As in Unity, a file already loaded
// cannot be loaded again until it is unloaded (null, with an error logged).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> s_loaded = new List<AssetBundle>();
        string m_path;
        JsonObject m_content;
        readonly Dictionary<string, Object> m_assets = new Dictionary<string, Object>();

        AssetBundle() { }

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) { Debug.LogError("No asset bundle file at " + path); return null; }
            string full = Path.GetFullPath(path);
            if (s_loaded.Any(b => b.m_path == full))
            {
                Debug.LogError("Asset bundle " + path + " is already loaded");
                return null;
            }
            AssetBundle bundle = Open(File.ReadAllBytes(path), Path.GetFileName(path));
            bundle.m_path = full;
            return bundle;
        }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            return Open(binary, "");
        }

        static AssetBundle Open(byte[] binary, string name)
        {
            AssetBundle bundle = new AssetBundle();
            bundle.name = name;
            bundle.m_content = JsonNode.Parse(Encoding.UTF8.GetString(binary)).AsObject();
            s_loaded.Add(bundle);
            return bundle;
        }

        JsonObject Assets { get { return m_content["assets"] as JsonObject ?? new JsonObject(); } }

        public bool Contains(string name)
        {
            return Assets.ContainsKey(name);
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return Asset(name) as T;
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            return Assets.Select(a => Asset(a.Key)).OfType<T>().ToArray();
        }

        Object Asset(string name)
        {
            Object asset;
            if (m_assets.TryGetValue(name, out asset)) return asset;
            if (!Contains(name)) return null;
            string typeName = (string)Assets[name];
            Type type = typeof(Object).Assembly.GetTypes().First(t => t.Name == typeName && typeof(Object).IsAssignableFrom(t));
            asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            AssetBundleManifest manifest = asset as AssetBundleManifest;
            if (manifest != null)
                foreach (KeyValuePair<string, JsonNode> b in m_content["bundles"] as JsonObject ?? new JsonObject())
                    manifest.m_bundles[b.Key] = Hash128.Parse((string)b.Value);
            return m_assets[name] = asset;
        }

        // unloadAllLoadedObjects: the assets handed out are destroyed too.
        public void Unload(bool unloadAllLoadedObjects)
        {
            s_loaded.Remove(this);
            if (unloadAllLoadedObjects) foreach (Object asset in m_assets.Values) DestroyImmediate(asset);
            m_assets.Clear();
        }
    }

    public class AssetBundleManifest : Object
    {
        internal readonly Dictionary<string, Hash128> m_bundles = new Dictionary<string, Hash128>();

        AssetBundleManifest() { }

        public string[] GetAllAssetBundles() { return m_bundles.Keys.ToArray(); }

        public Hash128 GetAssetBundleHash(string assetBundleName)
        {
            Hash128 hash;
            m_bundles.TryGetValue(assetBundleName, out hash);
            return hash;
        }
    }

    public struct Hash128
    {
        string m_hex;
        public static Hash128 Parse(string hashString) { return new Hash128 { m_hex = hashString.ToLowerInvariant() }; }
        public override string ToString() { return m_hex ?? ""; }
    }
}
