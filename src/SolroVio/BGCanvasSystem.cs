/*
 * Drives the background canvas by showing the decoration sprite chosen in the player's save data
 * and toggling an overlay for the kanban effect. Initialize must run first: it caches objects
 * under the MainManager background canvas, applies the saved decoration ID, and registers one
 * shared show handler and one shared hide handler on both the ad-customer-add events and the
 * kanban-effect events. Release unregisters those same handlers. Showing the overlay snaps it
 * fully visible and plays a clip, while hiding fades it out over one second before deactivating
 * it.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

namespace SolroVio {
    public class BGCanvasSystem : IGameSystem {

        GameObject bgCanvasControl;

        Image currentDecoration;

        GameObject kanbanEffectUI;
        CanvasGroup kanbanCanvasGroup;

        // Kept so Release removes the same delegates Initialize registered.
        System.Action onKanbanEffectStart;
        System.Action onKanbanEffectEnd;

        /// <summary>
        /// Transform.Find returns null when a child path is missing, so the GetComponent or
        /// gameObject call right after it would throw; the canvas must contain "BG/Decoration" and
        /// "KanbanEffectUI".
        /// </summary>
        public void Initialize() {
            bgCanvasControl = MonoInstance<MainManager>.GetInstance().BgCanvasControl;
            currentDecoration = bgCanvasControl.transform.Find("BG/Decoration").GetComponent<Image>();
            kanbanEffectUI = bgCanvasControl.transform.Find("KanbanEffectUI").gameObject;
            kanbanCanvasGroup = kanbanEffectUI.GetComponent<CanvasGroup>();

            var id = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowDecorationID;
            SetDecorationSprite(id);

            onKanbanEffectStart = () => {
                SetKanbanEffectUI(true);
            };
            onKanbanEffectEnd = () => {
                SetKanbanEffectUI(false);
            };
            MonoInstance<MainManager>.GetInstance().observerEvent.AdsCusAddStart.Register(onKanbanEffectStart);
            MonoInstance<MainManager>.GetInstance().observerEvent.AdsCusAddEnd.Register(onKanbanEffectEnd);

            MonoInstance<MainManager>.GetInstance().observerEvent.KanbanEffectStart.Register(onKanbanEffectStart);
            MonoInstance<MainManager>.GetInstance().observerEvent.KanbanEffectEnd.Register(onKanbanEffectEnd);
        }

        public void Release() {
            MonoInstance<MainManager>.GetInstance().observerEvent.AdsCusAddStart.Remove(onKanbanEffectStart);
            MonoInstance<MainManager>.GetInstance().observerEvent.AdsCusAddEnd.Remove(onKanbanEffectEnd);

            MonoInstance<MainManager>.GetInstance().observerEvent.KanbanEffectStart.Remove(onKanbanEffectStart);
            MonoInstance<MainManager>.GetInstance().observerEvent.KanbanEffectEnd.Remove(onKanbanEffectEnd);
        }
        /// <summary>
        /// 設定背景圖案
        /// </summary>
        /// <param name="sprite"></param>
        public void SetDecorationSprite(Sprite sprite) {
            // Unity's bool conversion treats null and destroyed sprites as false, so either leaves
            // the current image untouched.
            if (!sprite) return;
            currentDecoration.sprite = sprite;
        }

        public void SetDecorationSprite(int id) {
            var layout = Preset<LayoutPreset>.Find(id);
            // An ID with no layout preset leaves the decoration unchanged instead of clearing it.
            if (layout == null) {
                return;
            }
            var sprite = MonoInstance<MainManager>.GetInstance().Factory.GetDecorationSprite(layout.path);
            SetDecorationSprite(sprite);
        }

        public void SetKanbanEffectUI(bool active) {
            if (active) { // 開啟
                // Alpha is reset here because a previous hide leaves the canvas group faded to 0.
                kanbanCanvasGroup.alpha = 1;
                kanbanEffectUI.SetActive(active);
                Singleton<AudioController>.Instance.OnPlayClip("SE15");
            }
            else {
                // DOFade tweens alpha to 0 over 1 second. Deactivation waits for OnComplete so the
                // fade stays visible, and active is false at that point.
                kanbanCanvasGroup.DOFade(0, 1)
                    .OnComplete(() => {
                        kanbanEffectUI.SetActive(active);
                    });
                Singleton<AudioController>.Instance.OnPlayClip("BGM01");
            }
        }
    }
}
