// Part of the plain stand-in of the Unity engine: UnityEngine.Events (UnityAction delegates and UnityEvents).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> m_listeners = new List<Delegate>();

        public void RemoveAllListeners() => m_listeners.Clear();
        public int GetPersistentEventCount() => 0;
        internal void EngineAdd(Delegate d) { if (d != null) m_listeners.Add(d); }
        internal void EngineRemove(Delegate d)
        {
            int i = m_listeners.LastIndexOf(d);
            if (i >= 0) m_listeners.RemoveAt(i);
        }
        internal Delegate[] EngineSnapshot() => m_listeners.ToArray();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => EngineAdd(call);
        public void RemoveListener(UnityAction call) => EngineRemove(call);
        public void Invoke()
        {
            foreach (Delegate d in EngineSnapshot()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => EngineAdd(call);
        public void RemoveListener(UnityAction<T0> call) => EngineRemove(call);
        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in EngineSnapshot()) ((UnityAction<T0>)d)(arg0);
        }
    }
}
