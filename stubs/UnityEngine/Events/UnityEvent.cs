// Stand-in for Unity's events (UnityEngine.Events): UnityAction delegates and UnityEvent listener lists.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// The runtime listeners of an event. A copy made by Object.Instantiate starts with none, as in Unity.
    /// A listener that throws is logged and the others still run.
    /// </summary>
    public abstract class UnityEventBase : ICloneableState
    {
        readonly List<Delegate> m_Calls = new List<Delegate>();

        public void RemoveAllListeners() { m_Calls.Clear(); }

        protected void AddCall(Delegate call) { if (call != null) m_Calls.Add(call); }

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
        public void Invoke() { InvokeCalls(c => ((UnityAction)c)()); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void Invoke(T0 arg0) { InvokeCalls(c => ((UnityAction<T0>)c)(arg0)); }
    }
}
