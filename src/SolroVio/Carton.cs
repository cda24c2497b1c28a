using UnityEngine;

namespace SolroVio
{
    /// <summary>
    /// The carton that turns up on the café floor from time to time. Each tap shakes it; the last
    /// of its taps (ConstData.ON_CLICK_COUNT_CARTON) opens it: it is hidden, its timer restarts,
    /// the menu closes and the cat animation plays. AnimationUI adds the customers when that
    /// animation ends and opens the menu again.
    /// </summary>
    public class Carton : OnClickObject
    {
        /// <summary>
        /// Taps needed to open it; RefreshClickCount goes back to this each time it appears.
        /// </summary>
        private readonly int openClickCount;

        /// <summary>
        /// On the root of the carton; plays the Shake trigger on each tap.
        /// </summary>
        private Animator animator;

        public Carton( GameObject gameObject, int clickCount ) : base( gameObject, clickCount )
        {
            openClickCount = clickCount;
            animator = GameObject.GetComponent<Animator>();
        }

        public void RefreshClickCount()
        {
            clickCount = openClickCount;
        }

        public override void OnClick()
        {
            // The raycast reports every frame the button is held, so only the press counts as a
            // tap.
            if( !Input.GetMouseButtonDown( 0 ) ) { return; }

            clickCount--;

            animator.SetTrigger( ConstData.ANIM_TRIGGER_SHAKE );
            MonoInstance<MainManager>.GetInstance().observerEvent.ClickCarton.Notify();

            if( clickCount > 0 ) { return; }

            Open();
        }

        private void Open()
        {
            MonoInstance<MainManager>.GetInstance().observerEvent.OpenCarton.Notify();

            GameObject.SetActive( false );
            // Without a new time the timer would bring the carton straight back.
            Core.GetSystem<TimeSystem>().SetRandomNextCartonTime();

            // The menu stays closed until the cat animation has added the customers.
            Core.GetUI<BottomUI>().EnableMenuButton( false );
            MonoInstance<MainManager>.GetInstance().SetAnimationUIType( AnimationTypeUI.Cat );
        }
    }
}
