// Plain stand-in for Unity's Component, Behaviour and MonoBehaviour (with coroutines: Coroutine, WaitForSeconds).
// Written for this project. MonoBehaviour declares no message methods: the game's own Awake/OnEnable/Start/Update/
// OnDestroy/OnApplicationPause/OnApplicationQuit are found by reflection and called by Stubs.Engine in Unity's order.
using System.Collections;

namespace UnityEngine {
    public class Component : Object {
        internal GameObject go;
        internal bool awoken;        // Awake has run
        internal bool enabledCalled; // OnEnable has run and OnDisable not since

        public GameObject gameObject { get { return go; } }

        public Transform transform { get { return go.transform; } }

        public T GetComponent<T>() {
            return go.GetComponent<T>();
        }

        internal override string GetName() { return ReferenceEquals(go, null) ? objName : go.name; }

        internal override void SetName(string value) {
            if (ReferenceEquals(go, null)) objName = value ?? "";
            else go.name = value;
        }

        // Lifecycle hooks the engine calls on every component (stand-ins may override; call base in MonoBehaviours).
        internal virtual void EngineAwake() { }
        internal virtual void EngineEnable() { }
        internal virtual void EngineDisable() { }
        internal virtual void EngineDestroy() { }
    }

    public class Behaviour : Component {
    }

    public class MonoBehaviour : Behaviour {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) {
            return Stubs.Engine.StartCoroutine(this, routine);
        }

        internal override void EngineAwake() { Stubs.Engine.Send(this, "Awake"); }
        internal override void EngineEnable() { Stubs.Engine.Send(this, "OnEnable"); }
        internal override void EngineDisable() { Stubs.Engine.Send(this, "OnDisable"); }
        internal override void EngineDestroy() { Stubs.Engine.Send(this, "OnDestroy"); }
    }

    /// <summary>A running Unity coroutine (what StartCoroutine returns).</summary>
    public sealed class Coroutine {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal double resumeAt;     // Engine time to resume at (WaitForSeconds)
        internal int lastFrame;       // frame it last ran in (runs at most once a frame)

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) {
            this.seconds = seconds;
        }
    }
}
