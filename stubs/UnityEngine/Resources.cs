// Stand-in for UnityEngine assets and storage: Resources (text files under EngineHost.ResourcesPath, prefabs from
// EngineHost.PrefabBuilder, blank placeholders otherwise), ResourceRequest, TextAsset, Texture/Texture2D, Sprite, Font,
// Material, U2D.SpriteAtlas, PlayerPrefs (one JSON file under Application.persistentDataPath) and JsonUtility
// (System.Text.Json with Unity's field rules).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] s_textExtensions = { ".json", ".txt", ".csv", ".bytes" };
        static Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
        internal static void Clear() { s_cache.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type type)
        {
            string key = type.FullName + "|" + path;
            Object o;
            if (s_cache.TryGetValue(key, out o) && o != null) return o;
            // A concrete non-component type with no file behind the path yields a new blank object
            // named after the path rather than null, so a missing asset is never detected this
            // way, unlike Unity, which returns null.
            if (type == typeof(TextAsset)) o = LoadText(path);
            else if (type == typeof(GameObject)) o = EngineHost.BuildPrefab(path);
            else if (type == typeof(Object)) o = (Object)LoadText(path) ?? Load(path, typeof(GameObject));
            else if (typeof(Component).IsAssignableFrom(type)) o = ((GameObject)Load(path, typeof(GameObject))).GetComponent(type);
            else if (type.IsAbstract) o = null;
            else { o = (Object)Activator.CreateInstance(type, true); o.name = Path.GetFileName(path); }
            if (o != null) s_cache[key] = o;
            return o;
        }

        static TextAsset LoadText(string path)
        {
            foreach (string ext in s_textExtensions)
            {
                string file = Path.Combine(EngineHost.ResourcesPath, path + ext);
                if (File.Exists(file)) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> r = new List<T>();
            string dir = Path.Combine(EngineHost.ResourcesPath, path);
            // Only TextAssets are found, so for any other T the result is an empty array, unlike
            // Unity, which returns every asset of that type under the folder.
            if (typeof(T).IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(dir))
            {
                List<string> files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
                files.Sort(StringComparer.Ordinal);
                foreach (string f in files)
                    if (Array.IndexOf(s_textExtensions, Path.GetExtension(f).ToLowerInvariant()) >= 0)
                        r.Add((T)(Object)new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileNameWithoutExtension(f) });
            }
            return r.ToArray();
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The request is already complete when returned because the load runs synchronously
            // inside this call, unlike Unity, where isDone becomes true only on a later frame.
            ResourceRequest r = new ResourceRequest { m_asset = Load(path, type) };
            r.Complete();
            return r;
        }

        /// <summary>
        /// Frees nothing and leaves the load cache in place, unlike Unity, which unloads assets
        /// that nothing references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { AsyncOperation op = new AsyncOperation(); op.Complete(); return op; }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_asset;
        public Object asset { get { return m_asset; } }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_bytes = bytes; }
        public string text { get { return Decode(m_bytes); } }
        // UTF-8 text without a leading byte order mark (also DownloadHandler.text).
        internal static string Decode(byte[] b)
        {
            int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(b, skip, b.Length - skip);
        }
        public override string ToString() { return text; }
    }

    public enum TextureFormat { RGBA32 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        // Reads the size from PNG or JPEG data; no pixels are kept.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
                height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
                return true;
            }
            if (data[0] != 0xFF || data[1] != 0xD8) return false;
            for (int i = 2; i + 8 < data.Length;)
            {
                if (data[i] != 0xFF) { i++; continue; }
                int marker = data[i + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    height = data[i + 5] << 8 | data[i + 6];
                    width = data[i + 7] << 8 | data[i + 8];
                    return true;
                }
                i += 2 + (data[i + 2] << 8 | data[i + 3]);
            }
            return false;
        }
    }

    public class Sprite : Object
    {
        Sprite() { }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture == null ? "" : texture.name };
        }
    }

    public class Font : Object
    {
        public Font() { }
    }

    public class Material : Object
    {
        Material() { }
    }

    public static class PlayerPrefs
    {
        internal sealed class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }
        internal static Store s_data;
        static readonly JsonSerializerOptions s_options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        static Store Data
        {
            get
            {
                if (s_data == null)
                    s_data = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath), s_options) ?? new Store() : new Store();
                return s_data;
            }
        }

        static void Set<T>(Dictionary<string, T> d, string key, T value)
        {
            Data.ints.Remove(key); Data.strings.Remove(key);
            d[key] = value;
            // Every set is written to disk at once, unlike Unity, which keeps changes in memory
            // until Save is called or the application quits.
            Save();
        }
        public static void SetInt(string key, int value) { Set(Data.ints, key, value); }
        public static void SetString(string key, string value) { Set(Data.strings, key, value ?? ""); }
        public static int GetInt(string key, int defaultValue = 0) { int v; return Data.ints.TryGetValue(key, out v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { string v; return Data.strings.TryGetValue(key, out v) ? v : defaultValue; }
        public static bool HasKey(string key) { return Data.ints.ContainsKey(key) || Data.strings.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Data.ints.Remove(key) | Data.strings.Remove(key)) Save(); }
        public static void Save()
        {
            string tmp = FilePath + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(Data, s_options));
            File.Move(tmp, FilePath, true);
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions s_compact = Options(false), s_pretty = Options(true);

        static JsonSerializerOptions Options(bool indented)
        {
            DefaultJsonTypeInfoResolver resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(UnityFields);
            return new JsonSerializerOptions
            {
                IncludeFields = true, WriteIndented = indented, TypeInfoResolver = resolver, AllowTrailingCommas = true,
                ReadCommentHandling = JsonCommentHandling.Skip, NumberHandling = JsonNumberHandling.AllowReadingFromString
            };
        }

        // Unity's rules: public and [SerializeField] instance fields (base class first), no properties, nothing
        // [NonSerialized] or readonly; on writing, null strings, arrays, lists and serializable classes appear empty.
        static void UnityFields(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            Type type = info.Type;
            if (!type.IsValueType && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                info.CreateObject = () => Activator.CreateInstance(type, true);
            info.Properties.Clear();
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(Object); t = t.BaseType) chain.Insert(0, t);
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    FieldInfo field = f;
                    JsonPropertyInfo p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                    p.Get = o => field.GetValue(o) ?? EmptyValue(field.FieldType);
                    p.Set = (o, v) => field.SetValue(o, v);
                    info.Properties.Add(p);
                }
        }

        static object EmptyValue(Type t)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            if (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                return Activator.CreateInstance(t);
            return null;
        }

        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            return obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? s_pretty : s_compact);
        }
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            return JsonSerializer.Deserialize(json, type, s_compact);
        }
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        SpriteAtlas() { }
        /// <summary>
        /// Any name yields a new empty sprite with no texture, unlike Unity, which returns null
        /// when the atlas holds no sprite of that name.
        /// </summary>
        public Sprite GetSprite(string name)
        {
            Sprite s = Sprite.Create(null, new Rect(0f, 0f, 0f, 0f), Vector2.zero);
            s.name = name;
            return s;
        }
    }
}
