// Plain stand-in for Unity's GameObject: a named node holding components, with its own active flag.
// Written for this project. Every GameObject's transform is a RectTransform, so UI and plain objects are the same.
using System.Collections.Generic;

namespace UnityEngine {
    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool asset;   // made inside Engine.BuildingAsset (a prefab): in no scene, gets no messages
        internal bool kept;    // DontDestroyOnLoad
        readonly RectTransform tr;
        string tagValue = "Untagged";

        /// <summary>Stub only: children looked up with Transform.Find are made on demand, and GetComponent adds a missing component.</summary>
        public bool AutoBuild;

        public GameObject(string name) {
            objName = name ?? "";
            AutoBuild = Stubs.Engine.AutoBuildNow;
            asset = Stubs.Engine.BuildingAsset;
            tr = new RectTransform();
            tr.go = this;
            components.Add(tr);
            if (!asset) Stubs.Engine.AddRoot(this);
        }

        public Transform transform { get { return tr; } }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy {
            get {
                for (Transform t = tr; !ReferenceEquals(t, null); t = t.parentT) {
                    if (!t.go.active) return false;
                }
                return true;
            }
        }

        public string tag {
            get { return tagValue; }
            set { tagValue = value ?? "Untagged"; }
        }

        // The topmost object above this one (itself for a root).
        internal GameObject Root {
            get {
                Transform t = tr;
                while (!ReferenceEquals(t.parentT, null)) t = t.parentT;
                return t.go;
            }
        }

        internal bool IsAsset { get { return Root.asset; } }

        public void SetActive(bool value) {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            bool now = activeInHierarchy;
            if (was && !now) Stubs.Engine.Deactivate(this);
            else if (!was && now) Stubs.Engine.Activate(this);
        }

        // First component assignable to type, without making one.
        internal Component Peek(System.Type type) {
            foreach (Component c in components) {
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T GetComponent<T>() {
            Component c = Peek(typeof(T));
            if (ReferenceEquals(c, null) && AutoBuild && typeof(Component).IsAssignableFrom(typeof(T))
                && !typeof(T).IsAbstract && !typeof(T).IsInterface && !destroyed) {
                c = Add(typeof(T));
            }
            return ReferenceEquals(c, null) ? default(T) : (T)(object)c;
        }

        public T AddComponent<T>() where T : Component {
            return (T)Add(typeof(T));
        }

        internal Component Add(System.Type type) {
            if (typeof(Transform).IsAssignableFrom(type)) return tr;
            Component c = (Component)System.Activator.CreateInstance(type, true);
            Attach(c);
            Stubs.Engine.ActivateComponent(c);
            return c;
        }

        // Puts a freshly made component on this object and registers it, without messages.
        internal void Attach(Component c) {
            c.go = this;
            components.Add(c);
            Stubs.Engine.Register(c);
        }

        public T[] GetComponentsInChildren<T>() {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive) {
            List<T> found = new List<T>();
            Collect(tr, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(Transform t, bool includeInactive, List<T> found) {
            if (!includeInactive && !t.go.activeInHierarchy) return;
            foreach (Component c in t.go.components) {
                if (!c.destroyed && c is T) found.Add((T)(object)c);
            }
            foreach (Transform child in t.children) Collect(child, includeInactive, found);
        }

        /// <summary>Finds an active object: "A/B/C" is the root A, then A's transform.Find("B/C"); a single name is searched everywhere.</summary>
        public static GameObject Find(string name) {
            return Stubs.Engine.FindPath(name, false, true);
        }
    }
}
