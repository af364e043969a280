// Stand-in for the Unity engine's events (UnityEngine.Events). Listeners whose target is an engine
// object are kept by Instantiate (as the inspector's persistent calls are); others are not. A
// persistent call may carry the argument that the inspector set for it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events {

    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase {
        internal readonly List<(Delegate call, object[] arguments)> m_Calls = new List<(Delegate, object[])>();

        public void RemoveAllListeners() { m_Calls.Clear(); }

        /// <summary>A call wired in the inspector, with its own arguments (none for a void call).</summary>
        public void AddPersistentListener(Delegate call, params object[] arguments) { m_Calls.Add((call, arguments)); }

        internal UnityEventBase CopyFor(Dictionary<Object, Object> map) {
            UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach ((Delegate d, object[] arguments) in m_Calls.Where(c => c.call.Target is Object)) {
                Object target = map.TryGetValue((Object)d.Target, out Object mapped) ? mapped : (Object)d.Target;
                copy.m_Calls.Add((Delegate.CreateDelegate(d.GetType(), target, d.Method), arguments));
            }
            return copy;
        }

        protected void Call(params object[] args) {
            foreach ((Delegate d, object[] arguments) in m_Calls.ToList()) {
                d.DynamicInvoke(arguments ?? args);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase {
        public void AddListener(UnityAction call) { m_Calls.Add((call, null)); }
        public void RemoveListener(UnityAction call) { m_Calls.Remove((call, null)); }
        public void Invoke() { Call(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase {
        public void AddListener(UnityAction<T0> call) { m_Calls.Add((call, null)); }
        public void RemoveListener(UnityAction<T0> call) { m_Calls.Remove((call, null)); }
        public void Invoke(T0 arg0) { Call(arg0); }
    }
}
