// Stand-in for the ad network: AdMob's rewarded videos are a service and are not rebuilt here.
// Showing an ad is plain: an ad is always ready, and one counts as watched at once. The rewards
// the game gives for a watched ad are the game's own and are all here.
using UnityEngine;

namespace SolroVio {
    /// <summary>
    /// Rewarded ads, added to the game manager object by GameManager.InitData and reached through
    /// GameManager.OpenRewardAds and GetAdsIsLoaded.
    /// </summary>
    public class AdmobManager : MonoBehaviour {

        public enum RewardType {
            ClickCusAdd,    // 貓廣告: the customer rush
            CatMoney,       // 柴犬廣告: cat money from the shiba inu
            Training        // 訓練廣告: finishes the running training
        }

        /// <summary>
        /// Cat money for the shiba inu's ad.
        /// </summary>
        private const int ADS_CAT_MONEY = 1;

        /// <summary>
        /// True while an ad plays; the café timers wait on it.
        /// </summary>
        public bool isAdmobing { get; private set; }

        /// <summary>
        /// 影片是否讀取完成 (the stand-in always has one)
        /// </summary>
        public bool GetAdsIsLoaded() {
            return true;
        }

        /// <summary>
        /// Shows an ad and gives its reward once it has been watched. After the remove-ads
        /// purchase (playerData.IsHasAds false) no ad is shown and the reward is given at once.
        /// </summary>
        public void ShowAds(RewardType rewardType) {
            var saveSystem = MonoInstance<GameManager>.GetInstance().SaveSystem;

            if (saveSystem.playerData.IsHasAds) {
                Debug.Log("Ad: " + rewardType + " watched");
            }

            GiveReward(rewardType);
        }

        private void GiveReward(RewardType rewardType) {
            switch (rewardType) {
                case RewardType.ClickCusAdd:
                    CatCafeAnalytics.Admob2Event();
                    MonoInstance<MainManager>.GetInstance().observerEvent.AdsCusAddStart.Notify();
                    break;

                case RewardType.CatMoney:
                    CatCafeAnalytics.AdmobEvent();
                    MonoInstance<GameManager>.GetInstance().SaveSystem.AddCatMoney(ADS_CAT_MONEY);
                    break;

                case RewardType.Training:
                    CatCafeAnalytics.Admob3Event();
                    MonoInstance<MainManager>.GetInstance().observerEvent.AdsTraining.Notify();
                    break;
            }
        }
    }
}
