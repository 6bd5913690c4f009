// Stand-in for UnityEngine.Object: name, instance id, Unity's "fake null", Destroy, Instantiate, FindObjectOfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int nextId;
        private int id = ++nextId;
        private string objectName;

        /// <summary>Set when the object is really destroyed (end of the frame for Destroy).</summary>
        internal bool destroyed;

        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        public int GetInstanceID() => id;

        // Unity's fake null: a destroyed object compares equal to null.
        private static bool IsNull(Object o) => o is null || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other) => other is Object o ? this == o : other is null && IsNull(this);
        public override int GetHashCode() => id;
        public override string ToString() => (name ?? "") + " (" + GetType().FullName + ")";

        /// <summary>Destroyed at the end of the current frame (or of the next one when called between frames).</summary>
        public static void Destroy(Object obj) => Engine.QueueDestroy(obj);

        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        /// <summary>Keeps the object's root through scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go is null) return;
            go.transform.root.gameObject.dontDestroy = true;
        }

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, false);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);

        /// <summary>
        /// A GameObject or a component is copied with its whole hierarchy (references inside the copy
        /// point into the copy); any other object is cloned memberwise. Copies are named "X(Clone)".
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go)
                return (T)(Object)Cloner.CloneGameObject(go, parent, instantiateInWorldSpace, null);
            if (original is Component c)
                return (T)(Object)Cloner.CloneGameObject(c.gameObject, parent, instantiateInWorldSpace, c);
            var copy = (Object)original.MemberwiseClone();
            copy.id = ++nextId;
            copy.name = original.name + "(Clone)";
            return (T)copy;
        }

        /// <summary>The first component of type T on an active scene object, or null.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var c in Engine.components)
                if (c is T t && !c.destroyed && c.gameObject.IsLive) return t;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (var c in Engine.components)
                if (c is T t && !c.destroyed && c.gameObject.IsLive) found.Add(t);
            return found.ToArray();
        }
    }
}
