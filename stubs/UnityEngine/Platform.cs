// Stand-in for UnityEngine's device and platform side: Application, SystemLanguage, Screen, SystemInfo,
// QualitySettings, Camera, RenderTexture, Handheld, AndroidJavaClass/AndroidJavaObject, SpriteRenderer, GUIStyle.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian,
        Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish,
        Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        // Unity's runtime serves Shift-JIS (the name pad's candidate lists) as Encoding.GetEncoding("shift_jis"); .NET only through this provider.
#pragma warning disable CA2255 // a library's module initializer: this library stands in for the runtime
        [ModuleInitializer]
        internal static void RegisterCodePages() { Encoding.RegisterProvider(CodePagesEncodingProvider.Instance); }
#pragma warning restore CA2255

        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Assembly-CSharp");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Data"); } }
        public static SystemLanguage systemLanguage
        {
            get
            {
                SystemLanguage l;
                string n = System.Globalization.CultureInfo.CurrentUICulture.EnglishName.Split(' ')[0];
                return Enum.TryParse(n, out l) ? l : SystemLanguage.English;
            }
        }
        /// <summary>
        /// Only writes the URL to standard output, unlike Unity, which opens it in the device's
        /// browser or handler app.
        /// </summary>
        public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL " + url); }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed, writable fields that give a 1080 by 1920 portrait screen, unlike Unity, whose
        /// read-only properties report the real display size.
        /// </summary>
        public static int width = 1080, height = 1920;
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "StandIn Device"; } }
        public static string operatingSystem { get { return "Android OS 10 / API-29"; } }
    }

    public static class QualitySettings
    {
        public static int vSyncCount = 1;
    }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;
    }

    public class RenderTexture : Texture
    {
        RenderTexture() { }
    }

    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }

    public static class Handheld
    {
        /// <summary>
        /// Only prints the path and reports success with no video played, unlike Unity, which plays
        /// the movie full screen before returning.
        /// </summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) { Console.Out.WriteLine("PlayFullScreenMovie " + path); return true; }
    }

    // Answers the JNI calls the game makes (UnityPlayer.currentActivity, getContentResolver,
    // Settings.Secure.getString(resolver, ANDROID_ID)); ANDROID_ID is 16 hex digits kept under persistentDataPath.
    public class AndroidJavaObject : IDisposable
    {
        readonly string m_class;
        public AndroidJavaObject(string className, params object[] args) { m_class = className; }
        public T Call<T>(string methodName, params object[] args) { return Answer<T>(methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(methodName, args); }
        public T GetStatic<T>(string fieldName) { return Answer<T>(fieldName, new object[0]); }
        public void Dispose() { }

        T Answer<T>(string member, object[] args)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(m_class + "." + member);
            if (typeof(T) != typeof(string)) return default(T);
            if (member == "ANDROID_ID") return (T)(object)"android_id";
            if (member == "getString" && args.Length == 2 && (args[1] as string) == "android_id")
            {
                string file = Path.Combine(Application.persistentDataPath, "android_id");
                if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N").Substring(0, 16));
                return (T)(object)File.ReadAllText(file).Trim();
            }
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public class SpriteRenderer : Component
    {
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }
}
