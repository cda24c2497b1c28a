// Plain stand-in for UnityEngine.UI (Unity UI controls: Selectable, Button, Toggle), written for this project.
// The engine's click dispatch calls Press() on the Selectable under the pointer once it has checked
// active state, interactable and CanvasGroups.
using UnityEngine.Events;

namespace UnityEngine.UI {
    public class Selectable : MonoBehaviour {
        public bool interactable = true;

        internal virtual void Press() {
        }
    }

    public class Button : Selectable {
        public class ButtonClickedEvent : UnityEvent {
        }

        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick {
            get { return m_OnClick; }
        }

        public Image image {
            get { return GetComponent<Image>(); }
        }

        internal override void Press() {
            m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable {
        public class ToggleEvent : UnityEvent<bool> {
        }

        private ToggleEvent m_OnValueChanged = new ToggleEvent();
        private bool m_IsOn;

        public ToggleEvent onValueChanged {
            get { return m_OnValueChanged; }
        }

        /// <summary>Setting a different value fires onValueChanged; setting the same value does nothing (as in Unity).</summary>
        public bool isOn {
            get { return m_IsOn; }
            set {
                if (m_IsOn == value) return;
                m_IsOn = value;
                m_OnValueChanged.Invoke(value);
            }
        }

        internal override void Press() {
            isOn = !isOn;
        }
    }
}
