// Stand-in for Unity's scene loading. Scene files are not here: a host registers what a scene holds
// (SceneManager.Register), and a load destroys the objects that are not kept across loads, builds
// the registered content and prints the scene's name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> pending = new List<(string, LoadSceneMode, AsyncOperation)>();
        /// <summary>Every scene loaded, in order.</summary>
        public static readonly List<string> Loaded = new List<string>();

        /// <summary>Sets what a scene holds when it loads.</summary>
        public static void Register(string sceneName, Action build) => builders[sceneName] = build;

        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            pending.Add((sceneName, mode, op));
            return op;
        }

        internal static void ProcessLoads()
        {
            foreach (var load in pending.ToList())
            {
                pending.Remove(load);
                if (load.mode == LoadSceneMode.Single)
                    foreach (var g in Engine.LiveObjects().Where(g => g.transform.parent == null && !g.persistent && !g.asset)) Engine.DestroyNow(g);
                Console.WriteLine("[scene] " + load.name + (load.mode == LoadSceneMode.Additive ? " (additive)" : ""));
                Loaded.Add(load.name);
                if (builders.TryGetValue(load.name, out var build)) Engine.Build(build);
                load.op.isDone = true;
            }
        }

        internal static void Reset() { pending.Clear(); Loaded.Clear(); builders.Clear(); }
    }
}
