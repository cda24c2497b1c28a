/*
 * The café's top bar: money, cat money, the level with its experience bar, the lottery tickets
 * with their refill countdown, the customer ad offer, and the buttons for the screens the bottom
 * bar does not open (options, lottery, achievements). The values are redrawn from the save data
 * whenever MainManager's observer events report a change, so the bar never polls.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SolroVio
{
    public class TopUI : IUserInterface
    {
        private Text moneyText;
        private Text catMoneyText;
        private Text levelText;
        private Image expBar;

        /// <summary>
        /// One icon per ticket, in child order; the first LotteryData.Count icons are shown.
        /// </summary>
        private Transform tickets;
        private Text lotteryTimeText;

        private Button optionButton;
        private Button lotteryButton;
        private Button achievementButton;
        private GameObject achievementMark;

        private Button adsButton;
        private Text adsTimeText;

        private Action onMoneyUpdate;
        private Action onExpUpdate;
        private Action onCatMoneyUpdate;
        private Action onShowAds;
        private Action onAdsCusAddStart;
        private Action onAdsCusAddEnd;

        public TopUI() { }

        public override void Initialize(GameObject canvas)
        {
            rootUI = canvas.transform.Find("TopUI").gameObject;
            Transform group = rootUI.transform.Find("UIGroup");

            moneyText = group.Find("Money/MoneyText").GetComponent<Text>();
            catMoneyText = group.Find("CatMoney/CatMoneyText").GetComponent<Text>();
            levelText = group.Find("Level/LevelText").GetComponent<Text>();
            expBar = group.Find("Level/ExpBar").GetComponent<Image>();

            lotteryButton = group.Find("Lottery").GetComponent<Button>();
            tickets = lotteryButton.transform.Find("Tickets");
            lotteryTimeText = lotteryButton.transform.Find("TimeText").GetComponent<Text>();

            optionButton = group.Find("OptionBtn").GetComponent<Button>();
            achievementButton = group.Find("AchievementBtn").GetComponent<Button>();
            achievementMark = achievementButton.transform.Find("Mark").gameObject;

            adsButton = group.Find("AdsBtn").GetComponent<Button>();
            adsTimeText = adsButton.transform.Find("TimeText").GetComponent<Text>();

            // 上方按鈕開啟下方選單沒有的介面
            optionButton.onClick.AddListener(() => OpenMenu(UIState.eOptionUI));
            achievementButton.onClick.AddListener(() => OpenMenu(UIState.eAchievement));
            lotteryButton.onClick.AddListener(() =>
            {
                // The lottery screen does not check the ticket count itself, so it opens only
                // while a ticket is left.
                if (MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.Count <= 0) return;
                OpenMenu(UIState.eLottery);
            });

            adsButton.onClick.AddListener(() =>
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                MonoInstance<GameManager>.GetInstance().OpenRewardAds(AdmobManager.RewardType.ClickCusAdd);
            });

            // The delegates are kept in fields so Release removes the same instances it
            // registered.
            onMoneyUpdate = UpdateMoney;
            onExpUpdate = UpdateLevel;
            onCatMoneyUpdate = UpdateCatMoney;
            onShowAds = ShowAdsButton;
            onAdsCusAddStart = StartAdsTime;
            onAdsCusAddEnd = HideAdsButton;

            ObserverEvent observerEvent = MonoInstance<MainManager>.GetInstance().observerEvent;
            observerEvent.MoneyUpdate.Register(onMoneyUpdate);
            observerEvent.PlayerExpUp.Register(onExpUpdate);
            observerEvent.PlayerLevelUp.Register(onExpUpdate);
            observerEvent.CatMoneyUpdate.Register(onCatMoneyUpdate);
            observerEvent.ShowAds.Register(onShowAds);
            observerEvent.AdsCusAddStart.Register(onAdsCusAddStart);
            observerEvent.AdsCusAddEnd.Register(onAdsCusAddEnd);

            UpdateMoney();
            UpdateCatMoney();
            UpdateLevel();
            SetAchievementCanReceiveMark(false);
            HideAdsButton();
            // The top bar stays on screen, so it is not hidden here.
        }

        public override void Release()
        {
            ObserverEvent observerEvent = MonoInstance<MainManager>.GetInstance().observerEvent;
            observerEvent.MoneyUpdate.Remove(onMoneyUpdate);
            observerEvent.PlayerExpUp.Remove(onExpUpdate);
            observerEvent.PlayerLevelUp.Remove(onExpUpdate);
            observerEvent.CatMoneyUpdate.Remove(onCatMoneyUpdate);
            observerEvent.ShowAds.Remove(onShowAds);
            observerEvent.AdsCusAddStart.Remove(onAdsCusAddStart);
            observerEvent.AdsCusAddEnd.Remove(onAdsCusAddEnd);
        }

        private void OpenMenu(UIState state)
        {
            MainManager mainManager = MonoInstance<MainManager>.GetInstance();
            // Like the bottom menu, the top buttons do nothing during a boss encounter or while the
            // carton or dog animation plays, since switching screens would cut those flows short.
            if (mainManager.bossAppear || mainManager.GetCurrentUIState() == UIState.eAnimationUI) return;
            mainManager.OpenUI(state);
        }

        private void UpdateMoney()
        {
            moneyText.text = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.Money.ToString();
        }

        private void UpdateCatMoney()
        {
            catMoneyText.text = MonoInstance<GameManager>.GetInstance().SaveSystem.itemData.CatMoney.ToString();
        }

        private void UpdateLevel()
        {
            PlayerData playerData = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData;
            levelText.text = string.Format(ConstData.LEVEL_TEXT, playerData.Level.ToString());
            expBar.fillAmount = (float)playerData.LevelExp / Preset<LevelPreset>.Find(playerData.Level).exp;
        }

        #region 抽獎
        public void UpdateTicketDisplay()
        {
            int count = MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.Count;
            for (int i = 0; i < tickets.childCount; i++)
            {
                tickets.GetChild(i).gameObject.SetActive(i < count);
            }
        }

        /// <summary>
        /// index is the ticket slot, counted from 0; LotteryUI passes the count left after a draw,
        /// which is the slot of the ticket just spent.
        /// </summary>
        public void SetTicketEnabled(int index, bool enabled)
        {
            tickets.GetChild(index).gameObject.SetActive(enabled);
        }

        public void UpdateLotteryText(string text)
        {
            lotteryTimeText.text = text;
        }
        #endregion

        #region 成就
        public void SetAchievementCanReceiveMark(bool canReceive)
        {
            achievementMark.SetActive(canReceive);
        }
        #endregion

        #region 廣告
        private void ShowAdsButton()
        {
            // The offer is open to a tap; its time only shows once the ad's rush is running.
            adsButton.gameObject.SetActive(true);
            adsButton.interactable = true;
            adsTimeText.gameObject.SetActive(false);
        }

        private void StartAdsTime()
        {
            adsButton.interactable = false;
            adsTimeText.gameObject.SetActive(true);
        }

        private void HideAdsButton()
        {
            adsButton.gameObject.SetActive(false);
        }

        public void UpdateAdsTimeText(float seconds)
        {
            adsTimeText.text = Mathf.CeilToInt(seconds).ToString();
        }
        #endregion
    }
}
