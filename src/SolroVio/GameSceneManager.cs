/*
 * Base class for per-scene manager singletons. It holds the scene's BGM clip and UI canvas for
 * subclasses, sends play back to the start scene when no GameManager exists, and forwards dialog
 * requests to GameManager. Each dialog helper does nothing when no GameManager instance is valid,
 * so no dialog appears.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace SolroVio {
    /// <summary>
    /// 場景管理
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class GameSceneManager<T> : MonoInstance<T> where T : class {

        [Header("場景BGM")]
        [SerializeField] protected AudioClip bgm;

        [Header("UI Canvas元件")]
        [SerializeField] protected GameObject uiCanvasControl;

        protected string firstScene = "StartScene";

        protected void Awake() {
            // Opening a scene directly without a GameManager redirects to firstScene. Skipping the
            // load when firstScene is already active keeps that scene from reloading itself.
            if (!MonoInstance<GameManager>.isValid()) {
                if (SceneManager.GetActiveScene().name != firstScene) {
                    SceneManager.LoadScene(firstScene);
                }
            }
        }

        protected void OnDestroy() {
            RemoveInstance();
        }

        //-----------------------------------GameManager

        /// <summary>
        /// 開啟 Dialog(1個按鈕)
        /// </summary>
        /// <param name="text"></param>
        public void OpenDialog1Msg(string text) {
            if (MonoInstance<GameManager>.isValid()) {
                var gmInstance = MonoInstance<GameManager>.GetInstance();
                // The single button's only action is playing SE12.
                gmInstance.OpenDialog1Button(text, () => {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");
                });
            }
        }

        /// <summary>
        /// The caller's enterAction replaces the default click sound, so it must play any sound
        /// itself.
        /// </summary>
        public void OpenDialog1Msg(string text, UnityAction enterAction) {
            if (MonoInstance<GameManager>.isValid()) {
                var gmInstance = MonoInstance<GameManager>.GetInstance();
                gmInstance.OpenDialog1Button(text, enterAction);
            }
        }

        /// <summary>
        /// 開啟 Dialog(2個按鈕)
        /// </summary>
        /// <param name="text"></param>
        public void OpenDialog2Msg(string text, UnityAction enterAction) {
            if (MonoInstance<GameManager>.isValid()) {
                var gmInstance = MonoInstance<GameManager>.GetInstance();
                // enterAction runs on the first button. The second button only plays SE12.
                gmInstance.OpenDialog2Button(text, enterAction, () => {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");
                });
            }
        }
    }
}
