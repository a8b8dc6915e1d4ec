// Stand-in for UnityEngine.SceneManagement.SceneManager (Unity engine). No scene files exist: the host
// registers each scene name with the Resources prefabs that make up its root objects.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<string, string[]> scenes = new Dictionary<string, string[]>();
        static string pending;
        static AsyncOperation pendingOperation;

        /// <summary>The name of the scene loaded last (host hook).</summary>
        public static string CurrentScene { get; private set; }

        /// <summary>Registers a scene by the Resources paths of its root prefabs (host hook).</summary>
        public static void RegisterScene(string name, params string[] rootPrefabPaths) { scenes[name] = rootPrefabPaths; }

        public static void LoadScene(string sceneName) { pending = sceneName; }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            pending = sceneName;
            return pendingOperation = new AsyncOperation();
        }

        internal static void Reset() { pending = null; pendingOperation = null; CurrentScene = null; }

        /// <summary>Builds a scene at once: objects not kept across loads are destroyed, the roots instantiated and woken.</summary>
        public static void Build(string sceneName)
        {
            if (!scenes.TryGetValue(sceneName, out string[] roots))
                throw new System.ArgumentException("Scene '" + sceneName + "' is not registered by the host.");
            foreach (GameObject go in PlayerLoop.SceneObjects().ToArray())
                if (go.transform.parent == null && !go.dontDestroyOnLoad) PlayerLoop.DestroyNow(go);
            CurrentScene = sceneName;
            var built = new List<GameObject>();
            foreach (string path in roots)
            {
                GameObject prefab = Resources.Load<GameObject>(path);
                if (prefab == null) throw new System.ArgumentException("Scene '" + sceneName + "' names a missing prefab: " + path);
                GameObject root = Serialization.CloneHierarchy(prefab, null, false);
                PlayerLoop.Register(root);
                built.Add(root);
            }
            foreach (GameObject root in built) Serialization.ResolveSceneRefs(root, built);
            foreach (GameObject root in built) PlayerLoop.Activate(root);
        }

        internal static void LoadPending()
        {
            if (pending == null) return;
            string name = pending;
            AsyncOperation operation = pendingOperation;
            pending = null;
            pendingOperation = null;
            Build(name);
            if (operation != null) operation.isDone = true;
        }
    }
}
