/*
 * Variant of the one-button dialog that also fills a second text field and animates its opening
 * with DOTween. The panel scales from 0.1 up to 1.1 over 0.35 seconds, then settles to 1 in 0.05
 * seconds. At the same time, a canvas group fades from 0.1 to full alpha over 0.15 seconds.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

namespace SolroVio
{
    /// <summary>
    ///	按鈕：2	1
    /// <summary>
    [AddComponentMenu("Brightwell/Component/Dialog3Button")]
    public class SystemUIDialog3Button : SystemUIDialog1Button
    {
        [SerializeField]
        private CanvasGroup coloredCanvasGroup;

        [SerializeField]
        private Transform scaledTrans;

        [SerializeField]
        private Text other;

        public void Open(string text, UnityAction callbackOnClickButton1, string otherText)
        {
            // Clears existing listeners so only this call's callback stays on button 1.
            OnClickButton1.RemoveAllListeners();
            OnClickButton1.AddListener(callbackOnClickButton1);
            titleText.text = text;
            other.text = otherText;
            Open();
            // Scale and alpha are reset after Open, so every opening starts the animation from the
            // same small, faint state.
            scaledTrans.localScale = Vector3.one * 0.1f;
            scaledTrans.DOScale(Vector3.one * 1.1f, 0.35f).OnComplete(() =>
            {
                scaledTrans.DOScale(Vector3.one * 1f, 0.05f);
            });
            coloredCanvasGroup.alpha = 0.1f;
            coloredCanvasGroup.DOFade(1f, 0.15f);
        }
    }
}
