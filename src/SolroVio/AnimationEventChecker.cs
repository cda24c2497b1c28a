using UnityEngine;

namespace SolroVio
{
    public interface IGameSystem
    {
        void Initialize();
        void Release();
    }

    /// <summary>
    /// A MonoBehaviour implementing this also gets Update called by Unity every frame.
    /// </summary>
    public interface IUpdatable
    {
        void Update();
    }

    /// <summary>
    /// Receives the end of the boss-appear animation. It sits beside the Animator of the café's
    /// boss-appear screen (BossAppearUI/UIGroup). TimeSystem draws a boss, MainManager.StartBossPK
    /// shows that screen, and BossAppearUI.Update plays "OverFade" when its countdown runs out.
    /// Once OverFade has played and the Animator has left it, this notifies BossTalkBefore once,
    /// which starts the boss's talk in CustomerPKSystem. The tutorial starts its talk itself.
    /// </summary>
    public class AnimationEventChecker : MonoBehaviour
    {
        private const string OVER_FADE = "OverFade";

        private Animator animator;

        /// <summary>
        /// OverFade has been seen playing and its end is not reported yet.
        /// </summary>
        private bool overFadePlaying;

        private void Awake()
        {
            animator = GetComponent<Animator>();
        }

        private void OnEnable()
        {
            // The screen is shown again from its first state, so an OverFade cut off by hiding it
            // is not reported.
            overFadePlaying = false;
        }

        private void Update()
        {
            if (animator.GetCurrentAnimatorStateInfo(0).IsName(OVER_FADE))
            {
                overFadePlaying = true;
                return;
            }

            if (!overFadePlaying) return;
            overFadePlaying = false;

            MonoInstance<MainManager>.GetInstance().observerEvent.BossTalkBefore.Notify();
        }
    }
}
