// Plain stand-in for Unity's Object (UnityEngine.Object): names, instance ids, destroyed-is-null comparisons,
// Instantiate, Destroy and DontDestroyOnLoad. Written for this project; the work is done by Stubs.Engine.

namespace UnityEngine {
    public class Object {
        static int nextId;

        /// <summary>
        /// Ids here come from one counter shared by every object and count up from 1 in creation
        /// order, so they are always positive, unlike Unity, where objects can also get negative
        /// ids.
        /// </summary>
        internal int instanceId = ++nextId;
        internal string objName = "";
        internal bool destroyed;

        public string name {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return objName; }
        internal virtual void SetName(string value) { objName = value ?? ""; }

        public int GetInstanceID() { return instanceId; }

        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static bool operator ==(Object a, Object b) {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other) {
            if (other == null) return IsNull(this);
            Object o = other as Object;
            return !ReferenceEquals(o, null) && this == o;
        }

        public override int GetHashCode() { return instanceId; }

        public static T Instantiate<T>(T original) where T : Object {
            return Stubs.Cloner.Instantiate(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object {
            return Stubs.Cloner.Instantiate(original, parent);
        }

        public static void Destroy(Object obj) {
            Stubs.Engine.MarkDestroy(obj);
        }

        public static void DontDestroyOnLoad(Object target) {
            Stubs.Engine.Keep(target);
        }
    }
}
