using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace SolroVio {
    /// <summary>
    /// The loading cover of the game manager object, kept across scenes with it. Every scene change
    /// goes through here, and the cover is shown while a scene loads or a loading action runs;
    /// IsLoad is true for that time (the café timers wait on it). At startup InitOpenLoadScene
    /// opens the cover and it stays until InitCloseLoadScene has loaded the first game scene.
    /// </summary>
    public class LoadUI : MonoBehaviour {

        [SerializeField] private GameObject cover;

        /// <summary>
        /// The startup cover, held from InitOpenLoadScene to InitCloseLoadScene.
        /// </summary>
        private bool initOpen;

        /// <summary>
        /// Scene loads and loading actions still running.
        /// </summary>
        private int loadingCount;

        public bool IsLoad {
            get { return initOpen || loadingCount > 0; }
        }

        private void Awake() {
            UpdateCover();
        }

        /// <summary>
        /// 開啟讀取畫面並切換場景 (startup: the cover stays while the save data loads there)
        /// </summary>
        public void InitOpenLoadScene(string sceneName) {
            initOpen = true;
            StartCoroutine(LoadSceneRoutine(sceneName, false, null));
        }

        /// <summary>
        /// 切換場景並關閉讀取畫面; callbackLoaded runs once the scene is loaded and the cover is off.
        /// </summary>
        public void InitCloseLoadScene(string sceneName, UnityAction callbackLoaded) {
            StartCoroutine(LoadSceneRoutine(sceneName, true, callbackLoaded));
        }

        /// <summary>
        /// 切換場景. Leaving a scene during play saves all data first.
        /// </summary>
        public void LoadScene(string sceneName) {
            // Only here and not at startup: SaveAllData stamps the offline time, which the first
            // café scene still has to read.
            MonoInstance<GameManager>.GetInstance().SaveSystem.SaveAllData();
            StartCoroutine(LoadSceneRoutine(sceneName, false, null));
        }

        /// <summary>
        /// Covers the screen, runs the action at once, and uncovers after the given seconds.
        /// </summary>
        public void LoadingAction(UnityAction action, float seconds) {
            StartCoroutine(LoadingActionRoutine(action, seconds));
        }

        private IEnumerator LoadSceneRoutine(string sceneName, bool closeInit, UnityAction callbackLoaded) {
            loadingCount++;
            UpdateCover();

            SceneManager.LoadScene(sceneName);
            // The scene is built at the start of the next frame.
            yield return 0;

            // 釋放記憶體: the old scene's assets are unused now.
            Tools.Collect();

            loadingCount--;
            if (closeInit) {
                initOpen = false;
            }
            UpdateCover();

            if (callbackLoaded != null) callbackLoaded();
        }

        private IEnumerator LoadingActionRoutine(UnityAction action, float seconds) {
            loadingCount++;
            UpdateCover();

            action();
            yield return new WaitForSeconds(seconds);

            loadingCount--;
            UpdateCover();
        }

        private void UpdateCover() {
            if (cover) {
                cover.SetActive(IsLoad);
            }
        }
    }
}
