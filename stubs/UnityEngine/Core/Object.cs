// Stand-in for UnityEngine.Object: identity, the destroyed-equals-null rule, Instantiate, Destroy,
// DontDestroyOnLoad and the scene queries.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;

        [NonSerialized] internal bool destroyed;
        [NonSerialized] private readonly int _id = ++_nextId;
        [NonSerialized] private string _name = "";

        public virtual string name
        {
            get => _name;
            set => _name = value;
        }

        public int GetInstanceID() => _id;

        public override int GetHashCode() => _id;

        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

        /// <summary>
        /// Unity's ToString puts the full type name in the parentheses (for example "Cube
        /// (UnityEngine.GameObject)"); this stub uses the short name, giving "Cube (GameObject)".
        /// </summary>
        public override string ToString() => name + " (" + GetType().Name + ")";

        private static bool IsNull(Object o) => o is null || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        /// <summary>The object goes at the end of the frame (or after t seconds of game time).</summary>
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            Engine.MoveToScene(go.transform.root.gameObject, Engine.DontDestroyOnLoadScene);
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null, null, null, false);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Cloner.Instantiate(original, parent, null, null, worldPositionStays);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Cloner.Instantiate(original, parent, position, rotation, true);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type) => Find(type, false).FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => Find(typeof(T), false).Cast<T>().ToArray();

        public static Object[] FindObjectsOfType(Type type, bool includeInactive) => Find(type, includeInactive).ToArray();

        /// <summary>Live scene objects of a type: active ones only, as Unity's FindObjectsOfType.</summary>
        internal static IEnumerable<Object> Find(Type type, bool includeInactive)
        {
            if (typeof(GameObject).IsAssignableFrom(type))
            {
                return Engine.Objects.Where(g => !g.destroyed && !g.isAsset && (includeInactive || g.activeInHierarchy));
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                return Engine.ScriptableObjects.Where(s => !s.destroyed && type.IsInstanceOfType(s));
            }
            return Engine.Objects
                .Where(g => !g.destroyed && !g.isAsset && (includeInactive || g.activeInHierarchy))
                .SelectMany(g => g.components)
                .Where(c => !c.destroyed && type.IsInstanceOfType(c) && (includeInactive || !(c is Behaviour b) || b.enabled))
                .Cast<Object>();
        }
    }
}
