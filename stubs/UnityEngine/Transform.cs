// Plain stand-in for Unity's Transform and RectTransform (hierarchy, Find by path, local values, sibling order)
// and RectTransformUtility. Written for this project. Positions ignore rotation: world = parent world + parent scale * local.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public class Transform : Component, IEnumerable {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPos = Vector3.zero;
        Vector3 localScl = Vector3.one;

        internal Transform() { }

        public Transform parent { get { return parentT; } }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) {
            // Unity reports this case with a UnityException carrying the same text; here it is an
            // ArgumentOutOfRangeException, so a handler written for one misses the other.
            if (index < 0 || index >= children.Count) throw new System.ArgumentOutOfRangeException(nameof(index), "Transform child out of bounds");
            return children[index];
        }

        public Vector3 localPosition {
            get { return localPos; }
            set { localPos = value; }
        }

        /// <summary>Nothing reads a rotation here, so none is kept.</summary>
        public Quaternion localRotation {
            set { }
        }

        public Vector3 localScale {
            get { return localScl; }
            set { localScl = value; }
        }

        public Vector3 position {
            get {
                if (ReferenceEquals(parentT, null)) return localPos;
                Vector3 p = parentT.position, s = parentT.lossyScale;
                return new Vector3(p.x + s.x * localPos.x, p.y + s.y * localPos.y, p.z + s.z * localPos.z);
            }
        }

        internal Vector3 lossyScale {
            get {
                if (ReferenceEquals(parentT, null)) return localScl;
                Vector3 s = parentT.lossyScale;
                return new Vector3(s.x * localScl.x, s.y * localScl.y, s.z * localScl.z);
            }
        }

        public void SetParent(Transform parent) {
            SetParent(parent, true);
        }

        internal void SetParent(Transform parent, bool worldPositionStays) {
            if (Object.IsNull(parent)) parent = null;
            if (ReferenceEquals(parent, parentT)) return;
            bool was = go.activeInHierarchy;
            Vector3 world = position, lossy = lossyScale;
            if (ReferenceEquals(parentT, null)) Stubs.Engine.RemoveRoot(go);
            else parentT.children.Remove(this);
            parentT = parent;
            if (ReferenceEquals(parent, null)) {
                if (!go.asset) Stubs.Engine.AddRoot(go);
            } else {
                parent.children.Add(this);
            }
            if (worldPositionStays && !ReferenceEquals(parent, null)) {
                Vector3 p = parent.position, s = parent.lossyScale;
                localPos = new Vector3(Div(world.x - p.x, s.x), Div(world.y - p.y, s.y), Div(world.z - p.z, s.z));
                localScl = new Vector3(Div(lossy.x, s.x), Div(lossy.y, s.y), Div(lossy.z, s.z));
            }
            bool now = go.activeInHierarchy;
            if (was && !now) Stubs.Engine.Deactivate(go);
            else if (!was && now) Stubs.Engine.Activate(go);
        }

        static float Div(float a, float b) { return b == 0f ? a : a / b; }

        // Sibling order is kept among a parent's children (the game orders no root objects).
        public int GetSiblingIndex() {
            // A root has no parentT here, so this and SetSiblingIndex throw NullReferenceException
            // on a root, while Unity orders root objects within their scene.
            return parentT.children.IndexOf(this);
        }

        public void SetSiblingIndex(int index) {
            List<Transform> list = parentT.children;
            list.Remove(this);
            if (index < 0) index = 0;
            if (index > list.Count) index = list.Count;
            list.Insert(index, this);
        }

        /// <summary>
        /// Finds a child by path ("A/B/C"), inactive ones included. On an AutoBuild object, missing parts of the path
        /// are made as new, empty, active AutoBuild children.
        /// </summary>
        public Transform Find(string n) {
            if (n == null) return null;
            string[] parts = n.Split('/');
            Transform found = FindExisting(this, parts, 0);
            if (!ReferenceEquals(found, null) || !go.AutoBuild) return found;
            Transform t = this;
            foreach (string part in parts) {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform c in t.children) {
                    if (c.go.name == part) { next = c; break; }
                }
                if (ReferenceEquals(next, null)) {
                    if (!t.go.AutoBuild) return null;
                    GameObject made = new GameObject(part);
                    made.AutoBuild = true;
                    made.transform.SetParent(t, false);
                    next = made.transform;
                }
                t = next;
            }
            return t;
        }

        internal static Transform FindExisting(Transform t, string[] parts, int i) {
            while (i < parts.Length && parts[i].Length == 0) i++;
            if (i >= parts.Length) return t;
            foreach (Transform c in t.children) {
                if (c.go.name != parts[i]) continue;
                Transform r = FindExisting(c, parts, i + 1);
                if (!ReferenceEquals(r, null)) return r;
            }
            return null;
        }

        /// <summary>Enumerates a copy of the children, so the loop body may destroy or move them.</summary>
        public IEnumerator GetEnumerator() {
            // Unity's enumerator reads the live child list by index, so children moved away during
            // a loop can be skipped there but are all visited here.
            return new List<Transform>(children).GetEnumerator();
        }

        internal virtual void CopyFrom(Transform src) {
            localPos = src.localPos;
            localScl = src.localScl;
        }
    }

    public class RectTransform : Transform {
        internal RectTransform() { }

        public Vector2 sizeDelta { get; set; }

        internal override void CopyFrom(Transform src) {
            base.CopyFrom(src);
            RectTransform r = src as RectTransform;
            if (!ReferenceEquals(r, null)) sizeDelta = r.sizeDelta;
        }
    }

    /// <summary>Screen space is the canvas space here: the conversions keep x and y.</summary>
    public static class RectTransformUtility {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) {
            return new Vector2(worldPoint.x, worldPoint.y);
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint) {
            Vector3 p = Object.IsNull(rect) ? Vector3.zero : rect.position;
            localPoint = new Vector2(screenPoint.x - p.x, screenPoint.y - p.y);
            // Always true, with the camera ignored, whereas Unity returns false when the screen
            // point does not meet the rectangle's plane.
            return true;
        }
    }
}
