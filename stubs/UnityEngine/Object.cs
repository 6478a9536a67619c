// Stand-in for UnityEngine.Object, GameObject, Component, Transform, RectTransform, Behaviour, MonoBehaviour:
// the object tree, activation, components, Instantiate (tree clone with field copy and reference remapping), Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;
        internal bool m_destroyed;
        int m_id = --s_nextId;
        string m_name = "";

        public virtual string name { get { return m_name; } set { m_name = value ?? ""; } }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && m_destroyed; }
        public override int GetHashCode() { return m_id; }
        internal Object CloneAsset() { Object o = (Object)MemberwiseClone(); o.m_id = --s_nextId; o.m_destroyed = false; return o; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj)) EngineHost.s_destroyQueue.Add(new KeyValuePair<Object, double>(obj, EngineHost.s_time + t));
        }
        public static void DestroyImmediate(Object obj) { EngineHost.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj is Component ? ((Component)obj).gameObject : null);
            if (IsNull(go) || go.m_asset) return;
            if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad ignored: " + go.name + " is not a root object"); return; }
            go.m_scene = SceneManager.DontDestroyScene();
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)EngineHost.Clone(original, parent, false, Vector3.zero, Quaternion.identity, worldPositionStays);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)EngineHost.Clone(original, null, true, position, rotation, true);
        }

        public static T FindObjectOfType<T>() where T : Object { T[] all = FindObjectsOfType<T>(); return all.Length > 0 ? all[0] : null; }
        public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> r = new List<Object>();
            foreach (GameObject go in EngineHost.s_objects.ToArray())
            {
                if (go.m_destroyed || go.m_pending || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) r.Add(go);
                foreach (Component c in go.m_components) if (type.IsInstanceOfType(c)) r.Add(c);
            }
            Object[] typed = (Object[])Array.CreateInstance(type, r.Count);
            r.CopyTo(typed);
            return typed;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> m_components = new List<Component>();
        internal RectTransform m_transform;
        internal bool m_activeSelf = true, m_asset, m_pending;
        internal SceneData m_scene;
        string m_tag = "Untagged";

        public GameObject() : this("GameObject") { }
        public GameObject(string name) { this.name = name; EngineHost.Register(this); }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy
        {
            get { for (Transform t = m_transform; t != null; t = t.m_parent) if (!t.m_go.m_activeSelf) return false; return true; }
        }
        /// <summary>
        /// Any string is accepted and stored as the tag here, unlike Unity, which throws a
        /// UnityException when the tag is not defined in the project's tag list.
        /// </summary>
        public string tag { get { return m_tag; } set { m_tag = value; } }
        internal GameObject Root() { Transform t = m_transform; while (t.m_parent != null) t = t.m_parent; return t.m_go; }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value || m_destroyed) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            bool now = activeInHierarchy;
            if (was && !now) EngineHost.Deactivate(this);
            else if (!was && now) EngineHost.Activate(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type t)
        {
            if (typeof(Transform).IsAssignableFrom(t)) return m_transform;
            Component c = (Component)Activator.CreateInstance(t, true);
            EngineHost.Attach(this, c);
            return c;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type t)
        {
            foreach (Component c in m_components) if (!c.m_destroyed && t.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (Component c in m_components) if (!c.m_destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }
        public T[] GetComponents<T>() { List<T> r = new List<T>(); Collect(r, true, false); return r.ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            List<T> r = new List<T>(); Collect(r, includeInactive, true); return r.Count > 0 ? r[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { List<T> r = new List<T>(); Collect(r, includeInactive, true); return r.ToArray(); }
        void Collect<T>(List<T> r, bool includeInactive, bool deep)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in m_components) if (!c.m_destroyed && c is T) r.Add((T)(object)c);
            if (deep) foreach (Transform ch in m_transform.m_children.ToArray()) ch.m_go.Collect(r, includeInactive, true);
        }

        public static GameObject Find(string name)
        {
            string[] parts = name.TrimStart('/').Split('/');
            foreach (GameObject go in EngineHost.s_objects.ToArray())
            {
                if (go.m_destroyed || go.m_pending || !go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                Transform t = go.m_transform; bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--) { t = t.m_parent; ok = t != null && t.m_go.name == parts[i]; }
                if (ok && (!name.StartsWith("/") || t.m_parent == null)) return go;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject m_go;
        internal bool m_awoken, m_enabledCalled, m_started;

        public GameObject gameObject { get { return m_go; } }
        public Transform transform { get { return m_go == null ? null : m_go.m_transform; } }
        public override string name { get { return m_go == null ? base.name : m_go.name; } set { if (m_go != null) m_go.name = value; else base.name = value; } }
        public T GetComponent<T>() { return m_go.GetComponent<T>(); }
        public Component GetComponent(string t) { return m_go.GetComponent(t); }
        public T[] GetComponents<T>() { return m_go.GetComponents<T>(); }
        internal virtual bool IsEnabled { get { return true; } }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition, m_localScale = Vector3.one;
        internal Quaternion m_localRotation = Quaternion.identity;

        public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
        public int childCount { get { return m_children.Count; } }
        /// <summary>
        /// An index outside 0..childCount-1 throws the List indexer's ArgumentOutOfRangeException
        /// here, unlike Unity, which throws a UnityException reporting that the child is out of
        /// bounds.
        /// </summary>
        public Transform GetChild(int i) { return m_children[i]; }
        public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }
        public Transform Find(string n) { return Find(n.Split('/'), 0); }
        Transform Find(string[] parts, int i)
        {
            foreach (Transform c in m_children)
            {
                if (c.m_go.name != parts[i]) continue;
                Transform r = i == parts.Length - 1 ? c : c.Find(parts, i + 1);
                if (r != null) return r;
            }
            return null;
        }
        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.m_parent) if (t == p) return true; return false; }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_parent || (p != null && p.IsChildOf(this))) return;
            Vector3 pos = position; Quaternion rot = rotation;
            bool was = m_go.activeInHierarchy;
            GameObject oldRoot = m_go.Root();
            if (m_parent != null) m_parent.m_children.Remove(this);
            m_parent = p;
            if (p != null) { p.m_children.Add(this); if (p.m_go.m_asset) EngineHost.MarkAsset(m_go); }
            else m_go.m_scene = oldRoot.m_scene;
            if (worldPositionStays) { position = pos; rotation = rot; }
            bool now = m_go.activeInHierarchy;
            if (was && !now) EngineHost.Deactivate(m_go);
            else if (!was && now) EngineHost.Activate(m_go);
        }
        public void SetSiblingIndex(int i)
        {
            if (m_parent == null) return;
            List<Transform> l = m_parent.m_children;
            l.Remove(this); l.Insert(Math.Max(0, Math.Min(i, l.Count)), this);
        }

        public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
        public Vector3 position
        {
            get { return m_parent == null ? m_localPosition : m_parent.position + m_parent.rotation * Vector3.Scale(m_parent.lossyScale, m_localPosition); }
            set
            {
                if (m_parent == null) { m_localPosition = value; return; }
                Vector3 s = m_parent.lossyScale, d = Quaternion.Inverse(m_parent.rotation) * (value - m_parent.position);
                m_localPosition = new Vector3(s.x != 0 ? d.x / s.x : 0, s.y != 0 ? d.y / s.y : 0, s.z != 0 ? d.z / s.z : 0);
            }
        }
        public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
        public Vector3 lossyScale { get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); } }
        public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
        public Quaternion rotation
        {
            get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
            set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }
        public Vector3 localEulerAngles { get { return m_localRotation.eulerAngles; } set { m_localRotation = Quaternion.Euler(value); } }
        public void LookAt(Transform target) { if (target != null) rotation = Quaternion.LookRotation(target.position - position); }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f), sizeDelta = new Vector2(100f, 100f);
        public Vector2 anchoredPosition { get { return m_localPosition; } set { m_localPosition = new Vector3(value.x, value.y, m_localPosition.z); } }
        public Rect rect
        {
            get
            {
                Vector2 size = sizeDelta;
                RectTransform p = m_parent as RectTransform;
                if (p != null) size += Vector2.Scale(p.rect.size, anchorMax - anchorMin);
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;
        public bool enabled
        {
            get { return m_enabled; }
            set { if (m_enabled == value) return; m_enabled = value; if (m_go != null) EngineHost.EnabledChanged(this); }
        }
        public bool isActiveAndEnabled { get { return m_enabled && m_go != null && m_go.activeInHierarchy && m_awoken; } }
        internal override bool IsEnabled { get { return m_enabled; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine); }
        public void StopCoroutine(IEnumerator routine) { EngineHost.StopCoroutines(this, c => c.m_root == routine); }
        public void StopAllCoroutines() { EngineHost.StopCoroutines(this, c => true); }
    }
}
