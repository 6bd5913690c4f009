// Stand-in for UnityEngine.GameObject: active state, tag, components, Find, SendMessage/BroadcastMessage by reflection.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeFlag = true;
        internal bool dontDestroy;
        internal bool prefabAsset;
        private readonly RectTransform rectTransform;

        public GameObject() : this("New Game Object") { }

        /// <summary>Every object carries a RectTransform (a Transform that also does UI rect maths).</summary>
        public GameObject(string name)
        {
            this.name = name;
            rectTransform = new RectTransform();
            rectTransform.go = this;
            components.Add(rectTransform);
            Engine.objects.Add(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var type in components) AddComponent(type);
        }

        /// <summary>
        /// This is a RectTransform for every object. In Unity it is a plain Transform unless the
        /// object is a UI object, so checks for RectTransform always succeed here.
        /// </summary>
        public Transform transform => rectTransform;
        /// <summary>
        /// Any string is accepted. Unity throws when a tag is set that is not defined in the tag
        /// manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public GameObject gameObject => this;

        public bool activeSelf => activeFlag;
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = rectTransform; t != null; t = t.parentTransform)
                    if (!t.go.activeFlag) return false;
                return true;
            }
        }

        /// <summary>Under a Host.Prefab asset: no life cycle, not found by Find.</summary>
        internal bool IsAsset => rectTransform.root.go.prefabAsset;
        /// <summary>Active in the scene: gets life-cycle calls.</summary>
        internal bool IsLive => !destroyed && activeInHierarchy && !IsAsset;

        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            bool wasLive = IsLive;
            activeFlag = value;
            Engine.LiveChanged(this, wasLive);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adds required components first, fills null serialized references, then runs Awake/OnEnable if active.</summary>
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return rectTransform;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (needed != null && GetComponent(needed) == null) AddComponent(needed);
            var c = Engine.CreateComponent(this, type);
            SerializedFieldFiller.Fill(c);
            if (IsLive) Engine.Wake(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (!c.destroyed && c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            var own = GetComponent<T>();
            if (own != null) return own;
            foreach (var child in rectTransform.children)
            {
                var found = child.go.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }

        private void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (var c in components)
                if (!c.destroyed && c is T t) found.Add(t);
            foreach (var child in rectTransform.children) child.go.CollectInChildren(found, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = rectTransform; t != null; t = t.parentTransform)
            {
                if (!t.go.activeInHierarchy) continue;
                var found = t.go.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        // ---- messages ----

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Messages.Deliver(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            for (Transform t = rectTransform; t != null; t = t.parentTransform)
                any |= Messages.Deliver(t.go, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
        public void BroadcastMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Broadcast(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        private static bool Broadcast(GameObject go, string methodName, object value)
        {
            bool any = Messages.Deliver(go, methodName, value);
            foreach (var child in go.rectTransform.children.ToArray()) any |= Broadcast(child.go, methodName, value);
            return any;
        }

        // ---- finding scene objects (active ones only) ----

        /// <summary>An active object by name, or by a path "a/b/c" ("/a/b" starts at a root).</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return null;
            foreach (var go in Engine.objects)
            {
                if (!go.IsLive) continue;
                Transform t = go.rectTransform;
                int i = parts.Length - 1;
                while (i >= 0 && t != null && t.go.name == parts[i]) { t = t.parentTransform; i--; }
                if (i < 0 && (!name.StartsWith("/") || t == null)) return go;
            }
            return null;
        }

        /// <summary>
        /// For a tag that is not defined, this stub gives null (and the array version an empty
        /// array). Unity throws a UnityException instead.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var go in Engine.objects)
                if (go.tag == tag && go.IsLive) return go;
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var found = new List<GameObject>();
            foreach (var go in Engine.objects)
                if (go.tag == tag && go.IsLive) found.Add(go);
            return found.ToArray();
        }
    }
}
