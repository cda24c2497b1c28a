/*
 * Holds the BlockRaycastUI root, hidden at start; once shown, Update hides it on the first visible
 * frame in which GameManager no longer reports loading.
 */
using UnityEngine;

namespace SolroVio
{
    public class BlockRaycastUI : IUserInterface
    {
        public override void Initialize(GameObject canvas)
        {
            rootUI = canvas.transform.Find("BlockRaycastUI").gameObject;
            Hide(false);
        }

        public override void Release()
        {
        }

        public override void Update()
        {
            if (!IsVisible()) return;

            if (!MonoInstance<GameManager>.GetInstance().IsLoading())
            {
                Hide(false);
            }
        }

    }
}
