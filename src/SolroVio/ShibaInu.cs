using UnityEngine;

namespace SolroVio
{
    /// <summary>
    /// The shiba inu that walks through the café now and then while an ad is ready. It walks like a
    /// customer but is not counted as one (CustomerSystem counts the exact Customer type). A tap
    /// hides it, restarts its timer and plays the dog animation; when that animation ends, the
    /// animation screen is left and the cat-money ad is offered once.
    /// </summary>
    public class ShibaInu : Customer
    {
        /// <summary>
        /// Kept in a field so the same delegate can be removed from ClickShibaInu.
        /// </summary>
        private readonly System.Action onDogAnimationEnd;

        public ShibaInu( GameObject gameObject, int clickCount ) : base( gameObject, clickCount )
        {
            onDogAnimationEnd = DogAnimationEnd;
        }

        public override void OnClick()
        {
            // CustomerSystem.ShibaInuAppear makes it valid again on each visit.
            if( IsValid == false ) { return; }
            IsValid = false;

            GameObject.SetActive( false );
            Core.GetSystem<TimeSystem>().SetRandomNextShibaInuTime();

            // AnimationUI raises ClickShibaInu on every frame the dog animation shows its end, so
            // the handler is registered for one run only.
            var mainManager = MonoInstance<MainManager>.GetInstance();
            mainManager.observerEvent.ClickShibaInu.Register( onDogAnimationEnd );
            mainManager.SetAnimationUIType( AnimationTypeUI.Dog );
        }

        private void DogAnimationEnd()
        {
            var mainManager = MonoInstance<MainManager>.GetInstance();
            mainManager.observerEvent.ClickShibaInu.Remove( onDogAnimationEnd );

            // Leaves the animation screen; both answers of the ad dialog return to the character
            // screen.
            mainManager.HideNowUI();
            MonoInstance<GameManager>.GetInstance().OpenRewardAds( AdmobManager.RewardType.CatMoney );
        }
    }
}
