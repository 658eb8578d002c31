// Stand-in for the engine's UnityEvent: a list of listeners called in order by Invoke. The scenes
// the host builds wire their events with AddListener.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// Only listeners added at run time exist, with no inspector-set persistent ones as in Unity,
    /// and events go up to one argument and actions up to two, where Unity's go up to four.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase Copy();
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
        internal override UnityEventBase Copy() { var e = (UnityEvent)System.Activator.CreateInstance(GetType()); e.listeners.AddRange(listeners); return e; }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke(T0 arg0) { foreach (var l in listeners.ToArray()) l(arg0); }
        internal override UnityEventBase Copy() { var e = (UnityEvent<T0>)System.Activator.CreateInstance(GetType()); e.listeners.AddRange(listeners); return e; }
    }
}
