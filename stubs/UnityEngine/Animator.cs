// Plain stand-in for Unity's Animator and AnimatorStateInfo, driven by a Stubs.AnimatorController the host gives.
// Written for this project. Only state names and timing: no curves are played.
using System.Collections.Generic;

namespace UnityEngine {
    public class Animator : Behaviour {
        /// <summary>Stub only: the states and transitions this animator follows (set by the host).</summary>
        public Stubs.AnimatorController controller;

        [System.NonSerialized] string state = "";
        [System.NonSerialized] float stateTime;

        internal override void EngineEnable() {
            Enter(controller == null ? null : controller.Default, 0f);
        }

        void Enter(string name, float time) {
            state = name ?? "";
            stateTime = time;
        }

        /// <summary>Enters the state from its start; a state that is already current goes on (as Unity does without a time).</summary>
        public void Play(string stateName) {
            if (stateName != state) Enter(stateName, 0f);
        }

        /// <summary>Enters the state at that point of it, even when it is already current.</summary>
        public void Play(string stateName, int layer, float normalizedTime) {
            float length = controller == null ? 0f : controller.LengthOf(stateName);
            Enter(stateName, normalizedTime > 0f ? normalizedTime * length : 0f);
        }

        public void SetBool(string name, bool value) {
            string to = controller == null ? null : controller.BoolTarget(name, value);
            if (to != null && to != state) Enter(to, 0f);
        }

        public void SetTrigger(string name) {
            string to = controller == null ? null : controller.TriggerTarget(name);
            if (to != null) Enter(to, 0f);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) {
            return new AnimatorStateInfo(state);
        }

        // Called once a frame by the engine while the object is active.
        internal void Advance(float dt) {
            if (controller == null) return;
            stateTime += dt;
            for (int guard = 0; guard < 100; guard++) {
                float length;
                string next;
                if (!controller.TryGet(state, out length, out next) || length <= 0f) return;
                if (stateTime < length) return;
                if (next == null) {
                    stateTime = length;
                    return;
                }
                stateTime -= length;
                state = next;
            }
        }
    }

    public struct AnimatorStateInfo {
        readonly string state;

        internal AnimatorStateInfo(string state) {
            this.state = state ?? "";
        }

        /// <summary>True for the state's name, or a path ending in ".name" (e.g. "Base Layer.Idle").</summary>
        public bool IsName(string name) {
            if (name == null || state.Length == 0) return false;
            return name == state || name.EndsWith("." + state);
        }
    }
}

namespace Stubs {
    /// <summary>The states and transitions an Animator follows (what an animator controller asset is in Unity).</summary>
    public class AnimatorController {
        sealed class StateDef {
            public float length;
            public string next;
        }

        readonly Dictionary<string, StateDef> states = new Dictionary<string, StateDef>();
        readonly List<string> order = new List<string>();
        readonly Dictionary<string, string> triggers = new Dictionary<string, string>();
        readonly Dictionary<string, string> boolTargets = new Dictionary<string, string>();

        /// <summary>length 0 = the state stays; else after `length` seconds it moves to `next` (or stays at its end if next is null).</summary>
        public AnimatorController State(string name, float length = 0f, string next = null) {
            if (!states.ContainsKey(name)) order.Add(name);
            states[name] = new StateDef { length = length, next = next };
            return this;
        }

        /// <summary>SetTrigger(trigger) moves to `to` from any state.</summary>
        public AnimatorController Trigger(string trigger, string to) {
            triggers[trigger] = to;
            return this;
        }

        /// <summary>SetBool(param, value) moves to `to` from any state.</summary>
        public AnimatorController Bool(string param, bool value, string to) {
            boolTargets[param + "=" + value] = to;
            return this;
        }

        /// <summary>State entered on enable: the first declared state.</summary>
        internal string Default {
            get { return order.Count > 0 ? order[0] : null; }
        }

        internal bool TryGet(string name, out float length, out string next) {
            StateDef d;
            if (name != null && states.TryGetValue(name, out d)) {
                length = d.length;
                next = d.next;
                return true;
            }
            length = 0f;
            next = null;
            return false;
        }

        internal float LengthOf(string name) {
            float length;
            string next;
            return TryGet(name, out length, out next) ? length : 0f;
        }

        internal string TriggerTarget(string trigger) {
            string to;
            return trigger != null && triggers.TryGetValue(trigger, out to) ? to : null;
        }

        internal string BoolTarget(string param, bool value) {
            string to;
            return param != null && boolTargets.TryGetValue(param + "=" + value, out to) ? to : null;
        }
    }
}
