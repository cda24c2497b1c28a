/*
 * Base class for UI panels built on one root GameObject: visibility goes through SetActive plus an
 * active flag, while interactability and alpha go through a CanvasGroup that is found or added on
 * first use. Initialize must set rootUI before any other member runs, since nearly all of them
 * dereference it. Show and Hide optionally animate with DOTween; a fading Hide puts off
 * deactivation until the fade ends. An optional "BG" child button can close the panel and open the
 * character UI.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

/// <summary>
/// 使用者介面
/// </summary>
namespace SolroVio.Tutorial
{
    /// <summary>
    /// 基底使用者介面。
    /// </summary>
    public abstract class IUserInterface
    {
        /// <summary>
        /// 根UI物件。
        /// </summary>
        protected GameObject rootUI;

        /// <summary>
        /// UI淡入淡出
        /// </summary>
        private CanvasGroup canvasGroup;

        /// <summary>
        /// Assigned only by SetBGCloseButton, so SetBGCloseButtonInteractable does nothing until
        /// that has found a button.
        /// </summary>
        private Button bgButton;

        /// <summary>
        /// 為存在場上物件。
        /// </summary>
        private bool active = true;

        /// <summary>
        /// 淡入淡出速度。
        /// </summary>
        private float alphaSpeed = 0.5f;

        /// <summary>
        /// Local position 150 units below rest, where the moveUp slide begins.
        /// </summary>
        private Vector2 fadeInStartPosition = new Vector2(0f, -150f);

        public virtual void Initialize(GameObject setRootUI)
        {
            rootUI = setRootUI;
        }

        #region 操作

        /// <summary>
        /// 獲取可操作與否。
        /// </summary>
        /// <returns>結果。</returns>
        public bool IsInteractable()
        {
            // Reading this can add a CanvasGroup to the root as a side effect.
            return GetCanvasGroup().interactable;
        }

        /// <summary>
        /// 設定物件是否可操作。
        /// </summary>
        /// <param name="enable"></param>
        public void EnableInteractable(bool enable)
        {
            GetCanvasGroup().interactable = enable;
        }

        /// <summary>
        /// 獲取根物件身上的CanvasGroup。
        /// </summary>
        /// <returns>CanvasGroup實體。</returns>
        private CanvasGroup GetCanvasGroup()
        {
            // 有CanvasGroup時直接回傳。
            if (canvasGroup != null)
            {
                return canvasGroup;
            }

            // 無則嘗試從找範圍內找。
            canvasGroup = rootUI.GetComponent<CanvasGroup>();

            if (canvasGroup)
            {
                return canvasGroup;
            }

            // 仍無則創造一個。
            canvasGroup = rootUI.AddComponent<CanvasGroup>();
            return canvasGroup;
        }
        #endregion

        #region 顯示

        /// <summary>
        /// 當前物件是否啟用。
        /// </summary>
        /// <returns>結果</returns>
        public bool IsVisible()
        {
            return active;
        }

        /// <summary>
        /// 顯示根UI物件。
        /// </summary>
        /// <param name="FadeIn">淡入效果。</param>
        /// <param name="moveUp">上移效果。</param>
        public virtual void Show(bool FadeIn = false, bool moveUp = false)
        {
            // The root is activated first, so the tweens that follow run on an active object.
            ShowUIEvent();

            CanvasGroup canvasGroup = GetCanvasGroup();
            // A fade-out left running by Hide is stopped, so its end does not hide the panel again.
            canvasGroup.DOKill();
            canvasGroup.interactable = true;

            if (FadeIn)
            {
                // Alpha is reset to 0 so the fade always starts from invisible, even after a
                // partial fade.
                canvasGroup.alpha = 0f;
                canvasGroup.DOFade(1f, alphaSpeed);
            }
            else
            {
                canvasGroup.alpha = 1f;
            }

            if (moveUp)
            {
                // The panel rises from y -150 to 0 with OutExpo easing; without moveUp it snaps to
                // local zero, so its rest position is always the origin.
                canvasGroup.transform.localPosition = fadeInStartPosition;
                canvasGroup.transform.DOLocalMoveY(0f, alphaSpeed).SetEase(Ease.OutExpo);
            }
            else
            {
                canvasGroup.transform.localPosition = Vector2.zero;
            }
        }

        /// <summary>
        /// 顯示UI物件所需的事件。
        /// </summary>
        private void ShowUIEvent()
        {
            rootUI.SetActive(true);
            active = true;
        }

        /// <summary>
        /// 隱藏根UI物件。
        /// </summary>
        /// <param name="FadeOut">淡出效果。</param>
        public virtual void Hide(bool FadeOut = false)
        {
            CanvasGroup canvasGroup = GetCanvasGroup();
            // Input is cut off at once, so clicks during a fade-out are ignored.
            canvasGroup.interactable = false;
            if (FadeOut)
            {
                canvasGroup.alpha = 1f;

                canvasGroup.DOFade(0f, alphaSpeed).
                    OnComplete(() =>
                   {
                       // Deactivation waits for the fade to finish, so the panel stays visible
                       // while it fades.
                       HideUIEvent();
                   });
            }
            else
            {
                HideUIEvent();
            }
        }

        /// <summary>
        /// 隱藏UI物件所需的事件。
        /// </summary>
        private void HideUIEvent()
        {
            rootUI.SetActive(false);
            active = false;
        }

        #endregion

        #region BG關閉按鈕
        /// <summary>
        /// 設定BG按鈕為關閉視窗。
        /// </summary>
        protected void SetBGCloseButton()
        {
            // Finds a direct child named "BG"; the method returns quietly if that child or its
            // Button is missing.
            Transform bgTransform = rootUI.transform.Find("BG");

            if (!bgTransform)
            {
                return;
            }

            GameObject bgObj = bgTransform.gameObject;

            if (!bgObj)
            {
                return;
            }

            bgButton = bgObj.GetComponent<Button>();
            if (!bgButton)
            {
                return;
            }

            // Each call adds another listener, so calling this twice would run CloseCurrentUI
            // twice per click.
            bgButton.onClick.AddListener(CloseCurrentUI);
        }

        protected void SetBGCloseButtonInteractable(bool interactable)
        {
            if (bgButton)
            {
                bgButton.interactable = interactable;
            }
        }

        private void CloseCurrentUI()
        {
            Singleton<AudioController>.Instance.PlayOneShot("SE12");
            // The character UI is opened before this panel hides, and the hide is instant, with no
            // fade.
            MonoInstance<TutorialManager>.GetInstance().OpenUI(UIState.eCharacterUI);

            Hide();
        }
        #endregion

        public virtual void Release()
        {

        }

        /// <summary>
        /// 更新使用者介面。
        /// </summary>
        public virtual void Update()
        {

        }
    }
}
