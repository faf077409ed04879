// Stand-in for UnityEngine.Events (Unity engine): UnityEvent/UnityAction with runtime listeners only.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.Events {
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase {
        // Runtime listeners live outside the object's fields, so Instantiate'd copies start without them, as in Unity.
        static readonly ConditionalWeakTable<UnityEventBase, List<Delegate>> calls = new ConditionalWeakTable<UnityEventBase, List<Delegate>>();
        List<Delegate> L => calls.GetOrCreateValue(this);
        protected void Add(Delegate d) => L.Add(d);
        protected Delegate[] Calls => L.ToArray();
        public void RemoveAllListeners() => L.Clear();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase {
        public void AddListener(UnityAction call) => Add(call);
        public void Invoke() { foreach (UnityAction a in Calls) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Calls) a(arg0); }
    }
}
