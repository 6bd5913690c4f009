// Stand-in for Unity's player loop: the object registry, life-cycle calls, deferred destroy, scene loads and the frame order.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The life-cycle methods of a component type, found by name at any access level, base classes included.</summary>
    internal sealed class Callbacks
    {
        private static readonly Dictionary<Type, Callbacks> cache = new Dictionary<Type, Callbacks>();
        /// <summary>
        /// No FixedUpdate, physics, trigger or render callbacks are looked up, so such methods on a
        /// component are never called here, unlike in Unity.
        /// </summary>
        public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnGUI, OnDisable, OnDestroy, OnApplicationQuit;

        public static Callbacks For(Type type)
        {
            if (cache.TryGetValue(type, out var cb)) return cb;
            cb = new Callbacks
            {
                Awake = Find(type, "Awake"), OnEnable = Find(type, "OnEnable"), Start = Find(type, "Start"),
                Update = Find(type, "Update"), LateUpdate = Find(type, "LateUpdate"), OnGUI = Find(type, "OnGUI"),
                OnDisable = Find(type, "OnDisable"), OnDestroy = Find(type, "OnDestroy"),
                OnApplicationQuit = Find(type, "OnApplicationQuit"),
            };
            cache[type] = cb;
            return cb;
        }

        private static MethodInfo Find(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && t != typeof(Component); t = t.BaseType)
                foreach (var m in t.GetMethods(flags))
                    if (m.Name == name && m.GetParameters().Length == 0) return m;
            return null;
        }
    }

    internal enum Phase { None, Scene, Start, Update, Coroutines, Invokes, LateUpdate, GUI, EndOfFrame, Destroy }

    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();   // not the transforms
        private static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        internal static int frame;            // frames started so far (the current one while inside a frame)
        internal static double clock;         // Time.time: the simulated time of the current (or next) frame
        internal static Phase phase;
        internal static bool InFrame => phase != Phase.None;
        internal static string activeScene = "";
        private static string pendingScene;
        private static AsyncOperation pendingOperation;

        /// <summary>
        /// Unity measures deltaTime from real elapsed time. Here every frame advances the clock by
        /// this fixed step. For example, it is 1/30 s when targetFrameRate is 0 or below, and 1/60
        /// s when it is 60.
        /// </summary>
        internal static float DeltaTime => 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);

        /// <summary>Runs a callback; an exception is logged and the caller goes on, as in Unity.</summary>
        internal static object Call(object target, MethodInfo method, object[] args = null)
        {
            if (method == null) return null;
            try { return method.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        internal static Component CreateComponent(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            c.callbacks = Callbacks.For(type);
            go.components.Add(c);
            components.Add(c);
            return c;
        }

        // ---- activation ----

        /// <summary>Awake (once) and OnEnable (if enabled) for a component on an active scene object.</summary>
        internal static void Wake(Component c)
        {
            if (c.destroyed || !c.go.IsLive) return;
            if (!c.awoken)
            {
                c.awoken = true;
                Call(c, c.callbacks.Awake);
            }
            if (c.enabledFlag && !c.enableCalled && !c.destroyed && c.go.IsLive)
            {
                c.enableCalled = true;
                Call(c, c.callbacks.OnEnable);
            }
        }

        internal static void Sleep(Component c)
        {
            if (!c.enableCalled) return;
            c.enableCalled = false;
            Call(c, c.callbacks.OnDisable);
        }

        /// <summary>After an object's active state or parent changed: wakes or sleeps the affected objects.</summary>
        internal static void LiveChanged(GameObject go, bool wasLive)
        {
            bool live = go.IsLive;
            if (live && !wasLive) Activate(go);
            else if (!live && wasLive) Deactivate(go);
        }

        private static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (!go.IsLive) return;
                if (!(c is Transform)) Wake(c);
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.go.activeFlag && go.IsLive) Activate(child.go);
        }

        private static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                Sleep(c);
                if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.go.activeFlag) Deactivate(child.go);
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            pendingDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    if (go.IsLive) Deactivate(go);
                    if (go.destroyed) return;
                    var parent = go.transform.parentTransform;
                    if (parent is not null) parent.children.RemoveAll(t => ReferenceEquals(t, go.transform));
                    go.transform.parentTransform = null;
                    DestroyTree(go);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    if (c.go.IsLive) Sleep(c);
                    if (c.destroyed) return;
                    if (c is MonoBehaviour mb) { Coroutines.StopAll(mb); Invokes.Cancel(mb, null); }
                    if (c.awoken) Call(c, c.callbacks.OnDestroy);
                    c.destroyed = true;
                    c.go.components.RemoveAll(x => ReferenceEquals(x, c));
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            go.destroyed = true;
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb) { Coroutines.StopAll(mb); Invokes.Cancel(mb, null); }
                if (c.awoken && !c.destroyed) Call(c, c.callbacks.OnDestroy);
                c.destroyed = true;
            }
            foreach (var child in go.transform.children.ToArray()) DestroyTree(child.go);
        }

        private static void FlushDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                var batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var obj in batch) DestroyNow(obj);
            }
            objects.RemoveAll(o => o.destroyed);
            components.RemoveAll(c => c.destroyed);
        }

        // ---- scenes ----

        internal static void RequestScene(string name, AsyncOperation operation)
        {
            pendingScene = name;
            pendingOperation = operation;
        }

        /// <summary>Destroys the scene's objects (not DontDestroyOnLoad ones, not prefab assets) and runs the scene's builder.</summary>
        internal static void LoadSceneNow(string name)
        {
            if (!scenes.TryGetValue(name, out var build))
                throw new ArgumentException("Scene '" + name + "' couldn't be loaded: no builder registered with Host.RegisterScene.");
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.transform.parentTransform is null && !go.dontDestroy && !go.prefabAsset)
                    DestroyNow(go);
            objects.RemoveAll(o => o.destroyed);
            components.RemoveAll(c => c.destroyed);
            activeScene = name;
            build();
        }

        // ---- the frame ----

        private static bool Running(Component c) => !c.destroyed && c.started && c.enabledFlag && c.go.IsLive;

        internal static void RunFrame()
        {
            if (InFrame) throw new InvalidOperationException("Host.RunFrames was called from inside a frame.");
            frame++;
            try
            {
                phase = Phase.Scene;
                if (pendingScene != null)
                {
                    string name = pendingScene;
                    var op = pendingOperation;
                    pendingScene = null;
                    pendingOperation = null;
                    try { LoadSceneNow(name); }
                    catch (Exception e) { Debug.LogException(e); }
                    op?.Finish();
                }

                phase = Phase.Start;
                foreach (var c in components.ToArray())
                {
                    if (c.started || c.destroyed || !c.awoken || !c.enabledFlag || !c.go.IsLive) continue;
                    c.started = true;
                    // Call's return value is dropped. A Start declared as IEnumerator, which Unity
                    // runs as a coroutine, therefore never executes its body here, since an
                    // iterator method only runs when MoveNext is called.
                    Call(c, c.callbacks.Start);
                }

                phase = Phase.Update;
                foreach (var c in components.ToArray())
                    if (c.callbacks.Update != null && Running(c)) Call(c, c.callbacks.Update);

                phase = Phase.Coroutines;
                Coroutines.RunPhase(false);

                phase = Phase.Invokes;
                Invokes.RunPhase();

                phase = Phase.LateUpdate;
                foreach (var c in components.ToArray())
                    if (c.callbacks.LateUpdate != null && Running(c)) Call(c, c.callbacks.LateUpdate);

                phase = Phase.GUI;
                Event.current ??= new Event { type = EventType.Repaint };
                // OnGUI is called once a frame, with a Repaint event (unless Event.current was
                // already set). Unity calls it several times a frame, for Layout, Repaint and each
                // input event.
                foreach (var c in components.ToArray())
                    if (c.callbacks.OnGUI != null && Running(c)) Call(c, c.callbacks.OnGUI);
                Event.current = null;

                phase = Phase.EndOfFrame;
                Coroutines.RunPhase(true);

                phase = Phase.Destroy;
                FlushDestroys();
                Input.EndFrame();
            }
            finally
            {
                phase = Phase.None;
                clock += DeltaTime;
            }
        }

        internal static void ApplicationQuit()
        {
            foreach (var c in components.ToArray())
                if (c.callbacks.OnApplicationQuit != null && !c.destroyed && c.go.IsLive)
                    Call(c, c.callbacks.OnApplicationQuit);
        }

        /// <summary>Destroys every object (calling OnDisable/OnDestroy) and clears the loop's state.</summary>
        internal static void Reset()
        {
            pendingDestroy.Clear();
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.transform.parentTransform is null) DestroyNow(go);
            objects.Clear();
            components.Clear();
            pendingDestroy.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            pendingScene = null;
            pendingOperation = null;
            activeScene = "";
            frame = 0;
            clock = 0;
            phase = Phase.None;
        }
    }
}
