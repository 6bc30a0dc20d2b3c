// Stand-in for Unity's events (UnityEngine.Events): UnityAction delegates and UnityEvent listener lists.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    /// <summary>
    /// The runtime listeners of an event. A copy made by Object.Instantiate starts with none, as in Unity.
    /// A listener that throws is logged and the others still run.
    /// </summary>
    public abstract class UnityEventBase : ICloneableState
    {
        readonly List<Delegate> m_Calls = new List<Delegate>();

        public void RemoveAllListeners() { m_Calls.Clear(); }

        protected void AddCall(Delegate call) { if (call != null) m_Calls.Add(call); }
        protected void RemoveCall(Delegate call) { m_Calls.Remove(call); }

        protected void InvokeCalls(Action<Delegate> invoke)
        {
            foreach (Delegate call in m_Calls.ToArray())
            {
                try { invoke(call); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        object ICloneableState.CloneState() { return Activator.CreateInstance(GetType()); }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }
        public void Invoke() { InvokeCalls(c => ((UnityAction)c)()); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
        public void Invoke(T0 arg0) { InvokeCalls(c => ((UnityAction<T0>)c)(arg0)); }
    }
}
