// Stand-in for the Unity player's part (the host): points the game's server settings at the configured servers,
// calls the game's [RuntimeInitializeOnLoadMethod] methods, steps frames and carries out the typed commands
// scene, call, click, press, frames, show, quit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    public static class Host
    {
        public static readonly Assembly Game = typeof(JsonRequestController).Assembly;

        // GAME_SERVER_URL overrides the default base URL of the servers.
        public static string ServerUrlSetting()
        {
            return Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:8765/";
        }

        public static void Boot(string serverUrl)
        {
            if (!serverUrl.EndsWith("/")) serverUrl += "/";
            JsonRequestController.baseURL = serverUrl;
            ResourcesUpLoad.baseURL = serverUrl + "php/";
            NBPTMainSystem.apiURL = serverUrl + "api/";
            TopController.login2URL = serverUrl + "Login";
            EngineHost.SceneBuilder = SceneTable.BuildScene;
            EngineHost.PrefabBuilder = SceneTable.BuildPrefab;
            RunInitMethods(RuntimeInitializeLoadType.BeforeSceneLoad);
            RunInitMethods(RuntimeInitializeLoadType.AfterSceneLoad);
            Frame();
        }

        /// <summary>
        /// Only BeforeSceneLoad and AfterSceneLoad methods are run here, one kind right after the
        /// other with no scene loaded between them, whereas Unity loads the first scene after the
        /// BeforeSceneLoad methods and before the AfterSceneLoad ones.
        /// </summary>
        private static void RunInitMethods(RuntimeInitializeLoadType when)
        {
            foreach (var type in Game.GetTypes())
                foreach (var m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    var attr = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    if (attr != null && attr.loadType == when) m.Invoke(null, null);
                }
        }

        public static void Frame()
        {
            EngineHost.Step();
        }

        // The Player paces the frames of a command at about 60 a second; tests step them at once.
        public static bool Paced;

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                Frame();
                if (Paced) System.Threading.Thread.Sleep(16);
            }
        }

        // Carries out one typed command; false on quit.
        public static bool Execute(string line, TextWriter output)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return true;
            string rest = line.Trim().Substring(words[0].Length).Trim();
            try
            {
                switch (words[0])
                {
                    case "quit":
                        return false;
                    case "scene":
                        SceneManager.LoadScene(rest);
                        Frames(10);
                        output.WriteLine("scene " + SceneManager.GetActiveScene().name);
                        break;
                    case "frames":
                        Frames(int.Parse(rest));
                        output.WriteLine("ok");
                        break;
                    case "press":
                        EngineHost.Press(rest);
                        Frames(2);
                        output.WriteLine("ok");
                        break;
                    case "click":
                        output.WriteLine(Click(rest));
                        Frames(10);
                        break;
                    case "set":
                        output.WriteLine(SetStatic(words[1], rest.Substring(words[1].Length).Trim()));
                        break;
                    case "type":
                        Find(words[1]).GetComponent<InputField>().text = rest.Substring(words[1].Length).Trim();
                        output.WriteLine("typed into " + words[1]);
                        Frames(2);
                        break;
                    case "hold":
                        output.WriteLine(Hold(words[1], int.Parse(words[2])));
                        break;
                    case "call":
                        output.WriteLine(Call(words.Skip(1).ToArray()));
                        Frames(10);
                        break;
                    case "show":
                        Show(output);
                        break;
                    default:
                        output.WriteLine("unknown command: " + words[0]);
                        break;
                }
            }
            catch (Exception e)
            {
                output.WriteLine("error: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).Message);
            }
            return true;
        }

        public static string Call(string[] words)
        {
            int dot = words[0].LastIndexOf('.');
            string typeName = words[0].Substring(0, dot), methodName = words[0].Substring(dot + 1);
            Type type = Game.GetType(typeName) ?? throw new ArgumentException("no type " + typeName);
            string[] args = words.Skip(1).ToArray();
            MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length)
                ?? throw new ArgumentException("no method " + words[0] + " with " + args.Length + " arguments");
            object target = null;
            if (!method.IsStatic)
            {
                target = UnityEngine.Object.FindObjectsOfType(type).FirstOrDefault()
                    ?? throw new ArgumentException("no live " + typeName);
            }
            var ps = method.GetParameters();
            object[] values = new object[args.Length];
            for (int i = 0; i < args.Length; i++) values[i] = Convert(args[i], ps[i].ParameterType);
            object result = method.Invoke(target, values);
            if (result is IEnumerator routine && target is MonoBehaviour behaviour) behaviour.StartCoroutine(routine);
            return "called " + words[0] + (result == null || result is IEnumerator ? "" : " → " + result);
        }

        // What the part of the game that is not here (e.g. the story player) would set: a static field of a game type,
        // or one entry of a static dictionary (TYPE.FIELD[KEY]).
        public static string SetStatic(string name, string value)
        {
            int bracket = name.IndexOf('[');
            string fieldName = bracket < 0 ? name : name.Substring(0, bracket);
            int dot = fieldName.LastIndexOf('.');
            Type type = Game.GetType(fieldName.Substring(0, dot)) ?? throw new ArgumentException("no type " + fieldName.Substring(0, dot));
            FieldInfo field = type.GetField(fieldName.Substring(dot + 1), BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)
                ?? throw new ArgumentException("no static field " + fieldName);
            if (bracket < 0) field.SetValue(null, Convert(value, field.FieldType));
            else
            {
                Type[] kv = field.FieldType.GetGenericArguments();
                ((IDictionary)field.GetValue(null))[Convert(name.Substring(bracket + 1).TrimEnd(']'), kv[0])] = Convert(value, kv[1]);
            }
            return "set " + name + " = " + value;
        }

        private static object Convert(string arg, Type type)
        {
            if (type.IsEnum) return Enum.Parse(type, arg);
            if (arg.StartsWith("{")) return JsonUtility.FromJson(arg, type);
            if (type == typeof(GameObject)) return Find(arg);
            if (typeof(Component).IsAssignableFrom(type)) return Find(arg).GetComponent(type);
            return System.Convert.ChangeType(arg, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static GameObject Find(string path)
        {
            return GameObject.Find(path) ?? throw new ArgumentException("no active object " + path);
        }

        // A pointer click: down, up and click go to the nearest object upwards that handles each.
        public static string Click(string path)
        {
            GameObject target = Find(path);
            var data = new PointerEventData(EventSystem.current);
            // Unity's input module raycasts from a screen position and sends the click only to the
            // object that took both the pointer down and the pointer up; here each of the three
            // events goes straight to the named object's hierarchy, so a click is sent even when
            // nothing took the down.
            bool handled = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler) != null;
            handled |= ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerUpHandler) != null;
            handled |= ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerClickHandler) != null;
            return handled ? "clicked " + path : "nothing handles a click on " + path;
        }

        // A long press: pointer down, the frames held, pointer up.
        public static string Hold(string path, int frames)
        {
            GameObject target = Find(path);
            var data = new PointerEventData(EventSystem.current);
            bool handled = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler) != null;
            Frames(frames);
            handled |= ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerUpHandler) != null;
            return handled ? "held " + path : "nothing handles a press on " + path;
        }

        public static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }

        public static void Show(TextWriter output)
        {
            var scenes = Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name);
            output.WriteLine("scenes: " + string.Join(", ", scenes) + " (active " + SceneManager.GetActiveScene().name + ")");
            foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>())
                output.WriteLine(PathOf(text.transform) + ": " + text.text);
        }
    }
}
