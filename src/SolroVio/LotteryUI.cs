/*
 * Runs the lottery screen: a timer refills scratch tickets every 300 seconds, and each ticket
 * button spends one ticket to draw a weighted random reward. Update drives UpdateData every frame
 * until the saved count reaches six. TicketButtonEvent spends a ticket, restarts the timer when
 * the count leaves six, and locks input during a grow-then-shrink tween that reveals the reward
 * before a dialog grants it. The ticket count and the next refill time live in the shared save
 * data, and the top bar is told of every change.
 */
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.Events;

namespace SolroVio
{
    public class LotteryUI : IUserInterface
    {
        private Transform ticketsGroup;

        /// <summary>
        /// Ticket buttons in child order under UIGroup/Tickets; the list is rebuilt on each
        /// Initialize.
        /// </summary>
        private List<Button> tickets = new List<Button>();

        public override void Initialize(GameObject setRootUI)
        {
            base.Initialize(setRootUI);
            rootUI = setRootUI.transform.Find("LotteryUI").gameObject;
            ticketsGroup = rootUI.transform.Find("UIGroup/Tickets");
            tickets = new List<Button>();
            for (int i = 0; i < ticketsGroup.childCount; i++)
            {
                // Copied on each iteration so every lambda keeps its own index instead of reading
                // the shared loop variable after the loop ends.
                var index = i;
                tickets.Add(ticketsGroup.GetChild(i).GetComponent<Button>());
                tickets[index].onClick.AddListener(() => TicketButtonEvent(tickets[index]));
            }
            SetBGCloseButton();
            // The screen stays hidden until it is opened.
            Hide(false);
        }

        public override void Update()
        {
            base.Update();
            // Refilling pauses at six or more tickets, so CompleteTime goes stale while the count
            // is full; TicketButtonEvent restarts it when the count drops from six.
            if (MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.Count >= 6) return;
            UpdateData();
        }

        public void UpdateData()
        {
            int min, sec;
            // When the timer is overdue, this grants the expired period plus every further whole
            // 300-second period. For example, 700 s late gives addCount = 2 and adds 3 tickets; the
            // timer restarts from now, so the leftover 100 s is dropped.
            if (DateTime.Now > MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.CompleteTime)
            {
                TimeSpan timeSpan = DateTime.Now - MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.CompleteTime;
                double totalSecond = Math.Abs(timeSpan.TotalSeconds);
                int addCount = (int)Math.Floor(totalSecond / ConstData.LOTTERY_TICKET_TIME);
                MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.CompleteTime = DateTime.Now.AddSeconds(ConstData.LOTTERY_TICKET_TIME);
                MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.AddCount(addCount + 1);
                MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.Save();
                Core.GetUI<TopUI>().UpdateTicketDisplay();
                RefreshCompleteTime();
                // The countdown reads 00 : 00 on the frame a refill lands.
                min = 0;
                sec = 0;
            }
            else
            {
                // Minutes and Seconds are span components, so a remaining 300 s displays as 05 :
                // 00.
                TimeSpan timeSpan = MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.CompleteTime - DateTime.Now;
                min = timeSpan.Minutes;
                sec = timeSpan.Seconds;
            }
            
            string outText = string.Format("Next : {0} : {1}", min.ToString("00"), sec.ToString("00"));
            Core.GetUI<TopUI>().UpdateLotteryText(outText);
        }

        private void RefreshCompleteTime()
        {
            MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.CompleteTime = DateTime.Now.AddSeconds(ConstData.LOTTERY_TICKET_TIME);
            MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.Save();
        }

        private void TicketButtonEvent(Button ticketButton)
        {
            Singleton<AudioController>.Instance.PlayOneShot("SE12");
            var chance = Tools.GetRandom(1, 101);
            // Leaving the full state restarts the timer; otherwise the stale CompleteTime would
            // make the next Update grant tickets for the whole time spent full.
            if (MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.Count == 6)
            {
                RefreshCompleteTime();
            }
            // The ticket is spent and saved before the reveal starts, so it is gone even if the
            // reward dialog is never confirmed.
            MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.AddCount(-1);
            MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.Save();
            int count = MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.Count;
            Core.GetUI<TopUI>().SetTicketEnabled(count, false);
            // Locks the tickets, the bottom menu and the background close button so no second draw
            // or screen change starts during the tweens; the shrink callback unlocks all three.
            SetButtonsInteractable(false);
            Core.GetUI<BottomUI>().EnableMenuButton(false);
            SetBGCloseButtonInteractable(false);
            RectTransform buttonRectTrans = ticketButton.image.rectTransform;
            buttonRectTrans.DOScale(new Vector3(1.8f, 1.8f), 0.2f).OnComplete(() =>
            {
                RewardType reward = RewardType.Null;
                int previousSum = 0;
                int sum = 0;
                // Walks the cumulative weights and picks the entry whose range (previousSum, sum]
                // holds chance. With weights 50, 30, 20 and chance 65, i = 0 gives sum 50 (a
                // miss), then i = 1 gives sum 80 and picks (RewardType)2. If chance is above the
                // weight total, reward stays RewardType.Null.
                for (int i = 0; i < ConstData.LOTTERY_REWARD_CHANCE.Length; ++i)
                {
                    sum += ConstData.LOTTERY_REWARD_CHANCE[i];
                    if (chance > previousSum && chance <= sum)
                    {
                        reward = (RewardType)(i + 1);
                        break;
                    }
                    previousSum = sum;
                }
                // The ticket sprite is kept so the shrink callback can put it back after the
                // reward image has been shown.
                Sprite originSprite = ticketButton.image.sprite;
                var sprite = MonoInstance<MainManager>.GetInstance().Factory.GetRewardSprite(reward, ticketButton.image);
                ticketButton.image.sprite = sprite;
                ticketButton.image.SetNativeSize();
                buttonRectTrans.DOScale(new Vector3(1f, 1f), 0.7f).OnComplete
                (
                    () =>
                    {
                        ticketButton.image.sprite = originSprite;
                        ticketButton.image.SetNativeSize();
                        MonoInstance<MainManager>.GetInstance().OpenUI(UIState.eCharacterUI);
                        SetButtonsInteractable(true);
                        Core.GetUI<BottomUI>().EnableMenuButton(true);
                        SetBGCloseButtonInteractable(true);
                        // Play SE
                        Singleton<AudioController>.Instance.PlayOneShot("SE06");
                        // Always 1 here, so the " x n" suffix below is never added.
                        int rewardCount = 1;
                        string setText = Preset<SystemPreset>.Find(69).text;
                        var name = MonoInstance<MainManager>.GetInstance().Factory.GetRewardName(reward);
                        name = rewardCount > 1 ? name + " x " + rewardCount.ToString() : name;
                        string outText = string.Format(Preset<SystemPreset>.Find(67).text, name);
                        MonoInstance<GameManager>.GetInstance().OpenDialog3Button(outText, () =>
                        {
                            Singleton<AudioController>.Instance.PlayOneShot("SE12");
                            // The reward is granted only inside this dialog callback.
                            MonoInstance<MainManager>.GetInstance().GetReward(reward, rewardCount);
                        }, setText);
                    }
                );
            });
        }

        private void SetButtonsInteractable(bool interactable)
        {
            for (int i = 0; i < tickets.Count; i++)
            {
                tickets[i].interactable = interactable;
            }
        }
    }
}
