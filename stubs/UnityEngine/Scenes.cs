// Stand-in for UnityEngine.SceneManagement: SceneManager, Scene, LoadSceneMode. A scene's contents come from
// EngineHost.SceneBuilder; loads are carried out in the frame step (EngineHost.Step).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal sealed class SceneData
    {
        static int s_nextHandle;
        public readonly string name;
        public readonly int handle = ++s_nextHandle;
        public bool loaded, valid = true;
        public SceneData(string name) { this.name = name; }
    }

    public struct Scene
    {
        internal SceneData m_data;
        internal Scene(SceneData data) { m_data = data; }
        public string name { get { return m_data == null ? null : m_data.name; } }
        public int handle { get { return m_data == null ? 0 : m_data.handle; } }
        public bool isLoaded { get { return m_data != null && m_data.loaded; } }
        public bool IsValid() { return m_data != null && m_data.valid; }
        public GameObject[] GetRootGameObjects()
        {
            SceneData d = m_data;
            return EngineHost.s_objects.FindAll(go => !go.m_destroyed && go.transform.parent == null && go.m_scene == d).ToArray();
        }
        public static bool operator ==(Scene a, Scene b) { return a.m_data == b.m_data; }
        public static bool operator !=(Scene a, Scene b) { return a.m_data != b.m_data; }
        public override bool Equals(object o) { return o is Scene && ((Scene)o).m_data == m_data; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        sealed class Request { public string name; public LoadSceneMode mode; public AsyncOperation op; public SceneData unload; }
        static List<SceneData> s_loaded = new List<SceneData>();
        static List<Request> s_queue = new List<Request>();
        static SceneData s_active, s_ddol;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;

        internal static SceneData Active
        {
            get
            {
                if (s_active == null) { s_active = new SceneData("Untitled") { loaded = true }; s_loaded.Add(s_active); }
                return s_active;
            }
        }
        internal static SceneData DontDestroyScene() { return s_ddol ?? (s_ddol = new SceneData("DontDestroyOnLoad") { loaded = true }); }

        internal static void Clear()
        {
            s_loaded.Clear(); s_queue.Clear();
            s_active = null; s_ddol = null; sceneLoaded = null; sceneUnloaded = null;
        }

        public static int sceneCount { get { return s_loaded.Count; } }
        public static Scene GetActiveScene() { return new Scene(Active); }
        public static Scene GetSceneAt(int index) { return new Scene(s_loaded[index]); }
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid() || !scene.isLoaded || !s_loaded.Contains(scene.m_data)) return false;
            s_active = scene.m_data;
            return true;
        }
        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData s in s_loaded) if (s.name == name) return new Scene(s);
            return new Scene();
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { s_queue.Add(new Request { name = sceneName, mode = mode }); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            s_queue.Add(new Request { name = sceneName, mode = mode, op = op });
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.IsValid() || !s_loaded.Contains(scene.m_data))
            {
                Debug.LogWarning("UnloadSceneAsync: scene '" + scene.name + "' is not loaded.");
                return null;
            }
            if (s_loaded.Count == 1) { Debug.LogWarning("UnloadSceneAsync: " + scene.name + " is the only loaded scene"); return null; }
            AsyncOperation op = new AsyncOperation();
            s_queue.Add(new Request { unload = scene.m_data, op = op });
            return op;
        }

        internal static void Process()
        {
            while (s_queue.Count > 0)
            {
                Request r = s_queue[0];
                if (r.op != null && r.unload == null)
                {
                    // The progress of a pending async load jumps straight to 0.9 in one frame step
                    // here, where Unity raises it gradually as the scene's data loads.
                    if (r.op.m_progress < 0.9f) r.op.m_progress = 0.9f;
                    if (!r.op.allowSceneActivation) return;
                }
                s_queue.RemoveAt(0);
                // An async unload is carried out and completed in the same frame step that takes
                // it from the queue, where Unity spreads the unload over later frames.
                if (r.unload != null) { if (s_loaded.Count > 1) Unload(r.unload); r.op.Complete(); continue; }
                Load(r.name, r.mode, r.op);
            }
        }

        static void Load(string name, LoadSceneMode mode, AsyncOperation op)
        {
            SceneData scene = new SceneData(name);
            if (mode == LoadSceneMode.Single)
            {
                SceneData[] old = s_loaded.ToArray();
                s_active = scene;
                foreach (SceneData s in old) Unload(s);
            }
            s_loaded.Add(scene);
            EngineHost.BuildScene(scene);
            if (sceneLoaded != null) Fire(() => sceneLoaded(new Scene(scene), mode));
            if (op != null) op.Complete();
        }

        static void Unload(SceneData scene)
        {
            if (!s_loaded.Remove(scene)) return;
            foreach (GameObject go in new Scene(scene).GetRootGameObjects()) EngineHost.DestroyNow(go);
            scene.loaded = false; scene.valid = false;
            if (s_active == scene) s_active = s_loaded.Count > 0 ? s_loaded[0] : null;
            if (sceneUnloaded != null) Fire(() => sceneUnloaded(new Scene(scene)));
        }

        static void Fire(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
