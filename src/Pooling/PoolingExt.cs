using System.Collections.Generic;
using UnityEngine;

namespace Pooling
{
    /// <summary>
    /// One pool per prefab. Pool takes a free copy of the prefab (or instantiates one), places it
    /// and commissions it; ReturnToPool gives a copy back. AutoPool is for effects that return
    /// themselves when done: it adds the element component to a copy that lacks it.
    /// </summary>
    public static class PoolingExt
    {
        private static readonly Dictionary<GameObject, int> PoolRefs = new Dictionary<GameObject, int>();
        private static readonly List<List<Component>> FreeElements = new List<List<Component>>();

        /// <summary>
        /// Takes a copy without placing it: a reused copy stays where it was returned.
        /// </summary>
        public static T Pool<T>(this GameObject prefab) where T : Component, IGenericPoolElement
        {
            var element = Take<T>(prefab, false);
            element.Commission();
            return element;
        }

        public static T Pool<T>(this GameObject prefab, Vector3 position, Quaternion rotation, Transform parent = null)
            where T : Component, IGenericPoolElement
        {
            return Place(Take<T>(prefab, false), position, rotation, parent);
        }

        public static T AutoPool<T>(this GameObject prefab) where T : Component, IGenericPoolElement
        {
            var element = Take<T>(prefab, true);
            element.Commission();
            return element;
        }

        public static T AutoPool<T>(this GameObject prefab, Vector3 position) where T : Component, IGenericPoolElement
        {
            return Place(Take<T>(prefab, true), position, prefab.transform.rotation, null);
        }

        public static T AutoPool<T>(this GameObject prefab, Vector3 position, Quaternion rotation, Transform parent = null)
            where T : Component, IGenericPoolElement
        {
            return Place(Take<T>(prefab, true), position, rotation, parent);
        }

        /// <summary>
        /// An effect played through its particle systems, returning itself when they have finished.
        /// </summary>
        public static ParticleObject AutoPool(this GameObject prefab, Vector3 position, Quaternion rotation)
        {
            return prefab.AutoPool<ParticleObject>(position, rotation);
        }

        /// <summary>
        /// Gives the copy back to its pool; returning a copy that is already free does nothing.
        /// </summary>
        public static void ReturnToPool(this IGenericPoolElement element)
        {
            var component = (Component)element;
            if (element.PoolRef < 0 || element.PoolRef >= FreeElements.Count || component == null)
            {
                return;
            }

            var free = FreeElements[element.PoolRef];
            if (!free.Contains(component))
            {
                free.Add(component);
            }
        }

        private static T Place<T>(T element, Vector3 position, Quaternion rotation, Transform parent)
            where T : Component, IGenericPoolElement
        {
            var tr = element.transform;
            tr.SetParent(parent, true);
            tr.position = position;
            tr.rotation = rotation;
            element.Commission();
            return element;
        }

        private static T Take<T>(GameObject prefab, bool addElement) where T : Component, IGenericPoolElement
        {
            if (!PoolRefs.TryGetValue(prefab, out var poolRef))
            {
                poolRef = FreeElements.Count;
                PoolRefs[prefab] = poolRef;
                FreeElements.Add(new List<Component>());
            }

            // The copy returned first is taken first, so a rebuilt list gets its copies back in
            // order. Copies destroyed with their scene are dropped.
            var free = FreeElements[poolRef];
            while (free.Count > 0)
            {
                var first = free[0];
                free.RemoveAt(0);
                if (first != null)
                {
                    return (T)first;
                }
            }

            var copy = Object.Instantiate(prefab);
            var element = copy.GetComponent<T>();
            if (element == null && addElement)
            {
                element = copy.AddComponent<T>();
            }

            element.PoolRef = poolRef;
            return element;
        }
    }
}
