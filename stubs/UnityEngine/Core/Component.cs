// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: lookups, enabled state,
// coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] private GameObject _gameObject;

        // Lifecycle bookkeeping kept by the engine.
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool onEnabled;
        [NonSerialized] internal bool started;
        [NonSerialized] internal Action updateCall;
        [NonSerialized] internal Action fixedUpdateCall;
        [NonSerialized] internal Action lateUpdateCall;

        public GameObject gameObject
        {
            get => _gameObject;
            internal set => _gameObject = value;
        }

        public Transform transform => _gameObject.transform;

        public override string name
        {
            get => _gameObject != null ? _gameObject.name : base.name;
            set { if (_gameObject != null) _gameObject.name = value; else base.name = value; }
        }

        public string tag
        {
            get => _gameObject.tag;
            set => _gameObject.tag = value;
        }

        /// <summary>Whether the engine counts this component as enabled; only Behaviours can be switched off.</summary>
        internal virtual bool IsEnabledFlag => true;

        public bool CompareTag(string value) => _gameObject.CompareTag(value);

        public T GetComponent<T>() => _gameObject.GetComponent<T>();

        public Component GetComponent(Type type) => _gameObject.GetComponent(type);

        public bool TryGetComponent<T>(out T component) => _gameObject.TryGetComponent(out component);

        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();

        public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>();

        public T GetComponentInChildren<T>(bool includeInactive) => _gameObject.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive) => _gameObject.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();

        public T[] GetComponentsInParent<T>(bool includeInactive = false) => _gameObject.GetComponentsInParent<T>(includeInactive);

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
            _gameObject.SendMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                Engine.EnabledChanged(this);
            }
        }

        internal override bool IsEnabledFlag => _enabled;

        public bool isActiveAndEnabled => _enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        [NonSerialized] private readonly List<(string method, float at, float repeat)> _invokes = new List<(string, float, float)>();

        public bool useGUILayout { get; set; }

        /// <summary>Runs the routine to its first yield now, then on the engine's schedule.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            coroutines.Add(coroutine);
            Engine.Coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            var method = Messages.Find(GetType(), methodName);
            return method.Length == 0 ? null : StartCoroutine((IEnumerator)Messages.Invoke(this, method[0], null));
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine?.Stop();
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.Root == routine) c.Stop();
            }
        }

        public void StopAllCoroutines()
        {
            foreach (var c in coroutines.ToArray()) c.Stop();
        }

        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            _invokes.Add((methodName, Time.time + time, repeatRate));
            Engine.Invokers.Add(this);
        }

        public void CancelInvoke() => _invokes.Clear();

        public void CancelInvoke(string methodName) => _invokes.RemoveAll(i => i.method == methodName);

        public bool IsInvoking(string methodName) => _invokes.Exists(i => i.method == methodName);

        /// <summary>Runs the Invoke calls that are due; false once none is left.</summary>
        internal bool RunInvokes()
        {
            for (var i = 0; i < _invokes.Count; i++)
            {
                var (method, at, repeat) = _invokes[i];
                if (at > Time.time || !isActiveAndEnabled) continue;
                if (repeat >= 0) _invokes[i] = (method, at + Mathf.Max(repeat, 0.0001f), repeat);
                else _invokes.RemoveAt(i--);
                SendMessage(method, null, SendMessageOptions.DontRequireReceiver);
            }
            return _invokes.Count > 0;
        }

        public static void print(object message) => Debug.Log(message);
    }
}
