// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with runtime and scene ("persistent") listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>
    /// Keeps two lists as Unity does: listeners wired in the scene (persistent, run first and not
    /// removed by RemoveAllListeners) and listeners added by code (runtime). Invoke runs a snapshot,
    /// so listeners added or removed during an Invoke take effect from the next one.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        // Scene listeners are part of the serialized state (Instantiate copies them, rebound into the
        // copy); listeners added by code are not.
        private List<Delegate> persistent;
        [NonSerialized] private List<Delegate> runtime;
        private List<Delegate> persistentCalls => persistent ??= new List<Delegate>();
        private List<Delegate> runtimeCalls => runtime ??= new List<Delegate>();

        protected void AddCall(Delegate call, bool persistent)
        {
            if (call == null) throw new ArgumentNullException(nameof(call));
            (persistent ? persistentCalls : runtimeCalls).Add(call);
        }

        // Removes every runtime listener with the same target and method.
        protected void RemoveCall(Delegate call) => runtimeCalls.RemoveAll(c => c.Equals(call));

        public void RemoveAllListeners() => runtimeCalls.Clear();

        protected Delegate[] Calls()
        {
            var all = new Delegate[persistentCalls.Count + runtimeCalls.Count];
            persistentCalls.CopyTo(all, 0);
            runtimeCalls.CopyTo(all, persistentCalls.Count);
            return all;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call, false);
        public void RemoveListener(UnityAction call) => RemoveCall(call);
        /// <summary>Stand-in only: a listener as the scene file would hold it.</summary>
        public void AddPersistentListener(UnityAction call) => AddCall(call, true);

        public void Invoke()
        {
            foreach (var call in Calls()) ((UnityAction)call)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call, false);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);
        /// <summary>Stand-in only: a listener as the scene file would hold it.</summary>
        public void AddPersistentListener(UnityAction<T0> call) => AddCall(call, true);
        /// <summary>Stand-in only: a scene listener that takes no argument, as the scene file may hold one.</summary>
        public void AddPersistentListener(UnityAction call) => AddCall(call, true);

        public void Invoke(T0 arg0)
        {
            foreach (var call in Calls())
            {
                if (call is UnityAction<T0> withArgument) withArgument(arg0);
                else ((UnityAction)call)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddCall(call, false);
        public void RemoveListener(UnityAction<T0, T1> call) => RemoveCall(call);
        /// <summary>Stand-in only: a listener as the scene file would hold it.</summary>
        public void AddPersistentListener(UnityAction<T0, T1> call) => AddCall(call, true);

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (var call in Calls()) ((UnityAction<T0, T1>)call)(arg0, arg1);
        }
    }
}
