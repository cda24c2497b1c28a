/*
 * A one-button dialog. Open sets the title, replaces the button's listener and shows the object.
 * OnClickButton1Sub closes it and then runs that callback.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SolroVio
{
    /// <summary>
    ///	按鈕：	1
    /// <summary>
    [AddComponentMenu("Brightwell/Component/Dialog1Button")]
    public class SystemUIDialog1Button : MonoBehaviour
    {
        [SerializeField]
        protected UnityEvent OnClickButton1 = new UnityEvent();

        [SerializeField]
        protected Text titleText;

        public void Open(string text, UnityAction callbackOnClickButton1)
        {
            // Clearing first keeps only the latest callback, so reopening never runs earlier ones.
            OnClickButton1.RemoveAllListeners();
            OnClickButton1.AddListener(callbackOnClickButton1);
            titleText.text = text;
            Open();
        }

        public void Open()
        {
            gameObject.SetActive(true);
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }

        public bool IsOpen()
        {
            return gameObject.activeSelf;
        }

        public void OnClickButton1Sub()
        {
            // Closing before Invoke lets the callback reopen this dialog without it being hidden
            // again afterwards.
            Close();
            OnClickButton1.Invoke();
        }
    }
}
