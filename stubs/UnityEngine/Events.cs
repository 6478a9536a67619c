// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent / UnityEvent<T0> (runtime listeners only;
// the inspector's persistent calls do not exist here).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Runtime listeners are not serialized in Unity, so an Instantiate'd copy of an event starts without them.
        // They live beside the instance rather than in a field, so a field-by-field copy cannot carry them over.
        private static readonly ConditionalWeakTable<UnityEventBase, List<Delegate>> s_Calls = new ConditionalWeakTable<UnityEventBase, List<Delegate>>();

        private List<Delegate> Calls { get { return s_Calls.GetValue(this, e => new List<Delegate>()); } }
        protected void AddCall(Delegate call) { if (call != null) Calls.Add(call); }
        protected void RemoveCall(Delegate call) { Calls.RemoveAll(c => c.Equals(call)); }
        // Listeners added or removed while invoking take effect from the next Invoke, as in Unity.
        protected Delegate[] CallsSnapshot() { return Calls.ToArray(); }
        public void RemoveAllListeners() { Calls.Clear(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }
        public void Invoke() { foreach (UnityAction call in CallsSnapshot()) call(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in CallsSnapshot()) call(arg0); }
    }
}
