// Part of the plain stand-in of the Unity engine: UnityEngine.Events (UnityAction delegates and UnityEvents).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// Events holding only code-added listeners; Invoke walks a copy, so listeners added mid-call
    /// first run on the next Invoke.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> m_listeners = new List<Delegate>();

        public void RemoveAllListeners() => m_listeners.Clear();
        internal void EngineAdd(Delegate d) { if (d != null) m_listeners.Add(d); }
        internal Delegate[] EngineSnapshot() => m_listeners.ToArray();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => EngineAdd(call);
        public void Invoke()
        {
            foreach (Delegate d in EngineSnapshot()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => EngineAdd(call);
        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in EngineSnapshot()) ((UnityAction<T0>)d)(arg0);
        }
    }
}
