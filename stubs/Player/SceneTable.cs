// Stand-in for the game's scenes and prefabs (not written as files): for each scene name the code loads and each
// prefab path it instantiates, the GameObjects with the components the code implies. A serialized reference left
// null gets a blank placeholder carrying that type; entries set only role flags, array lengths, list-row cells and
// references that two components share. No game logic here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class SceneTable
    {
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static readonly Dictionary<string, Func<GameObject>> Prefabs = new Dictionary<string, Func<GameObject>>();
        // The objects of the scene or prefab being built; a prefab loaded during a build is built with its own list.
        private static List<GameObject> built = new List<GameObject>();

        static SceneTable()
        {
            foreach (var m in typeof(SceneTable).GetMethods(BindingFlags.Static | BindingFlags.NonPublic))
                if (m.Name.StartsWith("Register")) m.Invoke(null, null);
        }

        public static void BuildScene(string name)
        {
            Build(() =>
            {
                if (Scenes.TryGetValue(name, out var build)) build();
                return null;
            });
        }

        public static GameObject BuildPrefab(string path)
        {
            return Prefabs.TryGetValue(path, out var build) ? Build(build) : null;
        }

        // Runs build with a list of its own, then fills the placeholders of what it made.
        private static GameObject Build(Func<GameObject> build)
        {
            List<GameObject> outer = built;
            built = new List<GameObject>();
            try
            {
                GameObject root = build();
                FillPlaceholders();
                return root;
            }
            finally { built = outer; }
        }

        // An object whose unset references stay null, as the scenes leave them: the code null-checks them as absent
        // parts (the pop-up's managers of other screens, MyScroll's text and live manager, ByPassScrollView's return
        // button), and placeholders would act (a CharaListScrollViewManager builds a list of its own and throws, a
        // _LiveManager shows live texts, a ReturnButtonScript clears the return scene).
        public static GameObject PlainObject(string name, GameObject parent = null, params Type[] components)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent.transform, false);
            foreach (var type in components) go.AddComponent(type);
            return go;
        }

        // A GameObject of the scene or prefab being built, with these components; its unset references get placeholders.
        public static GameObject Obj(string name, GameObject parent = null, params Type[] components)
        {
            GameObject go = PlainObject(name, parent, components);
            built.Add(go);
            return go;
        }

        public static T Add<T>(string name, GameObject parent = null) where T : Component
        {
            return Obj(name, parent, typeof(T)).GetComponent<T>();
        }

        // An object with an Image and T (a button, a face part).
        public static T Part<T>(string name, GameObject parent) where T : Component
        {
            return Obj(name, parent, typeof(Image), typeof(T)).GetComponent<T>();
        }

        // The inactive holder of list templates under parent.
        public static GameObject Templates(GameObject parent)
        {
            GameObject templates = Obj("Templates", parent);
            templates.SetActive(false);
            return templates;
        }

        public static void Set(object target, string field, object value)
        {
            var f = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                ?? throw new ArgumentException(target.GetType().Name + " has no field " + field);
            f.SetValue(target, value);
        }

        private static void FillPlaceholders()
        {
            foreach (var go in built.ToList())
                foreach (var c in go.GetComponents<Component>())
                    Fill(c, 2);
        }

        private static bool Serialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null);
        }

        private static void Fill(Component c, int depth)
        {
            if (depth == 0 || !(c is MonoBehaviour) || c.GetType().Assembly != Host.Game) return;
            for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Serialized(f)) continue;
                    Type ft = f.FieldType;
                    if (typeof(UnityEngine.Object).IsAssignableFrom(ft))
                    {
                        if ((UnityEngine.Object)f.GetValue(c) == null) f.SetValue(c, Placeholder(ft, f.Name, c.gameObject, depth));
                    }
                    else if (ft.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(ft.GetElementType()))
                    {
                        var array = (Array)f.GetValue(c) ?? Array.CreateInstance(ft.GetElementType(), 0);
                        for (int i = 0; i < array.Length; i++)
                            if ((UnityEngine.Object)array.GetValue(i) == null) array.SetValue(Placeholder(ft.GetElementType(), f.Name + i, c.gameObject, depth), i);
                        f.SetValue(c, array);
                    }
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && f.GetValue(c) == null)
                        f.SetValue(c, Activator.CreateInstance(ft));
                }
        }

        private static UnityEngine.Object Placeholder(Type type, string name, GameObject owner, int depth)
        {
            if (type.IsAbstract || type == typeof(UnityEngine.Object) || type == typeof(Component)) return null;
            if (type == typeof(GameObject)) return Obj(name, owner);
            if (type == typeof(Transform) || type == typeof(RectTransform)) return Obj(name, owner).transform;
            if (typeof(Component).IsAssignableFrom(type))
            {
                var go = Obj(name, owner);
                var comp = go.GetComponent(type) ?? go.AddComponent(type);
                Fill(comp, depth - 1);
                return comp;
            }
            var asset = (UnityEngine.Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }
    }
}
