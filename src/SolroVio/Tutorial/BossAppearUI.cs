/*
 * The tutorial's boss-appear screen. Show restarts a three-second countdown. While the screen is
 * visible, Update subtracts the frame time and then plays the animator's OverFade state once. Play
 * jumps the animator to another state and ends the countdown.
 */
using UnityEngine;

namespace SolroVio.Tutorial
{
    public class BossAppearUI : IUserInterface
    {
        enum BossAppearState
        {
            Null,
            FadeInOut,
            OverFade
        }
        BossAppearState state;

        private const float APPEAR_SEC = 3f;
        private float appearSec = APPEAR_SEC;

        private Animator animator;

        public override void Initialize(GameObject canvas)
        {
            rootUI = canvas.transform.Find("BossAppearUI").gameObject;
            animator = rootUI.transform.Find("UIGroup").GetComponent<Animator>();
            Hide(false);
        }

        public override void Release()
        {
        }

        public override void Show(bool FadeIn = false, bool moveUp = false)
        {
            state = BossAppearState.FadeInOut;
            // Each Show starts a full three seconds, even if an earlier countdown was cut short.
            appearSec = APPEAR_SEC;
            base.Show(FadeIn, moveUp);
        }

        /// <summary>
        /// Jumps the animator to stateName at normalizedTime (1 is its end). The countdown is
        /// over, so Update does not play OverFade again on top of it.
        /// </summary>
        public void Play(string stateName, float normalizedTime)
        {
            animator.Play(stateName, 0, normalizedTime);
            state = BossAppearState.OverFade;
        }

        public override void Update()
        {
            // While the screen is hidden, the countdown pauses and does not run.
            if (!IsVisible()) return;

            if (state == BossAppearState.FadeInOut)
            {
                if (appearSec > 0)
                {
                    appearSec -= Time.deltaTime;
                }
                else
                {
                    animator.Play("OverFade");
                    state = BossAppearState.OverFade;
                }
            }
        }

    }
}
