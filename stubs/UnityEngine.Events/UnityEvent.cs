// Plain stand-in for UnityEngine.Events (Unity's UnityEvent), written for this project.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // Runtime listeners only. They are [NonSerialized]: Instantiate does not copy them (as in Unity).
    // Invoke calls them over a copy, so a listener may add or remove listeners.
    public class UnityEvent {
        [NonSerialized]
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) {
            listeners.Add(call);
        }

        public void RemoveListener(UnityAction call) {
            listeners.Remove(call);
        }

        public void RemoveAllListeners() {
            listeners.Clear();
        }

        public void Invoke() {
            foreach (UnityAction call in listeners.ToArray()) {
                if (call != null) call();
            }
        }
    }

    public class UnityEvent<T0> {
        [NonSerialized]
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0) {
            foreach (UnityAction<T0> call in listeners.ToArray()) {
                if (call != null) call(arg0);
            }
        }
    }
}
