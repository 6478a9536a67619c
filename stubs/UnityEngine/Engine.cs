// Stand-in for the Unity player loop: EngineHost (the host's frame step), life-cycle messages, Time, coroutines and
// yield instructions, AsyncOperation, Debug and the script attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static Action<string> SceneBuilder;
        public static Func<string, GameObject> PrefabBuilder;
        public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static TextWriter Log = Console.Error;

        internal static List<GameObject> s_objects = new List<GameObject>();
        internal static List<KeyValuePair<Object, double>> s_destroyQueue = new List<KeyValuePair<Object, double>>();
        internal static List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static List<GameObject> s_pending = new List<GameObject>();
        internal static int s_frame, s_defer, s_prefabBuilding;
        internal static double s_time;
        internal static SceneData s_buildingScene;
        static Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();
        const double FrameTime = 1.0 / 60.0;

        public static void Step(int frames) { for (int i = 0; i < frames; i++) Step(); }
        public static void Step()
        {
            s_frame++;
            s_time += FrameTime * Time.timeScale;
            Input.NextFrame();
            SceneManager.Process();
            ForEachLive(c => { if (!c.m_started) { c.m_started = true; Send(c, "Start"); } });
            // FixedUpdate runs exactly once per Step here; Unity runs it zero or more times per
            // frame on its own fixed timestep.
            ForEachLive(c => { if (c.m_started) Send(c, "FixedUpdate"); });
            ForEachLive(c => { if (c.m_started) Send(c, "Update"); });
            RunCoroutines(false);
            ForEachLive(c => { if (c.m_started) Send(c, "LateUpdate"); });
            // WaitForEndOfFrame coroutines resume here, right after LateUpdate, since this stub
            // has no rendering; Unity resumes them after the frame has been rendered.
            RunCoroutines(true);
            for (int i = 0; i < s_destroyQueue.Count;)
            {
                KeyValuePair<Object, double> d = s_destroyQueue[i];
                if (d.Value > s_time + 1e-6) { i++; continue; }
                s_destroyQueue.RemoveAt(i);
                DestroyNow(d.Key);
            }
            s_objects.RemoveAll(o => o.m_destroyed);
            s_coroutines.RemoveAll(c => c.m_done);
        }

        // "KeyCode.Space" and "Space" name the same key.
        public static void Press(string buttonOrKey)
        {
            const string prefix = "KeyCode.";
            if (buttonOrKey.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) buttonOrKey = buttonOrKey.Substring(prefix.Length);
            Input.s_next.Add(buttonOrKey);
        }

        public static void Reset()
        {
            foreach (GameObject go in s_objects) { go.m_destroyed = true; foreach (Component c in go.m_components) c.m_destroyed = true; }
            s_objects.Clear(); s_destroyQueue.Clear(); s_coroutines.Clear(); s_pending.Clear();
            s_frame = 0; s_defer = 0; s_prefabBuilding = 0; s_time = 0; s_buildingScene = null;
            Time.timeScale = 1f;
            UnityEngine.Random.InitState(0); // a fresh engine repeats the same random sequence, so a test runs the same each time
            Input.Clear();
            SceneManager.Clear();
            Resources.Clear();
            PlayerPrefs.s_data = null;
        }

        static void ForEachLive(Action<Component> a)
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                if (go.m_destroyed || go.m_pending) continue;
                foreach (Component c in go.m_components.ToArray())
                    if (c.m_enabledCalled && !c.m_destroyed && go.activeInHierarchy) a(c);
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            (Type, string, int) key = (type, name, args);
            MethodInfo m;
            if (s_methods.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length == args && !mi.IsGenericMethodDefinition) { m = mi; break; }
            return s_methods[key] = m;
        }

        internal static void Send(Component c, string message, params object[] args)
        {
            MethodInfo m = FindMethod(c.GetType(), message, args.Length);
            if (m == null) return;
            try { m.Invoke(c, args.Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        internal static void Register(GameObject go)
        {
            // Every GameObject gets a RectTransform in this stub; in Unity a plain GameObject has
            // a Transform, and only UI objects have a RectTransform.
            RectTransform t = new RectTransform();
            t.m_go = go; go.m_transform = t; go.m_components.Add(t);
            if (s_prefabBuilding > 0) { go.m_asset = true; return; }
            s_objects.Add(go);
            go.m_scene = s_buildingScene ?? SceneManager.Active;
            if (s_defer > 0) { go.m_pending = true; s_pending.Add(go); }
        }

        internal static void MarkAsset(GameObject go)
        {
            go.m_asset = true; s_objects.Remove(go);
            foreach (Transform c in go.m_transform.m_children) MarkAsset(c.m_go);
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.m_go = go;
            go.m_components.Add(c);
            if (!go.m_asset && !go.m_pending && go.activeInHierarchy) Wake(c);
        }

        static void Wake(Component c)
        {
            if (c.m_destroyed) return;
            if (!c.m_awoken) { c.m_awoken = true; Send(c, "Awake"); }
            if (c.IsEnabled && !c.m_enabledCalled && !c.m_destroyed && c.m_go.activeInHierarchy) { c.m_enabledCalled = true; Send(c, "OnEnable"); }
        }

        static void Disable(Component c)
        {
            if (c.m_enabledCalled) { c.m_enabledCalled = false; Send(c, "OnDisable"); }
        }

        internal static void Activate(GameObject go)
        {
            if (go.m_asset || go.m_pending) return;
            foreach (Component c in go.m_components.ToArray()) { if (!go.activeInHierarchy) return; Wake(c); }
            foreach (Transform ch in go.m_transform.m_children.ToArray()) if (ch.m_go.m_activeSelf && go.activeInHierarchy) Activate(ch.m_go);
        }

        internal static void Deactivate(GameObject go)
        {
            if (go.m_asset || go.m_pending) return;
            foreach (Component c in go.m_components.ToArray())
            {
                Disable(c);
                if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c, co => true);
            }
            foreach (Transform ch in go.m_transform.m_children.ToArray()) if (ch.m_go.m_activeSelf) Deactivate(ch.m_go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            GameObject go = b.m_go;
            if (go.m_asset || go.m_pending || b.m_destroyed) return;
            if (b.m_enabled) { if (go.activeInHierarchy) Wake(b); }
            else Disable(b);
        }

        internal static void FlushPending()
        {
            if (s_defer > 0) return;
            GameObject[] list = s_pending.ToArray();
            s_pending.Clear();
            foreach (GameObject go in list) go.m_pending = false;
            foreach (GameObject go in list)
                foreach (Component c in go.m_components.ToArray())
                {
                    if (go.m_destroyed || !go.activeInHierarchy) break;
                    Wake(c);
                }
        }

        internal static void BuildScene(SceneData scene)
        {
            SceneData prev = s_buildingScene;
            s_buildingScene = scene; s_defer++;
            try { if (SceneBuilder != null) SceneBuilder(scene.name); }
            catch (Exception e) { Debug.LogException(e); }
            finally { s_defer--; s_buildingScene = prev; }
            scene.loaded = true;
            FlushPending();
        }

        // The prefab from PrefabBuilder, else a blank asset GameObject named after the path's last segment.
        internal static GameObject BuildPrefab(string path)
        {
            s_prefabBuilding++;
            try
            {
                GameObject go = null;
                try { if (PrefabBuilder != null) go = PrefabBuilder(path); }
                catch (Exception e) { Debug.LogException(e); }
                return go ?? new GameObject(Path.GetFileName(path));
            }
            finally { s_prefabBuilding--; }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy) Deactivate(go);
                DestroyTree(go);
                Transform p = go.m_transform.m_parent;
                if (p != null) p.m_children.Remove(go.m_transform);
                return;
            }
            if (obj is Transform) { Debug.LogError("Destroy ignored: the Transform of " + obj.name + " goes only with its GameObject"); return; }
            Component c = obj as Component;
            if (c != null)
            {
                Disable(c);
                if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c, co => true);
                if (c.m_awoken) Send(c, "OnDestroy");
                c.m_destroyed = true;
                c.m_go.m_components.Remove(c);
                return;
            }
            obj.m_destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            Component[] all = go.m_components.ToArray();
            foreach (Component c in all)
            {
                if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c, co => true);
                if (c.m_awoken && !c.m_destroyed) Send(c, "OnDestroy");
            }
            foreach (Component c in all) c.m_destroyed = true;
            foreach (Transform ch in go.m_transform.m_children.ToArray()) DestroyTree(ch.m_go);
            go.m_destroyed = true;
        }

        // ---- Instantiate ----
        internal static Object Clone(Object original, Transform parent, bool setPos, Vector3 pos, Quaternion rot, bool worldStays)
        {
            if (Object.IsNull(original)) throw new ArgumentException("Instantiate: the original is null");
            GameObject src = original as GameObject ?? (original is Component ? ((Component)original).m_go : null);
            if (src == null) { Object o = original.CloneAsset(); o.name = original.name + "(Clone)"; return o; }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            s_defer++;
            try
            {
                GameObject clone = CloneTree(src, null, map);
                foreach (KeyValuePair<object, object> kv in new List<KeyValuePair<object, object>>(map))
                    if (kv.Key is Component && !(kv.Key is Transform)) CopyFields((Component)kv.Key, (Component)kv.Value, map);
                clone.name = src.name + "(Clone)";
                Transform t = clone.m_transform;
                if (worldStays) { t.m_localPosition = src.m_transform.position; t.m_localRotation = src.m_transform.rotation; t.m_localScale = src.m_transform.lossyScale; }
                if (parent != null) t.SetParent(parent, worldStays);
                if (setPos) { t.position = pos; t.rotation = rot; }
            }
            finally { s_defer--; }
            FlushPending();
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(src.name);
            go.m_activeSelf = src.m_activeSelf; go.tag = src.tag;
            RectTransform t = go.m_transform, st = src.m_transform;
            map[src] = go; map[st] = t;
            t.m_localPosition = st.m_localPosition; t.m_localRotation = st.m_localRotation; t.m_localScale = st.m_localScale;
            t.anchorMin = st.anchorMin; t.anchorMax = st.anchorMax; t.pivot = st.pivot; t.sizeDelta = st.sizeDelta;
            if (parent != null) { t.m_parent = parent; parent.m_children.Add(t); }
            foreach (Component c in src.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                Attach(go, nc);
                map[c] = nc;
            }
            foreach (Transform ch in st.m_children) CloneTree(ch.m_go, t, map);
            return go;
        }

        static readonly Type[] s_engineBases = { typeof(MonoBehaviour), typeof(Behaviour), typeof(Component), typeof(Object), typeof(object) };

        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); Array.IndexOf(s_engineBases, t) < 0; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(src);
                    Type vt = v == null ? null : v.GetType();
                    // .NET objects Unity cannot serialize (dictionaries, delegates, ...): the clone keeps its own initial value.
                    if (vt != null && !vt.IsValueType && vt.Assembly == typeof(object).Assembly && !(v is string) && !(v is Array)
                        && !(vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))) continue;
                    f.SetValue(dst, Remap(v, map, 0));
                }
            if (src is Behaviour) ((Behaviour)dst).m_enabled = ((Behaviour)src).m_enabled;
        }

        // Object references into the cloned tree point to the clones; arrays, lists and serializable
        // (game or engine) class instances are copied as Unity's serialization would; anything else is shared.
        static object Remap(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string || v is Delegate) return v;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum) return v;
            object n;
            if (v is Object) return map.TryGetValue(v, out n) ? n : v;
            if (!t.IsValueType && map.TryGetValue(v, out n)) return n;
            if (depth > 8) return v;
            Array a = v as Array;
            if (a != null)
            {
                Array na = (Array)a.Clone();
                map[v] = na;
                if (a.Rank == 1) for (int i = 0; i < a.Length; i++) na.SetValue(Remap(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (object e in (IList)v) nl.Add(Remap(e, map, depth + 1));
                return nl;
            }
            bool engine = t.Assembly == typeof(Object).Assembly;
            if (t.Assembly == typeof(object).Assembly || !(engine || t.IsDefined(typeof(SerializableAttribute), false))) return v;
            object c = s_memberwiseClone.Invoke(v, null);
            if (!t.IsValueType) map[v] = c;
            for (Type bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType)
                foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(c, Remap(f.GetValue(v), map, depth + 1));
            return c;
        }
        static readonly MethodInfo s_memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.m_destroyed || owner.m_go == null || owner.m_go.m_asset || !owner.m_go.activeInHierarchy)
            {
                Debug.LogError("StartCoroutine ignored: " + owner.name + " is inactive");
                return null;
            }
            Coroutine co = new Coroutine { m_owner = owner, m_root = routine };
            co.m_stack.Push(routine);
            s_coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in s_coroutines.ToArray())
                if (co.m_owner == (object)owner && !co.m_done && match(co)) co.m_done = true;
        }

        static void Advance(Coroutine co)
        {
            while (!co.m_done)
            {
                IEnumerator top = co.m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.m_done = true; return; }
                if (co.m_done) return;
                if (!more)
                {
                    co.m_stack.Pop();
                    if (co.m_stack.Count > 0) continue;
                    co.m_done = true;
                    foreach (Coroutine w in co.m_waiters) if (!w.m_done && w.m_waitFor == co) { w.m_waitFor = null; Advance(w); }
                    return;
                }
                object y = top.Current;
                co.m_frame = s_frame; co.m_kind = Coroutine.Wait.Frame;
                if (y is IEnumerator) { co.m_stack.Push((IEnumerator)y); continue; }
                Coroutine other = y as Coroutine;
                if (other != null)
                {
                    if (other.m_done) continue;
                    co.m_kind = Coroutine.Wait.Coroutine; co.m_waitFor = other; other.m_waiters.Add(co);
                    return;
                }
                AsyncOperation op = y as AsyncOperation;
                if (op != null) { if (op.isDone) continue; co.m_kind = Coroutine.Wait.Operation; co.m_op = op; return; }
                if (y is WaitForSeconds) { co.m_kind = Coroutine.Wait.Time; co.m_until = s_time + ((WaitForSeconds)y).m_seconds; }
                else if (y is WaitForEndOfFrame) co.m_kind = Coroutine.Wait.EndOfFrame;
                return;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_coroutines.ToArray())
            {
                if (co.m_done) continue;
                MonoBehaviour o = co.m_owner;
                if (o.m_destroyed || o.m_go.m_destroyed || !o.m_go.activeInHierarchy) { co.m_done = true; continue; }
                bool ready;
                switch (co.m_kind)
                {
                    case Coroutine.Wait.EndOfFrame: ready = endOfFrame; break;
                    case Coroutine.Wait.Frame: ready = !endOfFrame && co.m_frame < s_frame; break;
                    case Coroutine.Wait.Time: ready = !endOfFrame && s_time + 1e-6 >= co.m_until; break;
                    case Coroutine.Wait.Operation: ready = !endOfFrame && co.m_op.isDone; break;
                    default: ready = false; break;
                }
                if (ready) Advance(co);
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Time, EndOfFrame, Operation, Coroutine }
        internal MonoBehaviour m_owner;
        internal IEnumerator m_root;
        internal Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal List<Coroutine> m_waiters = new List<Coroutine>();
        internal bool m_done;
        internal Wait m_kind;
        internal int m_frame;
        internal double m_until;
        internal AsyncOperation m_op;
        internal Coroutine m_waitFor;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_done;
        internal float m_progress;
        public virtual bool isDone { get { return m_done; } }
        public virtual float progress { get { return m_progress; } }
        public bool allowSceneActivation { get; set; } = true;
        internal void Complete() { m_done = true; m_progress = 1f; }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        /// <summary>
        /// A constant 1/60 s times timeScale in this stub; Unity's deltaTime is the measured time
        /// of the last frame, so it varies from frame to frame.
        /// </summary>
        public static float deltaTime { get { return (float)(1.0 / 60.0) * timeScale; } }
    }

    public static class Debug
    {
        static void Write(string prefix, object message) { TextWriter w = EngineHost.Log; if (w != null) w.WriteLine(prefix + (message == null ? "Null" : message.ToString())); }
        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    /// <summary>
    /// The tooltip text is dropped here; Unity's TooltipAttribute keeps it in a public tooltip
    /// field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    /// <summary>
    /// min and max are dropped here; Unity's RangeAttribute keeps them as public fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    /// <summary>
    /// Only two load types exist in this stub; Unity's enum has more, such as AfterAssembliesLoaded
    /// and SubsystemRegistration.
    /// </summary>
    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType { get; private set; }
        public RuntimeInitializeOnLoadMethodAttribute() { loadType = RuntimeInitializeLoadType.AfterSceneLoad; }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }
    }
}
