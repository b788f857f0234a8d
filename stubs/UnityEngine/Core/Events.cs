// Stand-in for the Unity engine: UnityAction and UnityEvent.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase CloneEvent();

        public abstract int GetPersistentEventCount();

        public abstract Object GetPersistentTarget(int index);

        public abstract string GetPersistentMethodName(int index);
    }

    // Listeners added by a scene set-up count as the persistent (inspector) ones, as a scene file would hold them.
    public abstract class UnityEventList<TDelegate> : UnityEventBase where TDelegate : Delegate
    {
        protected List<TDelegate> listeners = new List<TDelegate>();

        public void AddListener(TDelegate call) => listeners.Add(call);

        /// <summary>
        /// Counts every listener added with AddListener, whereas Unity leaves listeners added at
        /// runtime through AddListener out of the persistent count.
        /// </summary>
        public override int GetPersistentEventCount() => listeners.Count;

        public override Object GetPersistentTarget(int index) => listeners[index].Target as Object;

        public override string GetPersistentMethodName(int index) => listeners[index].Method.Name;

        internal override UnityEventBase CloneEvent()
        {
            UnityEventList<TDelegate> copy = (UnityEventList<TDelegate>)MemberwiseClone();
            copy.listeners = new List<TDelegate>(listeners);
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventList<UnityAction>
    {
        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventList<UnityAction<T0>>
    {
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray())
            {
                call(arg0);
            }
        }
    }
}
