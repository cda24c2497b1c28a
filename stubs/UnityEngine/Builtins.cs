// Plain stand-in for Unity's built-in components Camera and CanvasGroup. Written for this project.
// Nothing is rendered; a CanvasGroup's interactable and blocksRaycasts are honoured by the engine's click dispatch.

namespace UnityEngine {
    public class Camera : Behaviour {
        /// <summary>The first active camera tagged "MainCamera" (else the first active camera; null when there is none).</summary>
        public static Camera main {
            get {
                Camera any = null;
                foreach (GameObject root in Stubs.Engine.Roots) {
                    foreach (Camera c in root.GetComponentsInChildren<Camera>()) {
                        if (c.go.tag == "MainCamera") return c;
                        if (any == null) any = c;
                    }
                }
                return any;
            }
        }
    }

    public class CanvasGroup : Behaviour {
        float alphaValue = 1f;

        public float alpha {
            get { return alphaValue; }
            set { alphaValue = value < 0f ? 0f : (value > 1f ? 1f : value); }
        }

        public bool interactable = true;

        public bool blocksRaycasts = true;
    }
}
