// Plain stand-in for UnityEngine.EventSystems (Unity UI event system), written for this project.
// Raycasts do not look at geometry: they hit the object the host's pointer is on (Stubs.Engine.Pointer).
using System.Collections.Generic;

namespace UnityEngine.EventSystems {
    public class EventSystem : MonoBehaviour {
        private static readonly List<EventSystem> enabledSystems = new List<EventSystem>();

        /// <summary>The first live enabled EventSystem (the café scenes build one), or null.</summary>
        public static EventSystem current {
            get {
                enabledSystems.RemoveAll(s => s == null);
                return enabledSystems.Count > 0 ? enabledSystems[0] : null;
            }
        }

        private void OnEnable() {
            if (!enabledSystems.Contains(this)) enabledSystems.Add(this);
        }

        private void OnDestroy() {
            enabledSystems.Remove(this);
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) {
            GameObject hit = Stubs.Engine.Pointer;
            if (hit != null && hit.activeInHierarchy) {
                raycastResults.Add(new RaycastResult { gameObject = hit });
            }
        }
    }

    public class PointerEventData {
        public PointerEventData(EventSystem eventSystem) {
        }

        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
    }

    public struct RaycastResult {
        public GameObject gameObject { get; set; }
    }
}
