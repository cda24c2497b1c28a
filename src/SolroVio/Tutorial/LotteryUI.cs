/*
 * Lottery panel whose ticket buttons are the children of UIGroup/Tickets. Update refills tickets
 * over time until the saved count reaches 6. A draw spends one ticket, rolls a reward from a
 * cumulative chance table, plays a grow-and-shrink reveal with input locked, and then opens a
 * dialog that grants the reward. Initialize must run before InitializeLotteryButtons, because it
 * looks up the ticket group.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// 抽籤介面。
/// </summary>
namespace SolroVio.Tutorial
{
    /// <summary>
    /// 抽籤介面。
    /// </summary>
    public class LotteryUI : IUserInterface
    {
        /// <summary>
        /// 抽籤組。
        /// </summary>
        private Transform ticketsGroup;

        private List<Button> tickets = new List<Button>();

        public LotteryUI()
        {
        }

        #region 初始化
        /// <summary>
        /// 初始化抽籤按鈕。
        /// </summary>
        public void InitializeLotteryButtons(UnityAction<Button> buttonEvent)
        {
            // The list is rebuilt, but listeners stay on the buttons, so a second call adds a
            // second listener to each ticket.
            tickets = new List<Button>();

            for (int i = 0; i < ticketsGroup.childCount; i++)
            {
                // The index is copied on each pass so every lambda keeps its own button and not
                // the loop variable's final value.
                int index = i;
                tickets.Add(ticketsGroup.GetChild(i).GetComponent<Button>());

                tickets[index].onClick.AddListener(() =>
                {
                    buttonEvent(tickets[index]);
                });
            }
        }

        /// <summary>
        /// 設定UI物件。
        /// </summary>
        /// <param name="setRootUI">根物件。</param>
        public override void Initialize(GameObject setRootUI)
        {
            base.Initialize(setRootUI);

            // This replaces the rootUI that base.Initialize set with the "LotteryUI" child.
            rootUI = setRootUI.transform.Find("LotteryUI").gameObject;

            ticketsGroup = rootUI.transform.Find("UIGroup/Tickets");

            Hide();
        }

        #endregion

        #region 抽籤

        public override void Update()
        {
            base.Update();
            // At 6 tickets the timer is paused and the countdown text is no longer updated.
            if (MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.Count == 6)
            {
                return;
            }

            UpdateData();
        }

        public void UpdateData()
        {
            int min = 0;
            float sec = 0;
            // When CompleteTime has passed, one ticket is due plus one for each whole interval
            // since then: 1500 seconds late with a hypothetical 600-second interval gives
            // floor(2.5) + 1 = 3 tickets.
            if (DateTime.Now > MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.CompleteTime)
            {
                TimeSpan timeSpan = DateTime.Now - MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.CompleteTime;
                double totalSecond = Math.Abs(timeSpan.TotalSeconds);
                int add_count = (int)Math.Floor(totalSecond / ConstData.LOTTERY_TICKET_TIME);

                // The next ticket is scheduled one full interval from now, not from the old due
                // time.
                MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.CompleteTime = DateTime.Now.AddSeconds(ConstData.LOTTERY_TICKET_TIME);
                MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.AddCount(add_count + 1);
                MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.Save();

                Core.GetUI<TopUI>().UpdateTicketDisplay();
                RefreshCompleteTime();
            }
            else
            {
                TimeSpan timeSpan = MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.CompleteTime - DateTime.Now;
                // Only the minutes and seconds components are shown, so any hours are dropped; in
                // the overdue branch both stay 0.
                min = timeSpan.Minutes;
                sec = timeSpan.Seconds;
            }

            string strTime = string.Format("Next : {0} : {1}", min.ToString("00"), sec.ToString("00"));
            Core.GetUI<TopUI>().UpdateLotteryText(strTime);
        }

        public void RefreshCompleteTime()
        {
            MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.CompleteTime = DateTime.Now.AddSeconds(ConstData.LOTTERY_TICKET_TIME);
            MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.Save();
        }

        /// <summary>
        /// 按鈕點下去的事件。
        /// </summary>
        /// <param name="ticketButton">抽籤按鈕</param>
        private void TicketButtonEvent(Button ticketButton)
        {
            Singleton<AudioController>.Instance.PlayOneShot("SE12");
            // The chance is rolled before the ticket is spent and before the animation starts.
            int chance = Tools.GetRandom(1, 101);
            // While the count sat at 6 the timer was paused and CompleteTime went stale;
            // restarting it here stops UpdateData from granting back-dated tickets once the count
            // drops.
            if (MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.Count == 6)
            {
                RefreshCompleteTime();
            }
            // 更新籤數資料，以及更新UI上籤數的數字
            MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.AddCount(-1);
            MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.Save();

            int remainCount = MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.Count;
            Core.GetUI<TopUI>().SetTicketEnabled(remainCount, false);

            // Tickets, the menu and the BG close button are locked for the animation and unlocked
            // in the final completion callback.
            SetButtonsInteractable(false);
            Core.GetUI<BottomUI>().EnableMenuButton(false);
            SetBGCloseButtonInteractable(false);

            // 縮放動作
            RectTransform buttonRectTrans = ticketButton.image.rectTransform;
            buttonRectTrans.DOScale(new Vector3(1.8f, 1.8f), 0.2f).OnComplete(() =>
            {
                // 抽到的东西
                RewardType reward = RewardType.Null;

                // 從setting檔案中取得機率設定。
                int totalPossibility = 0;
                int localPossibility = 0;
                // The chance falls into one band of the running total: with a table of 50, 30 and
                // 20, a chance of 65 lands in (50, 80], i is 1, and the reward is enum value 2. A
                // chance above the table's total leaves the reward as Null.
                for (int i = 0; i < ConstData.LOTTERY_REWARD_CHANCE.Length; i++)
                {
                    totalPossibility += ConstData.LOTTERY_REWARD_CHANCE[i];

                    if (chance > localPossibility
                    && chance <= totalPossibility)
                    {
                        reward = (RewardType)(i + 1);
                        break;
                    }

                    localPossibility = totalPossibility;
                }

                // 已執行抽取動作，變換抽到的籤的圖示
                Sprite originSprite = ticketButton.image.sprite;
                Sprite rewardSprite = MonoInstance<TutorialManager>.GetInstance().Factory.GetRewardSprite(reward, ticketButton.image);
                ticketButton.image.sprite = rewardSprite;
                // The image is resized to the reward sprite's native size.
                ticketButton.image.SetNativeSize();

                // 縮小動作
                buttonRectTrans.DOScale(new Vector3(1f, 1f), 0.7f).OnComplete(() =>
                {
                    //恢復原本的尺寸與圖
                    ticketButton.image.sprite = originSprite;
                    ticketButton.image.SetNativeSize();

                    // Restoring the sprite, reopening the character UI and unlocking input all
                    // happen only after the shrink finishes.
                    MonoInstance<TutorialManager>.GetInstance().OpenUI(UIState.eCharacterUI);
                    SetButtonsInteractable(true);
                    Core.GetUI<BottomUI>().EnableMenuButton(true);
                    SetBGCloseButtonInteractable(true);
                    //文案
                    string confirmBtnText = Preset<SystemPreset>.Find(69).text;

                    //這邊直接設定1個獎勵
                    int rewardCount = 1;

                    Singleton<AudioController>.Instance.PlayOneShot("SE06");

                    string rewardsNames = MonoInstance<TutorialManager>.GetInstance().Factory.GetRewardName(reward);

                    // With rewardCount fixed at 1, the name is used without the "x N" suffix.
                    rewardsNames = (rewardCount > 1) ? string.Format("{0} x {1}", rewardsNames, rewardCount.ToString()) : rewardsNames;
                    string content = string.Format(Preset<SystemPreset>.Find(67).text, rewardsNames);

                    MonoInstance<GameManager>.GetInstance().OpenDialog3Button(content, () =>
                    {
                        Singleton<AudioController>.Instance.PlayOneShot("SE12");

                        //領取獎勵
                        MonoInstance<TutorialManager>.GetInstance().GetReward(reward, rewardCount);
                    }, confirmBtnText);
                });
            });
        }

        /// <summary>
        /// 設置按鈕是否功能正常。
        /// </summary>
        /// <param name="interactable">按鈕功能。</param>
        public void SetButtonsInteractable(bool interactable)
        {
            // Does nothing before InitializeLotteryButtons has filled the list.
            for (int i = 0; i < tickets.Count; i++)
            {
                tickets[i].interactable = interactable;
            }
        }

        public void SetBGCloseButtonInteractable(bool interactable)
        {
            // Exposes the protected base method publicly so other classes can lock the BG close
            // button.
            base.SetBGCloseButtonInteractable(interactable);
        }

        #endregion
    }
}
