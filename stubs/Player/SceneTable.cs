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

namespace Player
{
    public static partial class SceneTable
    {
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static readonly Dictionary<string, Func<GameObject>> Prefabs = new Dictionary<string, Func<GameObject>>();
        private static readonly List<GameObject> built = new List<GameObject>();

        static SceneTable()
        {
            foreach (var m in typeof(SceneTable).GetMethods(BindingFlags.Static | BindingFlags.NonPublic))
                if (m.Name.StartsWith("Register")) m.Invoke(null, null);
        }

        public static void BuildScene(string name)
        {
            built.Clear();
            if (Scenes.TryGetValue(name, out var build)) build();
            FillPlaceholders();
        }

        public static GameObject BuildPrefab(string path)
        {
            built.Clear();
            if (!Prefabs.TryGetValue(path, out var build)) return null;
            GameObject root = build();
            FillPlaceholders();
            return root;
        }

        // A GameObject of the scene or prefab being built, with these components.
        public static GameObject Obj(string name, GameObject parent = null, params Type[] components)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent.transform, false);
            foreach (var type in components) go.AddComponent(type);
            built.Add(go);
            return go;
        }

        public static T Add<T>(string name, GameObject parent = null) where T : Component
        {
            return Obj(name, parent, typeof(T)).GetComponent<T>();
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
