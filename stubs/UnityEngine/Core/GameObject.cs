// Stand-in for UnityEngine.GameObject: components, activation and messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// A GameObject registers with Engine before its Transform and other components are attached,
    /// so Engine.ComponentAdded sees its scene and suspension state. SetActive takes a snapshot of
    /// the activeInHierarchy of the subtree, flips the flag, and lets Engine send Awake, OnEnable
    /// or OnDisable for each object whose state changed.
    /// </summary>
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeSelfValue = true;
        [NonSerialized] internal bool isAsset;
        [NonSerialized] internal int sceneHandle;
        [NonSerialized] private Transform _transform;

        /// <summary>
        /// Any string is accepted here and CompareTag only compares text, so a tag that is not
        /// defined simply gives false; Unity reports an error for an undefined tag.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Any int is accepted in this stub; Unity rejects a layer outside 0 to 31.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Engine.Register(this);
            _transform = typeof(RectTransform).IsAssignableFrom(components.FirstOrDefault() ?? typeof(object))
                ? new RectTransform()
                : new Transform();
            Attach(_transform);
            foreach (var type in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
            {
                AddComponent(type);
            }
        }

        /// <summary>Used by Instantiate: a bare object whose components the cloner adds.</summary>
        internal GameObject(string name, Transform transform)
        {
            this.name = name;
            Engine.Register(this);
            _transform = transform;
            Attach(transform);
        }

        public Transform transform => _transform;

        public bool activeSelf => activeSelfValue;

        public bool activeInHierarchy =>
            !destroyed && activeSelfValue && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy);

        public bool CompareTag(string value) => tag == value;

        public void SetActive(bool value)
        {
            if (activeSelfValue == value || destroyed) return;
            var before = Engine.ActiveStates(this);
            activeSelfValue = value;
            Engine.ApplyActivation(before);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var needed in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (needed != null && GetComponent(needed) == null) AddComponent(needed);
                }
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(_transform is RectTransform))
                {
                    var rect = new RectTransform();
                    rect.CopyFrom(_transform);
                    var index = components.IndexOf(_transform);
                    _transform.destroyed = true;
                    components[index] = rect;
                    rect.gameObject = this;
                    _transform = rect;
                }
                return _transform;
            }
            var component = (Component)Activator.CreateInstance(componentType, true);
            Attach(component);
            Engine.ComponentAdded(component);
            return component;
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) =>
            components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));

        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            Descendants(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();

        public T GetComponentInParent<T>()
        {
            for (var t = _transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (var t = _transform; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            }
            return list.ToArray();
        }

        /// <summary>This object and its descendants, depth first; inactive branches only when asked.</summary>
        internal IEnumerable<GameObject> Descendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var child in _transform.children.ToArray())
            {
                foreach (var g in child.gameObject.Descendants(includeInactive)) yield return g;
            }
        }

        /// <summary>Calls the named method, private ones too, on every component of this object (the physics messages).</summary>
        internal void SendMessage(string methodName, object value)
        {
            foreach (var component in components.ToArray())
            {
                if (!component.destroyed) Messages.Send(component, methodName, value);
            }
        }

        /// <summary>
        /// This matches the name only, so a path such as "Parent/Child" never matches; Unity's Find
        /// treats a name containing '/' as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) =>
            Engine.Objects.FirstOrDefault(g => !g.destroyed && !g.isAsset && g.activeInHierarchy && g.name == name);
    }

    /// <summary>Message methods found by name on the class and its bases, private ones too.</summary>
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string), MethodInfo[]> Cache = new Dictionary<(Type, string), MethodInfo[]>();

        internal static MethodInfo[] Find(Type type, string name)
        {
            if (Cache.TryGetValue((type, name), out var found)) return found;
            var list = new List<MethodInfo>();
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsAbstract));
                if (list.Count > 0) break;
            }
            return Cache[(type, name)] = list.ToArray();
        }

        internal static void Send(Object target, string name, object value)
        {
            var methods = Find(target.GetType(), name);
            var method = methods.FirstOrDefault(m => m.GetParameters().Length == 1 &&
                                                     (value == null ? !m.GetParameters()[0].ParameterType.IsValueType
                                                                    : m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
                         ?? methods.FirstOrDefault(m => m.GetParameters().Length == 0);
            if (method != null) Invoke(target, method, method.GetParameters().Length == 1 ? new[] { value } : null);
        }

        /// <summary>Invokes a message; an exception is logged and the frame goes on, as in Unity.</summary>
        internal static object Invoke(Object target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }
    }
}
