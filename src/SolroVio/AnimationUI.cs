/*
 * Plays either the cat (Clerk) or the dog animation and reacts once the active animator reaches
 * its End state. SetAnimationType picks which child is active and which check Update runs, so it
 * should be called before showing. While visible, Update polls the chosen animator every frame;
 * the cat path adds customers and returns to the character screen, the dog path raises the
 * ClickShibaInu event.
 */
using DG.Tweening;
using UnityEngine;

namespace SolroVio
{
    public class AnimationUI : IUserInterface
    {
        private Animator catAnim;
        private Animator dogAnim;

        private AnimationTypeUI type;

        public override void Initialize(GameObject canvas)
        {
            rootUI = canvas.transform.Find("AnimationUI").gameObject;
            catAnim = rootUI.transform.Find("Clerk").GetComponent<Animator>();
            dogAnim = rootUI.transform.Find("Dog").GetComponent<Animator>();
            Hide(false);
        }

        public void SetAnimationType(AnimationTypeUI setType)
        {
            type = setType;

            switch (type)
            {
                case AnimationTypeUI.Cat:
                    catAnim.gameObject.SetActive(true);
                    dogAnim.gameObject.SetActive(false);
                    break;

                case AnimationTypeUI.Dog:
                    catAnim.gameObject.SetActive(false);
                    dogAnim.gameObject.SetActive(true);
                    break;
            }
        }

        public override void Update()
        {
            if (!IsVisible()) return;

            switch (type)
            {
                case AnimationTypeUI.Cat:
                    CatAnimUpdate();
                    break;

                case AnimationTypeUI.Dog:
                    DogAnimUpdate();
                    break;
            }
        }

        private void CatAnimUpdate()
        {
            if (catAnim.GetCurrentAnimatorStateInfo(0).IsName("End"))
            {
                var customerSystem = Core.GetSystem<CustomerSystem>();

                // Fills the gap to the offline customer limit, clamped to
                // 0..CARTON_OPEN_CUSTOMER_COUNT; a current count above the limit gives a negative
                // gap that clamps to 0.
                int count = Core.GetUI<ClickObjectUI>().MaxCustomerCount_OffLine - customerSystem.GetCurrentCustomerCount();
                count = Mathf.Clamp(count, 0, ConstData.CARTON_OPEN_CUSTOMER_COUNT);

                for (int i = 0; i < count; i++)
                {
                    customerSystem.AddRandomIDCustomer();
                }

                // Re-enables the bottom menu's raycasts and the click-object canvas before handing
                // over to the character UI.
                Core.GetUI<BottomUI>().EnableMenuButton(true);
                MonoInstance<MainManager>.GetInstance().OpenUI(UIState.eCharacterUI);
                Core.GetUI<ClickObjectUI>().SetActiveCanvasRoot(true);
            }
        }

        private void DogAnimUpdate()
        {
            if (dogAnim.GetCurrentAnimatorStateInfo(0).IsName("End"))
            {
                MonoInstance<MainManager>.GetInstance().observerEvent.ClickShibaInu.Notify();
            }
        }

    }
}
