// Plain stand-in for UnityEngine.UI.GraphicRaycaster (Unity UI), written for this project.
// It does not look at geometry: it hits the host's pointer object when that object is active and lies under this raycaster.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    public class GraphicRaycaster : MonoBehaviour {
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) {
            GameObject hit = Stubs.Engine.Pointer;
            if (hit == null || !hit.activeInHierarchy) return;
            for (Transform t = hit.transform; t != null; t = t.parent) {
                if (t == transform) {
                    resultAppendList.Add(new RaycastResult { gameObject = hit });
                    return;
                }
            }
        }
    }
}
