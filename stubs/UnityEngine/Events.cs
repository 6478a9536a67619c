// Stand-in for UnityEngine.Events: UnityAction and UnityEvent / UnityEvent<T0>: runtime listeners (UnityEvent's), and the
// inspector's persistent calls (a target object, a method name and its arguments), which the host's scene table sets
// and Instantiate copies with the target remapped into the clone.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object[] arguments;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        public List<PersistentCall> persistentCalls = new List<PersistentCall>();

        protected void InvokePersistent(object[] eventArgs)
        {
            foreach (PersistentCall call in persistentCalls.ToArray())
            {
                if (call.target == null) continue;
                object[] args = call.arguments != null && call.arguments.Length > 0 ? call.arguments : eventArgs;
                var method = call.target.GetType().GetMethod(call.methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public, null, Array.ConvertAll(args, a => a.GetType()), null);
                method.Invoke(call.target, args);
            }
        }

        // Runtime listeners are not serialized in Unity, so an Instantiate'd copy of an event starts without them.
        // They live beside the instance rather than in a field, so a field-by-field copy cannot carry them over.
        private static readonly ConditionalWeakTable<UnityEventBase, List<Delegate>> s_Calls = new ConditionalWeakTable<UnityEventBase, List<Delegate>>();

        private List<Delegate> Calls { get { return s_Calls.GetValue(this, e => new List<Delegate>()); } }
        protected void AddCall(Delegate call) { if (call != null) Calls.Add(call); }
        // Listeners added or removed while invoking take effect from the next Invoke, as in Unity.
        protected Delegate[] CallsSnapshot() { return Calls.ToArray(); }
        public void RemoveAllListeners() { Calls.Clear(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void Invoke() { InvokePersistent(new object[0]); foreach (UnityAction call in CallsSnapshot()) call(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void Invoke(T0 arg0) { InvokePersistent(new object[] { arg0 }); }
    }
}
