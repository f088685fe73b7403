// Stand-in for the Unity engine (UnityEngine): Object.Instantiate, the deep copy of a hierarchy and its serialized fields. Not the real engine; it lets the game's code run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Copies a scene object or prefab (the original's whole hierarchy) under parent.
        internal static Object Clone(Object original, Transform parent)
        {
            GameObject srcRoot = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copyRoot = CopyObjects(srcRoot, map);

            // Serialized state of every component, references re-pointed inside the copy.
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component src && !(src is Transform)) CopyFields(src, pair.Value, src.GetType(), map, 0);
            }

            copyRoot.name = srcRoot.name + "(Clone)";
            if (parent != null) copyRoot.transform.SetParentRaw(parent);
            Host.FinishBuilding(copyRoot);
            return original is GameObject ? copyRoot : (Object)map[original];
        }

        // Creates the GameObjects, transforms and empty components of the copy.
        private static GameObject CopyObjects(GameObject src, Dictionary<object, object> map)
        {
            var copy = new GameObject(src.name, src.transform is RectTransform, true);
            copy.tag = src.tag;
            copy.activeSelfValue = src.activeSelfValue;
            copy.transform.CopyLocalFrom(src.transform);
            map[src] = copy;
            map[src.transform] = copy.transform;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.isDestroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.go = copy;
                copy.components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in src.transform.childList)
            {
                CopyObjects(child.go, map).transform.SetParentRaw(copy.transform);
            }
            return copy;
        }

        private static bool IsEngineType(Type t)
        {
            return t.Assembly == typeof(Object).Assembly && (t.Namespace == "TMPro" || t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal));
        }

        // Copies fields along the class chain: all fields of the engine's own classes, serialized fields of user classes.
        private static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map, int depth)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                bool engine = IsEngineType(t);
                foreach (FieldInfo f in t.GetFields(InstanceFields))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    Type ft = f.FieldType;
                    if (typeof(Delegate).IsAssignableFrom(ft) || ft == typeof(Coroutine) || typeof(IEnumerator).IsAssignableFrom(ft) && !typeof(IEnumerable).IsAssignableFrom(ft)) continue;
                    if (!engine && (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false) || !IsSerializableType(ft))) continue;
                    f.SetValue(dst, MapValue(f.GetValue(src), map, depth));
                }
            }
        }

        private static bool IsSerializableType(Type t)
        {
            // Every value type counts as serializable here, while Unity serializes a user struct
            // only when it carries [Serializable], so such struct fields are copied into clones
            // where Unity would leave them at their defaults.
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Arrays of arrays, and on the next line lists of lists, pass this check and are
            // copied, though Unity does not serialize nested collections.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            return !t.IsAbstract && !t.IsInterface && t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static object MapValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            Type t = value.GetType();
            if (t.IsValueType || value is string) return value;
            if (depth > 10) return null;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(MapValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var source = (IList)value;
                var copy = (IList)Activator.CreateInstance(t, source.Count);
                foreach (object item in source) copy.Add(MapValue(item, map, depth + 1));
                return copy;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !(value is Delegate))
            {
                // An instance reached twice maps to one copy, so fields that shared it still share
                // it in the clone, whereas Unity serializes such classes inline by value and gives
                // each field its own copy unless [SerializeReference] is used.
                if (map.TryGetValue(value, out object seen)) return seen;
                object copy = CreateBlank(t);
                map[value] = copy;
                CopyFields(value, copy, t, map, depth + 1);
                return copy;
            }
            // Anything else (engine-internal helper objects) is shared.
            return value;
        }

        private static object CreateBlank(Type t)
        {
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }
    }
}
