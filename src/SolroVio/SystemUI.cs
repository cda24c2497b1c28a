using UnityEngine;
using UnityEngine.Events;

namespace SolroVio {
    /// <summary>
    /// The system dialogs of the game manager object, kept across scenes with it: one with one
    /// button, one with two and one with a button and an extra line. Each button closes its dialog
    /// and then runs the callback given when it was opened.
    /// </summary>
    public class SystemUI : MonoBehaviour {

        [SerializeField] private SystemUIDialog1Button dialog1Button;
        [SerializeField] private SystemUIDialog2Button dialog2Button;
        [SerializeField] private SystemUIDialog3Button dialog3Button;

        public void OpenDialog1Button(string text, UnityAction callbackOnClickButton1) {
            dialog1Button.Open(text, callbackOnClickButton1);
        }

        public void OpenDialog2Button(string text, UnityAction callbackOnClickButton1, UnityAction callbackOnClickButton2) {
            dialog2Button.Open(text, callbackOnClickButton1, callbackOnClickButton2);
        }

        public void OpenDialog3Button(string text, UnityAction callbackOnClickButton, string otherText) {
            dialog3Button.Open(text, callbackOnClickButton, otherText);
        }

        /// <summary>
        /// True while any of the dialogs is open.
        /// </summary>
        public bool IsSystemUIOpen() {
            return dialog1Button.IsOpen() || dialog2Button.IsOpen() || dialog3Button.IsOpen();
        }
    }
}
