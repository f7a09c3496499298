// Stand-in for UnityEngine.SceneManagement: the host registers a builder for each scene of the
// build; a load runs it at the start of the next frame (a single load first unloads every object
// not kept by DontDestroyOnLoad). Objects a builder creates get Awake/OnEnable when it is done.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal readonly int handle;

        internal Scene(int handle)
        {
            this.handle = handle;
        }

        private SceneManager.Loaded Info
        {
            get
            {
                var h = handle;
                return SceneManager.LoadedScenes.FirstOrDefault(s => s.Handle == h);
            }
        }

        public string name => handle == Engine.DontDestroyOnLoadScene ? "DontDestroyOnLoad" : Info?.Name;

        public override bool Equals(object obj) => obj is Scene s && s.handle == handle;

        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        internal sealed class Loaded
        {
            public int Handle;
            public string Name;
        }

        internal sealed class Entry
        {
            public int BuildIndex;
            public string Name;
            public Action Build;
        }

        private static readonly List<Entry> Build = new List<Entry>();
        internal static readonly List<Loaded> LoadedScenes = new List<Loaded>();
        private static readonly List<Action> NextFrame = new List<Action>();
        private static int _nextHandle = 1;
        private static int _activeHandle;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Registers a scene of the build and the builder that creates its objects (host only, not Unity API).</summary>
        public static void Register(int buildIndex, string name, Action build) =>
            Build.Add(new Entry { BuildIndex = buildIndex, Name = name, Build = build });

        internal static void ResetScenes()
        {
            Build.Clear();
            LoadedScenes.Clear();
            NextFrame.Clear();
            _nextHandle = 1;
            _activeHandle = 0;
            sceneLoaded = null;
        }

        public static int sceneCount => LoadedScenes.Count;

        public static Scene GetSceneAt(int index) => new Scene(LoadedScenes[index].Handle);

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) =>
            Queue(Build.FirstOrDefault(e => e.BuildIndex == sceneBuildIndex), sceneBuildIndex.ToString(), mode);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) =>
            Queue(Build.FirstOrDefault(e => e.Name == sceneName), sceneName, mode);

        private static AsyncOperation Queue(Entry entry, string what, LoadSceneMode mode)
        {
            if (entry == null)
            {
                Debug.LogError("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation { progress = 0.1f };
            Defer(() =>
            {
                LoadNow(entry.BuildIndex, mode, entry);
                op.Complete();
            });
            return op;
        }

        /// <summary>Runs an action at the start of the next frame.</summary>
        internal static void Defer(Action action) => NextFrame.Add(action);

        internal static void ProcessLoads()
        {
            var due = NextFrame.ToArray();
            NextFrame.Clear();
            foreach (var action in due) action();
        }

        internal static void LoadNow(int buildIndex, LoadSceneMode mode, Entry entry)
        {
            entry = entry ?? Build.First(e => e.BuildIndex == buildIndex);
            if (mode == LoadSceneMode.Single)
            {
                Engine.UnloadScenes();
                LoadedScenes.Clear();
            }
            var loaded = new Loaded { Handle = _nextHandle++, Name = entry.Name };
            LoadedScenes.Add(loaded);
            if (mode == LoadSceneMode.Single)
            {
                _activeHandle = loaded.Handle;
            }
            Engine.CurrentScene = loaded.Handle;
            using (Engine.Suspend())
            {
                entry.Build();
            }
            // What the scene destroyed in its Awake is gone before any Start, as in Unity.
            Engine.ProcessDestroys();
            Engine.CurrentScene = _activeHandle;
            sceneLoaded?.Invoke(new Scene(loaded.Handle), mode);
        }
    }
}
