/*
 * Adds a second button to the one-button dialog. Open installs the second callback, then uses the
 * base Open for the text and the first button.
 */
using UnityEngine.Events;
using UnityEngine;

namespace SolroVio
{
    /// <summary>
    ///	按鈕：	1	2
    /// <summary>
    [AddComponentMenu("Brightwell/Component/Dialog2Button")]
    public class SystemUIDialog2Button : SystemUIDialog1Button
    {
        [SerializeField]
        protected UnityEvent OnClickButton2;

        public void Open(string text, UnityAction callbackOnClickButton1, UnityAction callbackOnClickButton2)
        {
            // Clearing first means each Open keeps only the latest callback, so a reopened dialog
            // does not also fire handlers from earlier openings.
            OnClickButton2.RemoveAllListeners();
            OnClickButton2.AddListener(callbackOnClickButton2);
            Open(text, callbackOnClickButton1);
        }

        /// <summary>
        /// Closes the dialog first and then invokes the second button's callback.
        /// </summary>
        public void OnClickButton2Sub()
        {
            Close();
            OnClickButton2.Invoke();
        }
    }
}
