using UnityEngine;
using UnityEngine.Events;

namespace SolroVio {
    /// <summary>
    /// Swipe paging for a screen's page group (DecorateUI and OptionUI "UIGroup", the tutorial
    /// ClerkUI "GroupUI"). A horizontal drag of at least minSwipeDistance pixels, from press to
    /// release, turns the page: a drag to the right turns left (back), a drag to the left turns
    /// right (forward). It only listens while its screen is shown, as it is inactive otherwise.
    /// </summary>
    public class PageTurning : MonoBehaviour {

        [SerializeField] private float minSwipeDistance = 100f;

        private UnityAction onTurnLeft;
        private UnityAction onTurnRight;

        private bool isPressed;
        private float pressX;

        public void AddListenerTurnLeft(UnityAction action) {
            onTurnLeft += action;
        }

        public void AddListenerTurnRight(UnityAction action) {
            onTurnRight += action;
        }

        private void OnEnable() {
            // A press that began before the screen was shown is not a swipe on it.
            isPressed = false;
        }

        private void Update() {
            if (Input.GetMouseButtonDown(0)) {
                isPressed = true;
                pressX = Input.mousePosition.x;
                return;
            }

            if (!isPressed || !Input.GetMouseButtonUp(0)) return;

            isPressed = false;
            float distance = Input.mousePosition.x - pressX;
            if (distance >= minSwipeDistance) {
                if (onTurnLeft != null) onTurnLeft();
            }
            else if (distance <= -minSwipeDistance) {
                if (onTurnRight != null) onTurnRight();
            }
        }
    }
}
