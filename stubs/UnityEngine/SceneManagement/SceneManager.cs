// Stand-in for Unity's UnityEngine.SceneManagement (scenes are C# builders registered with Host), written from this project's callers.
using System;
using System.Linq;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        public Scene(int index) { buildIndex = index; }
        public int buildIndex { get; }
        public int handle => buildIndex;
        public string name => Host.scenes.TryGetValue(buildIndex, out var s) ? s.name : buildIndex == -1 ? "DontDestroyOnLoad" : "";
        public string path => "Assets/Scenes/" + name + ".unity";
        public bool isLoaded => true;
        public bool IsValid() => Host.scenes.ContainsKey(buildIndex) || buildIndex == -1;
        public int rootCount => GetRootGameObjects().Length;
        public GameObject[] GetRootGameObjects() { int i = buildIndex; return GameObject.all.Where(g => g.transform.parent == null && g.sceneIndex == i).ToArray(); }
        public static bool operator ==(Scene a, Scene b) => a.buildIndex == b.buildIndex;
        public static bool operator !=(Scene a, Scene b) => a.buildIndex != b.buildIndex;
        public bool Equals(Scene o) => buildIndex == o.buildIndex;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => buildIndex;
    }

    public static class SceneManager
    {
        internal static Scene active = new Scene(-2);
        static int? pendingIndex; static LoadSceneMode pendingMode; static AsyncOperation pendingOp;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;
        /// <summary>
        /// Fixed at one, unlike Unity, where this counts the scenes that are currently loaded.
        /// </summary>
        public static int sceneCount => 1;
        public static int sceneCountInBuildSettings => Host.scenes.Count;
        public static Scene GetActiveScene() => active;
        public static bool SetActiveScene(Scene s) { active = s; return true; }
        /// <summary>
        /// The index is ignored and the active scene is returned, unlike Unity, which returns the
        /// loaded scene at that index.
        /// </summary>
        public static Scene GetSceneAt(int i) => active;
        public static Scene GetSceneByBuildIndex(int i) => new Scene(i);
        public static Scene GetSceneByName(string n) => new Scene(IndexOf(n));

        static int IndexOf(string name)
        {
            foreach (var kv in Host.scenes) if (kv.Value.name == name || kv.Value.name.EndsWith("/" + name)) return kv.Key;
            return int.TryParse(name, out int i) ? i : -3;
        }
        public static void LoadScene(int index) => LoadScene(index, LoadSceneMode.Single);
        public static void LoadScene(string name) => LoadScene(IndexOf(name), LoadSceneMode.Single);
        public static void LoadScene(string name, LoadSceneMode mode) => LoadScene(IndexOf(name), mode);
        public static void LoadScene(int index, LoadSceneMode mode)
        {
            if (!Host.scenes.ContainsKey(index)) { Debug.LogError("Scene " + index + " couldn't be loaded because it has not been added to the build settings"); return; }
            pendingIndex = index; pendingMode = mode; pendingOp = null;
        }
        public static AsyncOperation LoadSceneAsync(int index) => LoadSceneAsync(index, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string name) => LoadSceneAsync(IndexOf(name), LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode) => LoadSceneAsync(IndexOf(name), mode);
        public static AsyncOperation LoadSceneAsync(int index, LoadSceneMode mode)
        {
            LoadScene(index, mode);
            if (pendingIndex != index) return null;
            return pendingOp = new AsyncOperation { prog = 0.9f };
        }
        /// <summary>
        /// Nothing is unloaded and sceneUnloaded is not raised, unlike Unity, whose operation
        /// unloads that scene.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(int index) => new AsyncOperation { done = true };

        internal static void DoPendingLoad()
        {
            if (pendingIndex == null || (pendingOp != null && !pendingOp.allowSceneActivation)) return;
            int index = pendingIndex.Value; var mode = pendingMode; var op = pendingOp;
            pendingIndex = null; pendingOp = null;
            var old = active;
            if (mode == LoadSceneMode.Single)
            {
                foreach (var g in GameObject.all.ToArray()) if (g.transform.parent == null && g.sceneIndex != -1) Object.DestroyNow(g);
                sceneUnloaded?.Invoke(old);
            }
            // An additive load also becomes the active scene here and raises activeSceneChanged,
            // unlike Unity, where an additive load leaves the active scene as it was.
            active = new Scene(index);
            Time.timeSinceLevelLoad = 0;
            Host.Build(Host.scenes[index].build);
            if (op != null) op.done = true;
            sceneLoaded?.Invoke(active, mode);
            activeSceneChanged?.Invoke(old, active);
        }
    }
}
