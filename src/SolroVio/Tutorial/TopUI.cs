/*
 * The tutorial scene's top bar: money, cat money, the level with its experience bar, and the lottery
 * tickets with their refill countdown, laid out as the café's top bar. The values are redrawn from
 * the save data whenever TutorialManager's observer events report a change. The lottery button only
 * opens the lottery screen while the tutorial has wired it, and a tutorial mask can highlight the
 * money, level or lottery display.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SolroVio.Tutorial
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
        private Button lotteryButton;
        private UnityAction openLottery;

        /// <summary>
        /// The highlighted display is moved just above the mask; its old sibling index is kept so
        /// clearing the mask puts it back.
        /// </summary>
        private GameObject tutorialMask;
        private Transform maskedTarget;
        private int maskedTargetIndex;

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

            tutorialMask = group.Find("TutorialMask").gameObject;
            tutorialMask.SetActive(false);

            openLottery = () => MonoInstance<TutorialManager>.GetInstance().OpenUI(UIState.eLottery);

            ObserverEvent observerEvent = MonoInstance<TutorialManager>.GetInstance().observerEvent;
            observerEvent.MoneyUpdate.Register(UpdateMoney);
            observerEvent.PlayerExpUp.Register(UpdateLevel);
            observerEvent.PlayerLevelUp.Register(UpdateLevel);
            observerEvent.CatMoneyUpdate.Register(UpdateCatMoney);

            UpdateMoney();
            UpdateCatMoney();
            UpdateLevel();
            // The top bar stays on screen, so it is not hidden here.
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
        /// index is the ticket slot, counted from 0; the callers pass the count left after a draw,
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

        /// <summary>
        /// Day 1 wires the lottery button to open the lottery screen; until then it does nothing.
        /// </summary>
        public void InitializeLotteryUIButton()
        {
            lotteryButton.onClick.AddListener(openLottery);
        }

        public void UninitializeLotteryUIButton()
        {
            lotteryButton.onClick.RemoveListener(openLottery);
        }
        #endregion

        #region 教學
        /// <summary>
        /// Shows the mask with the target display drawn over it; (false, Null) hides the mask.
        /// </summary>
        public void SetTutorialMask(bool active, TopUITutorial target)
        {
            // The display highlighted before goes back to its place first.
            if (maskedTarget != null)
            {
                maskedTarget.SetSiblingIndex(maskedTargetIndex);
                maskedTarget = null;
            }

            tutorialMask.SetActive(active);
            if (!active || target == TopUITutorial.Null) return;

            maskedTarget = tutorialMask.transform.parent.Find(target.ToString());
            maskedTargetIndex = maskedTarget.GetSiblingIndex();
            maskedTarget.SetSiblingIndex(tutorialMask.transform.GetSiblingIndex() + 1);
        }
        #endregion
    }
}
