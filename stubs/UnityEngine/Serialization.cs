// Part of the Unity engine stand-in: Unity's serializer rules, as AddComponent and Instantiate
// apply them. Serialized fields are public (or [SerializeField]) instance fields of primitive,
// enum, string, engine object, engine struct or [Serializable] class/struct type, or arrays and
// List<T> of those. AddComponent fills such fields that are null with empty instances;
// Instantiate copies them deep, pointing references into the copied hierarchy at the copy.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serialization
    {
        const int DepthLimit = 10;
        static readonly ConcurrentDictionary<Type, FieldInfo[]> fieldCache = new ConcurrentDictionary<Type, FieldInfo[]>();

        static bool IsSystem(Type t)
        {
            string a = t.Assembly.GetName().Name;
            return t.Assembly == typeof(object).Assembly || a.StartsWith("System", StringComparison.Ordinal) || a == "mscorlib" || a == "netstandard";
        }

        static bool IsEngineStruct(Type t) { return t.IsValueType && !t.IsPrimitive && !t.IsEnum && t.Assembly == typeof(Object).Assembly; }

        /// <summary>A [Serializable] class or struct of the game or the stand-ins (not an engine object).</summary>
        static bool IsPlainSerializable(Type t)
        {
            return t.IsDefined(typeof(SerializableAttribute), false) && !IsSystem(t) && !t.IsAbstract && !t.IsGenericTypeDefinition && !typeof(Delegate).IsAssignableFrom(t)
                   && !typeof(Object).IsAssignableFrom(t) && !t.IsEnum && !t.IsPrimitive;
        }

        static bool IsElement(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsEngineStruct(t) || IsPlainSerializable(t);
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            if (IsList(t)) return IsElement(t.GetGenericArguments()[0]);
            return IsElement(t);
        }

        /// <summary>The serialized fields of a type, base types first.</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            return fieldCache.GetOrAdd(type, t =>
            {
                var chain = new List<Type>();
                for (Type x = t; x != null && x != typeof(object) && x != typeof(Object); x = x.BaseType) chain.Insert(0, x);
                return chain.SelectMany(x => x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsDefined(typeof(CompilerGeneratedAttribute), false)
                                && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                                && IsSerializableType(f.FieldType))
                    .ToArray();
            });
        }

        static object NewInstance(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        /// <summary>Null serialized fields become empty: "" for strings, empty arrays and lists, new instances of [Serializable] classes (nested to Unity's depth limit).</summary>
        internal static void FillEmptyFields(object target, int depth = 0)
        {
            if (depth > DepthLimit) return;
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                Type t = f.FieldType;
                object value = f.GetValue(target);
                if (value == null)
                {
                    if (t == typeof(string)) value = string.Empty;
                    else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
                    else if (IsList(t)) value = Activator.CreateInstance(t);
                    else if (IsPlainSerializable(t) && !t.IsValueType && depth < DepthLimit) value = NewInstance(t);
                    else continue;
                    f.SetValue(target, value);
                }
                if (IsPlainSerializable(t) && !t.IsValueType) FillEmptyFields(value, depth + 1);
                else if (value is IList list && (t.IsArray || IsList(t)))
                {
                    Type element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                    if (!IsPlainSerializable(element) || element.IsValueType) continue;
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i] == null) list[i] = NewInstance(element);
                        FillEmptyFields(list[i], depth + 1);
                    }
                }
            }
        }

        /// <summary>A deep copy of a serialized value as Unity's serializer makes it (by the declared type).</summary>
        static object Copy(object value, Type declared, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (declared.IsPrimitive || declared.IsEnum || declared == typeof(string) || IsEngineStruct(declared)) return value;
            if (declared.IsArray)
            {
                Type element = declared.GetElementType();
                var source = (Array)value;
                Array copy = Array.CreateInstance(element, source.Length);
                for (int i = 0; i < source.Length; i++) copy.SetValue(Copy(source.GetValue(i), element, map, depth), i);
                return copy;
            }
            if (IsList(declared))
            {
                Type element = declared.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(declared);
                foreach (object item in (IList)value) copy.Add(Copy(item, element, map, depth));
                return copy;
            }
            if (depth > DepthLimit) return null;
            object result = NewInstance(declared);
            CopyFields(value, result, map, depth + 1);
            return result;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
                if (f.DeclaringType.IsInstanceOfType(to))
                    f.SetValue(to, Copy(f.GetValue(from), f.FieldType, map, depth));
        }

        /// <summary>Object.Instantiate: copies the whole GameObject hierarchy of original, wakes it if it is active and returns the copy of original.</summary>
        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceRoot = original as GameObject ?? (original as Component)?.gameObject;
            // A non-null Object that is neither a GameObject nor a Component, such as a Sprite or
            // an asset, is returned as it is and is not copied. Unity instead returns a new clone
            // of it.
            if (sourceRoot == null) return original;
            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            Engine.BeginSuspend();
            try
            {
                GameObject root = CloneTree(sourceRoot, null, map, pairs);
                root.name = sourceRoot.name + "(Clone)";
                foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map, 0);
                foreach (KeyValuePair<Component, Component> p in pairs) FillEmptyFields(p.Value);
                if (parent != null) root.transform.SetParent(parent, worldPositionStays);
                if (position.HasValue) root.transform.position = position.Value;
                if (rotation.HasValue) root.transform.rotation = rotation.Value;
            }
            finally { Engine.EndSuspend(); }
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject copy = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.activeSelfField = source.activeSelfField;
            map[source] = copy;
            Transform st = source.transform, ct = copy.transform;
            map[st] = ct;
            if (parent != null) { ct.parentField = parent; parent.children.Add(ct); }
            ct.m_LocalPosition = st.m_LocalPosition;
            ct.m_LocalRotation = st.m_LocalRotation;
            ct.m_LocalScale = st.m_LocalScale;
            pairs.Add(new KeyValuePair<Component, Component>(st, ct));
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var cc = (Component)NewInstance(c.GetType());
                cc.gameObjectField = copy;
                copy.components.Add(cc);
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
                Engine.ComponentAdded(cc);
            }
            foreach (Transform child in st.children)
                if (!child.destroyed) CloneTree(child.gameObject, ct, map, pairs);
            return copy;
        }
    }
}
