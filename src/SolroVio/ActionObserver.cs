using System;
using System.Collections.Generic;

namespace SolroVio {
    /// <summary>
    /// One event channel of ObserverEvent. Handlers run in the order they were registered; the
    /// same handler may be registered more than once and then runs once per registration.
    /// </summary>
    public class ActionObserver {

        private readonly List<Action> actions = new List<Action>();

        public void Register(Action action) {
            actions.Add(action);
        }

        /// <summary>
        /// Removes one registration of the same delegate (a method group or a kept delegate
        /// matches; a fresh lambda does not).
        /// </summary>
        public void Remove(Action action) {
            actions.Remove(action);
        }

        /// <summary>
        /// Runs the handlers registered when Notify starts. A handler may register or remove
        /// handlers while it runs; that takes effect from the next Notify.
        /// </summary>
        public void Notify() {
            Action[] current = actions.ToArray();
            for (int i = 0; i < current.Length; i++) {
                current[i]();
            }
        }
    }
}
