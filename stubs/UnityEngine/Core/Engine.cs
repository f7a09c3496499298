// Stand-in for the Unity player loop (not Unity API): the host and the tests drive the frames
// through this class. It keeps the live objects and runs Unity's lifecycle in Unity's order.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// The host drives time through Frame or RunFor. Objects enter through Register and
    /// ComponentAdded, which activate them at once unless the object is a prefab asset or a Suspend
    /// scope is open; in that case Resume sends the deferred Awake and OnEnable when the outermost
    /// scope closes. Activate puts each awoken component on Live and queues Start, which
    /// FlushStarts runs before the fixed steps and again before Update. Queued destroys wait until
    /// the end of a frame whose time has reached them.
    /// </summary>
    public static class Engine
    {
        internal const int DontDestroyOnLoadScene = -1;
        internal const int AssetScene = 0;

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<ScriptableObject> ScriptableObjects = new List<ScriptableObject>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();

        private static readonly List<Component> Live = new List<Component>();
        private static readonly List<Component> PendingStart = new List<Component>();
        private static readonly List<(Object obj, float at)> DestroyQueue = new List<(Object, float)>();
        private static readonly List<GameObject> Suspended = new List<GameObject>();
        private static int _suspendDepth;
        private static int _assetDepth;

        /// <summary>The scene new objects join: the one being built, else the active one.</summary>
        internal static int CurrentScene = 1;

        /// <summary>Counters of the phases run so far; a coroutine resumes only in a later phase.</summary>
        internal static int FixedSteps, EndOfFrames;

        /// <summary>Seconds of unscaled time one frame advances.</summary>
        public static float FrameStep = 0.02f;

        /// <summary>Raised by NewSession, so stand-ins can clear their static state.</summary>
        public static event Action Reset;

        private static bool _hasFocus = true;

        /// <summary>
        /// Starts the game as the player does: the [RuntimeInitializeOnLoadMethod] methods around the
        /// load of the first scene in the build.
        /// </summary>
        public static void Boot()
        {
            RunInitializers(RuntimeInitializeLoadType.BeforeSceneLoad);
            SceneManager.LoadNow(0, LoadSceneMode.Single, null);
            RunInitializers(RuntimeInitializeLoadType.AfterSceneLoad);
        }

        private static void RunInitializers(RuntimeInitializeLoadType when)
        {
            var engineAssembly = typeof(Engine).Assembly;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies()
                         .Where(a => a.GetReferencedAssemblies().Any(r => r.Name == engineAssembly.GetName().Name)))
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var method in types.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
                {
                    var attribute = method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    // Only the two load types Boot passes are ever run here, so a method marked
                    // for any other load type is never called, whereas Unity calls those at its
                    // earlier startup points.
                    if (attribute == null || attribute.loadType != when) continue;
                    try { method.Invoke(null, null); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                }
            }
        }

        /// <summary>Destroys every object and clears the engine's state, as a fresh start of the player.</summary>
        public static void NewSession()
        {
            foreach (var go in Objects.Where(g => g.transform.parent == null).ToArray()) DestroyNow(go);
            foreach (var so in ScriptableObjects.ToArray()) DestroyNow(so);
            Objects.Clear();
            ScriptableObjects.Clear();
            Coroutines.Clear();
            Live.Clear();
            PendingStart.Clear();
            DestroyQueue.Clear();
            Suspended.Clear();
            _suspendDepth = 0;
            _assetDepth = 0;
            _hasFocus = true;
            FixedSteps = EndOfFrames = 0;
            Time.ResetClock();
            SceneManager.ResetScenes();
            Resources.ResetCache();
            PlayerPrefs.Reload();
            Reset?.Invoke();
        }

        /// <summary>Runs frames until the given seconds of unscaled time have passed.</summary>
        public static void RunFor(float seconds)
        {
            var frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameStep));
            for (var i = 0; i < frames; i++) Frame();
        }

        /// <summary>One frame in Unity's order: fixed steps, Start, Update, coroutines, LateUpdate, end of frame, destroys.</summary>
        public static void Frame()
        {
            SceneManager.ProcessLoads();
            Time.BeginFrame(FrameStep);
            FlushStarts();

            while (Time.TakeFixedStep())
            {
                FixedSteps++;
                FlushStarts();
                foreach (var c in Live.ToArray())
                {
                    if (c.fixedUpdateCall != null && Runs(c)) Call(c.fixedUpdateCall);
                }
                StepCoroutines(Coroutine.Phase.FixedUpdate);
                Time.EndFixedStep();
            }

            FlushStarts();
            foreach (var c in Live.ToArray())
            {
                if (c.updateCall != null && Runs(c)) Call(c.updateCall);
            }
            StepCoroutines(Coroutine.Phase.Update);
            foreach (var c in Live.ToArray())
            {
                if (c.lateUpdateCall != null && Runs(c)) Call(c.lateUpdateCall);
            }
            EndOfFrames++;
            StepCoroutines(Coroutine.Phase.EndOfFrame);
            ProcessDestroys();
            Live.RemoveAll(c => c.destroyed);
        }

        private static bool Runs(Component c) => !c.destroyed && c.started && c.onEnabled;

        private static void Call(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        private static void StepCoroutines(Coroutine.Phase phase)
        {
            foreach (var c in Coroutines.ToArray())
            {
                if (c.IsDue(phase)) c.Step();
            }
            Coroutines.RemoveAll(c => c.done);
        }

        /// <summary>Sends OnApplicationFocus and OnApplicationPause, as a phone does when the app leaves or returns.</summary>
        public static void SetFocus(bool hasFocus)
        {
            // Both messages go out at once, and only to components already past OnEnable. Unity
            // also sends OnApplicationPause to each script as its object starts, and nothing here
            // does that.
            if (_hasFocus == hasFocus) return;
            _hasFocus = hasFocus;
            var order = hasFocus
                ? new[] { ("OnApplicationPause", (object)false), ("OnApplicationFocus", (object)true) }
                : new[] { ("OnApplicationFocus", (object)false), ("OnApplicationPause", (object)true) };
            foreach (var (message, value) in order)
            {
                foreach (var c in Live.ToArray())
                {
                    if (!c.destroyed && c.onEnabled) Messages.Send(c, message, value);
                }
            }
        }

        /// <summary>Objects created inside this scope are prefab assets: no lifecycle, not part of a scene.</summary>
        public static IDisposable Assets() => new Scope(() => _assetDepth++, () => _assetDepth--);

        /// <summary>Objects created inside this scope get their Awake/OnEnable when the scope ends (scene loading).</summary>
        internal static IDisposable Suspend() => new Scope(() => _suspendDepth++, Resume);

        private sealed class Scope : IDisposable
        {
            private Action _end;

            public Scope(Action begin, Action end)
            {
                begin();
                _end = end;
            }

            public void Dispose()
            {
                _end?.Invoke();
                _end = null;
            }
        }

        private static void Resume()
        {
            if (--_suspendDepth > 0) return;
            var objects = Suspended.ToArray();
            Suspended.Clear();
            foreach (var go in objects)
            {
                if (go.destroyed || go.isAsset || !go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray()) Activate(c);
            }
        }

        internal static void Register(GameObject go)
        {
            Objects.Add(go);
            go.isAsset = _assetDepth > 0;
            go.sceneHandle = go.isAsset ? AssetScene : CurrentScene;
            if (_suspendDepth > 0) Suspended.Add(go);
        }

        internal static void MoveToScene(GameObject go, int scene)
        {
            foreach (var g in go.Descendants(true)) g.sceneHandle = scene;
        }

        private static bool Deferred(GameObject go) => go.isAsset || _suspendDepth > 0;

        internal static void ComponentAdded(Component c)
        {
            if (Deferred(c.gameObject) || !c.gameObject.activeInHierarchy) return;
            Activate(c);
        }

        /// <summary>Awake once, then OnEnable when enabled; Start is queued for the next Update.</summary>
        private static void Activate(Component c)
        {
            if (c.destroyed) return;
            if (!c.awoken)
            {
                c.awoken = true;
                BindLoopCalls(c);
                Live.Add(c);
                Messages.Send(c, "Awake", null);
            }
            if (!c.destroyed && c.IsEnabledFlag && !c.onEnabled && c.gameObject.activeInHierarchy)
            {
                c.onEnabled = true;
                Messages.Send(c, "OnEnable", null);
                if (!c.started && !PendingStart.Contains(c)) PendingStart.Add(c);
            }
        }

        private static void Deactivate(Component c)
        {
            if (c.onEnabled)
            {
                c.onEnabled = false;
                Messages.Send(c, "OnDisable", null);
            }
        }

        private static void BindLoopCalls(Component c)
        {
            c.updateCall = LoopCall(c, "Update");
            c.fixedUpdateCall = LoopCall(c, "FixedUpdate");
            c.lateUpdateCall = LoopCall(c, "LateUpdate");
        }

        private static Action LoopCall(Component c, string name)
        {
            var method = Messages.Find(c.GetType(), name).FirstOrDefault(m => m.GetParameters().Length == 0 && m.ReturnType == typeof(void));
            return method == null ? null : (Action)method.CreateDelegate(typeof(Action), c);
        }

        private static void FlushStarts()
        {
            while (PendingStart.Count > 0)
            {
                var batch = PendingStart.ToArray();
                PendingStart.Clear();
                foreach (var c in batch)
                {
                    if (c.destroyed || c.started || !c.onEnabled) continue;
                    c.started = true;
                    var start = Messages.Find(c.GetType(), "Start").FirstOrDefault(m => m.GetParameters().Length == 0);
                    if (start == null) continue;
                    var result = Messages.Invoke(c, start, null);
                    if (result is System.Collections.IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.gameObject == null || Deferred(b.gameObject) || !b.gameObject.activeInHierarchy || !b.awoken) return;
            if (b.enabled) Activate(b);
            else Deactivate(b);
        }

        /// <summary>The activeInHierarchy of a subtree, taken before a change.</summary>
        internal static List<(GameObject go, bool active)> ActiveStates(GameObject root) =>
            root.Descendants(true).Select(g => (g, g.activeInHierarchy)).ToList();

        /// <summary>After a change: Awake/OnEnable for what became active, OnDisable and coroutine stop for what went inactive.</summary>
        internal static void ApplyActivation(List<(GameObject go, bool active)> before)
        {
            foreach (var (go, wasActive) in before)
            {
                if (go.destroyed || Deferred(go)) continue;
                var now = go.activeInHierarchy;
                if (now == wasActive) continue;
                foreach (var c in go.components.ToArray())
                {
                    if (now) Activate(c);
                    else
                    {
                        Deactivate(c);
                        (c as MonoBehaviour)?.StopAllCoroutines();
                    }
                }
            }
        }

        internal static void QueueDestroy(Object obj, float delay) =>
            DestroyQueue.Add((obj, delay > 0 ? Time.time + delay : float.NegativeInfinity));

        internal static void ProcessDestroys()
        {
            if (DestroyQueue.Count == 0) return;
            var due = DestroyQueue.Where(d => d.at <= Time.time).ToArray();
            DestroyQueue.RemoveAll(d => d.at <= Time.time);
            foreach (var (obj, _) in due)
            {
                if (obj) DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case GameObject go:
                    var all = go.Descendants(true).ToList();
                    foreach (var g in all.Where(g => g.activeInHierarchy).ToArray())
                    {
                        foreach (var c in g.components.ToArray()) Deactivate(c);
                    }
                    foreach (var g in all)
                    {
                        foreach (var c in g.components.ToArray())
                        {
                            (c as MonoBehaviour)?.StopAllCoroutines();
                            if (c.awoken && !c.destroyed) Messages.Send(c, "OnDestroy", null);
                            c.destroyed = true;
                        }
                        g.destroyed = true;
                    }
                    go.transform.parentValue?.children.Remove(go.transform);
                    go.transform.parentValue = null;
                    Objects.RemoveAll(g => g.destroyed);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted.");
                    break;
                case Component component:
                    if (component.gameObject.activeInHierarchy) Deactivate(component);
                    (component as MonoBehaviour)?.StopAllCoroutines();
                    if (component.awoken) Messages.Send(component, "OnDestroy", null);
                    component.destroyed = true;
                    component.gameObject.components.Remove(component);
                    break;
                case ScriptableObject so:
                    Messages.Send(so, "OnDisable", null);
                    Messages.Send(so, "OnDestroy", null);
                    so.destroyed = true;
                    ScriptableObjects.Remove(so);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        /// <summary>Unloads every scene object but the DontDestroyOnLoad ones (a single load).</summary>
        internal static void UnloadScenes()
        {
            foreach (var go in Objects.Where(g => g.transform.parent == null && !g.isAsset && !g.destroyed &&
                                                  g.sceneHandle != DontDestroyOnLoadScene).ToArray())
            {
                DestroyNow(go);
            }
        }
    }
}
