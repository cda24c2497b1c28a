using UnityEngine;

/// <summary>
/// 讀取介面
/// </summary>
namespace SolroVio
{
    /// <summary>
    /// 讀取介面. The in-app purchases show and hide it through MainManager's LoadUIShow and
    /// LoadUIHide events.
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
            // The canvas needs a child named "LoadingUI".
            rootUI = canvas.transform.Find("LoadingUI").gameObject;

            MonoInstance<MainManager>.GetInstance().observerEvent.LoadUIShow.Register(ShowUI);
            MonoInstance<MainManager>.GetInstance().observerEvent.LoadUIHide.Register(HideUI);

            // Starts hidden. After this it is shown and hidden only through the LoadUIShow and
            // LoadUIHide events.
            Hide();
        }
        #endregion

        private void ShowUI()
        {
            // No fade or move, so the loading screen covers the view at once.
            Show(false, false);
        }

        private void HideUI()
        {
            Hide();
        }
    }
}
