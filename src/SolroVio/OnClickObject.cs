using UnityEngine;

namespace SolroVio {
    /// <summary>
    /// Base of what can be tapped on the café floor: customers, the carton and the shiba inu.
    /// CustomerSystem updates each one every frame, also while it is hidden, and ClickObjectUI
    /// calls OnClick on the one tapped.
    /// </summary>
    public abstract class OnClickObject {

        protected OnClickObject(GameObject gameObject, int clickCount) {
            GameObject = gameObject;
            RectTransform = gameObject.GetComponent<RectTransform>();
            this.clickCount = clickCount;
            // Valid from the start, so the first tap counts.
            IsValid = true;
        }

        public GameObject GameObject { get; private set; }

        public RectTransform RectTransform { get; private set; }

        /// <summary>
        /// False once a tap has been used up (a customer who was paid and is leaving).
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>
        /// 剩餘點擊次數 (taps still needed; the carton needs ConstData.ON_CLICK_COUNT_CARTON)
        /// </summary>
        protected int clickCount;

        public virtual void Update() {
        }

        public virtual void OnClick() {
        }
    }
}
