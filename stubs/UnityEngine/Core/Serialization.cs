// Stand-in for Unity's reflection-driven parts: SendMessage lookup, serialized fields, the scene's references and Instantiate's copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Messages
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>The most derived method with that name and parameter count, at any access level.</summary>
        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (var m in t.GetMethods(Flags))
                    if (m.Name == name && m.GetParameters().Length == parameters) return m;
            return null;
        }

        /// <summary>Calls the method on each component of an active object; true when one had it.</summary>
        internal static bool Deliver(GameObject go, string name, object value)
        {
            if (go.destroyed || !go.activeInHierarchy) return false;
            bool found = false;
            foreach (var c in go.components.ToArray())
            {
                if (c.destroyed) continue;
                var m = value != null ? FindMethod(c.GetType(), name, 1) ?? FindMethod(c.GetType(), name, 0)
                                      : FindMethod(c.GetType(), name, 0) ?? FindMethod(c.GetType(), name, 1);
                if (m == null) continue;
                found = true;
                if (m.GetParameters().Length == 0) { Engine.Call(c, m); continue; }
                var pt = m.GetParameters()[0].ParameterType;
                object arg = value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null);
                Engine.Call(c, m, new[] { arg });
            }
            return found;
        }
    }

    /// <summary>
    /// The fields Unity serializes: public or [SerializeField], not static, readonly or [NonSerialized].
    /// For Instantiate, a class of the stand-in itself (a UI component...) has all its fields copied:
    /// they hold what Unity keeps as the engine's serialized state.
    /// </summary>
    internal static class SerializedFields
    {
        private static readonly Dictionary<(Type, bool), FieldInfo[]> cache = new Dictionary<(Type, bool), FieldInfo[]>();

        internal static FieldInfo[] Of(Type type, bool forCopy = false)
        {
            if (cache.TryGetValue((type, forCopy), out var fields)) return fields;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                 && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                bool engineState = forCopy && t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (engineState || f.IsPublic || f.IsDefined(typeof(SerializeField), true)) list.Add(f);
                }
            }
            fields = list.ToArray();
            cache[(type, forCopy)] = fields;
            return fields;
        }
    }

    /// <summary>
    /// Before Awake, null serialized references to a GameObject or a component are filled: with the
    /// scene's existing component of that type, else with a new child object named after the field.
    /// An engine type (Text, Toggle, Camera...) always gets a new child, as several fields of one
    /// object would otherwise share one. Under a prefab asset only new children are used.
    /// </summary>
    internal static class SerializedFieldFiller
    {
        private static readonly List<Component> filling = new List<Component>();

        internal static void Fill(Component c)
        {
            bool asset = c.go.IsAsset;
            filling.Add(c);
            try
            {
                foreach (var f in SerializedFields.Of(c.GetType()))
                {
                    if (f.GetValue(c) is not null) continue;
                    Type ft = f.FieldType;
                    object value = null;
                    if (ft == typeof(GameObject)) value = NewChild(c, f.Name);
                    else if (typeof(Transform).IsAssignableFrom(ft)) value = NewChild(c, f.Name).transform;
                    else if (typeof(Component).IsAssignableFrom(ft) || ft.IsInterface)
                    {
                        bool engineType = ft.Assembly == typeof(Component).Assembly;
                        value = engineType ? null : Existing(c, ft, asset);
                        bool concrete = !ft.IsAbstract && !ft.IsInterface && ft != typeof(Component)
                                        && ft != typeof(Behaviour) && ft != typeof(MonoBehaviour);
                        if (value == null && concrete) value = NewChild(c, f.Name).AddComponent(ft);
                    }
                    if (value != null) f.SetValue(c, value);
                }
            }
            finally
            {
                filling.RemoveAt(filling.Count - 1);
            }
        }

        private static GameObject NewChild(Component owner, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(owner.transform, false);
            return child;
        }

        private static Component Existing(Component self, Type type, bool asset)
        {
            if (asset)
            {
                // Only the components being filled right now (an enclosing one of the same prefab).
                for (int i = filling.Count - 2; i >= 0; i--)
                    if (type.IsInstanceOfType(filling[i]) && filling[i].go.IsAsset) return filling[i];
                return null;
            }
            foreach (var c in Engine.components)
                if (!ReferenceEquals(c, self) && !c.destroyed && type.IsInstanceOfType(c) && !c.go.IsAsset) return c;
            return null;
        }
    }

    /// <summary>Instantiate's copy: the hierarchy, then the serialized fields with references into the copy remapped.</summary>
    internal static class Cloner
    {
        internal static Object CloneGameObject(GameObject original, Transform parent, bool worldSpace, Component wanted)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            var root = CopyTree(original, map, pairs);
            root.name = original.name + "(Clone)";
            foreach (var (from, to) in pairs)
            {
                to.enabledFlag = from.enabledFlag;
                foreach (var f in SerializedFields.Of(from.GetType(), true))
                    if (TryCopy(f.GetValue(from), map, out var v)) f.SetValue(to, v);
            }
            if (parent is not null && !parent.destroyed) root.transform.SetParent(parent, false);
            if (parent is null || parent.destroyed || worldSpace) root.transform.position = original.transform.position;
            root.SetActive(original.activeFlag);
            return wanted is null ? root : (Object)map[wanted];
        }

        // Objects and components are created inactive-safe: the copy's root stays inactive until the end.
        private static GameObject CopyTree(GameObject from, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var to = new GameObject(from.name) { tag = from.tag };
            bool isRoot = map.Count == 0;
            to.activeFlag = isRoot ? false : from.activeFlag;
            to.transform.CopyFrom(from.transform);
            map[from] = to;
            map[from.transform] = to.transform;
            foreach (var c in from.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = Engine.CreateComponent(to, c.GetType());
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var child in from.transform.children)
            {
                var childCopy = CopyTree(child.go, map, pairs);
                childCopy.transform.parentTransform = to.transform;
                to.transform.children.Add(childCopy.transform);
            }
            return to;
        }

        // Copies a serialized value; false for values Unity does not serialize (the field keeps its initial value).
        private static bool TryCopy(object value, Dictionary<object, object> map, out object copy)
        {
            copy = value;
            if (value is null) return true;
            if (value is Object o)
            {
                if (map.TryGetValue(o, out var mapped)) copy = mapped;
                return true;
            }
            Type t = value.GetType();
            if (t.IsValueType || value is string) return true;
            if (value is Delegate d) { copy = Rebind(d, map); return true; }
            if (map.TryGetValue(value, out var seen)) { copy = seen; return true; }
            if (value is Array array)
            {
                var result = Array.CreateInstance(t.GetElementType(), array.Length);
                map[value] = result;
                for (int i = 0; i < array.Length; i++)
                    result.SetValue(TryCopy(array.GetValue(i), map, out var e) ? e : array.GetValue(i), i);
                copy = result;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var result = (IList)Activator.CreateInstance(t);
                map[value] = result;
                foreach (var item in (IList)value) result.Add(TryCopy(item, map, out var e) ? e : item);
                copy = result;
                return true;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false))
            {
                object result = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                    ? Activator.CreateInstance(t, true)
                    : RuntimeHelpers.GetUninitializedObject(t);
                map[value] = result;
                foreach (var f in SerializedFields.Of(t, true))
                    if (TryCopy(f.GetValue(value), map, out var v)) f.SetValue(result, v);
                copy = result;
                return true;
            }
            return false;
        }

        // A listener bound to an object inside the copied hierarchy is bound to its copy.
        private static Delegate Rebind(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (var single in d.GetInvocationList())
            {
                var part = single.Target != null && map.TryGetValue(single.Target, out var target)
                    ? Delegate.CreateDelegate(single.GetType(), target, single.Method)
                    : single;
                result = Delegate.Combine(result, part);
            }
            return result;
        }
    }
}
