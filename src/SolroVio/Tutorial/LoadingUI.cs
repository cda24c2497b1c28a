/*
 * Loading panel driven by observer events: Initialize binds rootUI to the "LoadingUI" child,
 * registers show and hide handlers, and starts it hidden. Both handlers switch the panel
 * instantly, with no fade or slide.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 讀取介面
/// </summary>
namespace SolroVio.Tutorial
{
    /// <summary>
    /// 讀取介面
    /// </summary>
    public class LoadingUI : IUserInterface
    {
        #region 初始化

        public LoadingUI()
        {
        }

        /// <summary>
        /// 初始化介面。
        /// </summary>
        /// <param name="canvas">畫布。</param>
        public override void Initialize(GameObject canvas)
        {
            // base.Initialize is not called; rootUI is set directly to the child named
            // "LoadingUI".
            rootUI = canvas.transform.Find("LoadingUI").gameObject;

            MonoInstance<TutorialManager>.GetInstance().observerEvent.LoadUIShow.Register(ShowUI);
            MonoInstance<TutorialManager>.GetInstance().observerEvent.LoadUIHide.Register(HideUI);

            // Starts hidden until a LoadUIShow event arrives.
            Hide();
        }
        #endregion

        #region 釋放記憶體
        /// <summary>
        /// 釋放記憶體。
        /// </summary>
        public override void Release()
        {
        }
        #endregion

        private void ShowUI()
        {
            Show(false, false);
        }

        private void HideUI()
        {
            Hide();
        }
    }
}
