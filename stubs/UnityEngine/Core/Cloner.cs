// Stand-in for Unity's Instantiate: copies a hierarchy with its components' serialized fields;
// references to objects inside the copied hierarchy point into the copy, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly Assembly EngineAssembly = typeof(Object).Assembly;

        internal static Object Instantiate(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldPositionStays)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var copy = ScriptableObject.Create(so.GetType(), c => CopyFields(so, c, new Dictionary<Object, Object>()));
                copy.name = so.name + "(Clone)";
                return copy;
            }
            var sourceGo = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject root;
            using (Engine.Suspend())
            {
                root = CloneTree(sourceGo, map);
                foreach (var pair in map.ToArray())
                {
                    if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
                }
                root.name = sourceGo.name + "(Clone)";
                if (parent != null)
                {
                    root.transform.SetParent(parent, position.HasValue || worldPositionStays);
                }
                if (position.HasValue) root.transform.position = position.Value;
                if (rotation.HasValue) root.transform.rotation = rotation.Value;
            }
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var transform = (Transform)Activator.CreateInstance(source.transform.GetType(), true);
            var go = new GameObject(source.name, transform)
            {
                tag = source.tag,
                layer = source.layer,
                activeSelfValue = source.activeSelfValue,
            };
            map[source] = go;
            map[source.transform] = transform;
            foreach (var component in source.components.Where(c => !c.destroyed && !(c is Transform)))
            {
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                go.Attach(copy);
                map[component] = copy;
            }
            foreach (var child in source.transform.children)
            {
                var childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.parentValue = transform;
                transform.children.Add(childCopy.transform);
            }
            return go;
        }

        private static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (var type = from.GetType(); type != null && type != typeof(Object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Copied(field)) continue;
                    if (TryCopy(field.GetValue(from), field.FieldType, map, 0, out var value)) field.SetValue(to, value);
                }
            }
        }

        /// <summary>A stand-in's field is copied unless [NonSerialized]; a game field by Unity's serialization rule.</summary>
        private static bool Copied(FieldInfo field)
        {
            if (field.IsNotSerialized || field.IsLiteral) return false;
            if (field.DeclaringType.Assembly == EngineAssembly) return true;
            return !field.IsInitOnly && (field.IsPublic || field.IsDefined(typeof(SerializeField), true));
        }

        private static bool TryCopy(object value, Type declared, Dictionary<Object, Object> map, int depth, out object copy)
        {
            copy = value;
            switch (value)
            {
                case null:
                    return true;
                case Object obj:
                    copy = map.TryGetValue(obj, out var mapped) ? mapped : obj;
                    return true;
                case string _:
                    return true;
                case Delegate _:
                    return false;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || type == typeof(decimal)) return true;
            if (depth > 8) return false;
            if (value is Array array)
            {
                var result = Array.CreateInstance(type.GetElementType(), array.Length);
                for (var i = 0; i < array.Length; i++)
                {
                    if (TryCopy(array.GetValue(i), type.GetElementType(), map, depth + 1, out var item)) result.SetValue(item, i);
                }
                copy = result;
                return true;
            }
            // Dictionary fields are copied here, although Unity's serializer does not serialize
            // dictionaries, so Unity's Instantiate leaves them out of the copy.
            if (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(List<>) || type.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
            {
                var result = (IEnumerable)Activator.CreateInstance(type);
                if (value is IDictionary dictionary)
                {
                    // Entries are rebuilt through TryCopy, so a key or value that is an object of
                    // the copied hierarchy is mapped to its copy.
                    foreach (DictionaryEntry entry in dictionary)
                    {
                        TryCopy(entry.Key, typeof(object), map, depth + 1, out var key);
                        TryCopy(entry.Value, typeof(object), map, depth + 1, out var item);
                        ((IDictionary)result).Add(key, item);
                    }
                }
                else
                {
                    foreach (var element in (IList)value)
                    {
                        if (TryCopy(element, typeof(object), map, depth + 1, out var item)) ((IList)result).Add(item);
                    }
                }
                copy = result;
                return true;
            }
            if (type.IsValueType && type.Assembly == EngineAssembly) return true;
            if (!type.IsDefined(typeof(SerializableAttribute), false)) return type.Assembly == EngineAssembly;
            var clone = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Copied(field)) continue;
                    if (TryCopy(field.GetValue(value), field.FieldType, map, depth + 1, out var item)) field.SetValue(clone, item);
                }
            }
            copy = clone;
            return true;
        }
    }
}
