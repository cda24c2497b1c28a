/*
 * Builds one list entry per achievement preset under a scroll content and keeps a count of login
 * days in the save data. Initialize finds the UI, runs an offline login check, then instantiates
 * the entries and hides the root. Show refreshes every entry and reorders them so received ones
 * lead. On a new calendar day the login checks save the new login time, add to the day count,
 * refresh the top bar's claim mark and refresh the entries.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SolroVio
{
    public class AchievementUI : IUserInterface
    {
        private List<AchievementItem> items = new List<AchievementItem>();
        private GameObject elementPrefab;
        private Transform content;

        public override void Initialize(GameObject canvas)
        {
            rootUI = canvas.transform.Find("AchievementUI").gameObject;
            content = rootUI.transform.Find("UIGroup/ScrollRect/Content");
            elementPrefab = Resources.Load<GameObject>("Prefab/AchElement");
            CheckLoginTime(CheckLoginMode.Offline);
            LoadData(); // 在CheckLoginTime之後, 因為可能會+1
            SetBGCloseButton();
            Hide(false);
        }

        public override void Show(bool FadeIn = false, bool moveUp = false)
        {
            base.Show(FadeIn, moveUp);
            UpdateData();
            Sort();
        }

        private void LoadData()
        {
            // Preset IDs are taken as 1-based and contiguous: entry i uses ID i + 1, and its
            // object is named after that ID.
            for (int i = 0; i < Preset<AchievementPreset>.Length; i++)
            {
                int ID = i + 1;

                Transform element = UnityEngine.Object.Instantiate(elementPrefab).transform;
                element.SetParent(content);
                element.localScale = Vector3.one;

                element.gameObject.name = ID.ToString();

                items.Add(new AchievementItem(element, Preset<AchievementPreset>.Find(ID)));
            }
        }

        public void UpdateData()
        {
            for (int i = 0; i < items.Count; i++)
            {
                items[i].Update();
            }
        }

        public void Sort()
        {
            items.Sort((x, y) =>
            {
                // Received entries come first, then ascending ID; the factor 3 lets the received
                // difference outweigh a one-step ID comparison, e.g. x received with ID 5 against
                // y not received with ID 2 gives -3 + 1 = -2, so x sorts first.
                return y.IsReceived.CompareTo(x.IsReceived) * 3 + x.Preset.ID.CompareTo(y.Preset.ID);
            });

            for (int i = 0; i < items.Count; i++)
            {
                // Copies the list order into the hierarchy so the layout displays it.
                items[i].Transform.SetSiblingIndex(i);
            }
        }

        public void CheckAchievementItemAllReceived()
        {
            List<AchievementItem> list = items.FindAll(x => x.CheckComplete() && !x.IsReceived);
            Core.GetUI<TopUI>().SetAchievementCanReceiveMark(list.Count != 0);
        }

        public void CheckLoginTime(CheckLoginMode mode)
        {
            var gameManager = MonoInstance<GameManager>.GetInstance();
            DateTime PreviousLoginTime = gameManager.SaveSystem.PreviousLoginTime;
            DateTime Now = DateTime.Now;

            // A clock set earlier than the saved time leaves both the saved time and the count
            // unchanged.
            if ((Now - PreviousLoginTime).Ticks < 0)
            {
                return;
            }

            int deltaYear = Now.Year - PreviousLoginTime.Year;
            int deltaMon = Now.Month - PreviousLoginTime.Month;
            int deltaDay = Now.Day - PreviousLoginTime.Day;

            // Since now is not earlier here, this passes exactly for a later calendar date, e.g.
            // Jan 31 to Feb 1 through the month difference; the same date adds nothing.
            if (deltaYear > 0 || deltaMon > 0 || deltaDay > 0)
            {
                gameManager.SaveSystem.SavePreviousLoginTime();

                int addNum = 1;
                switch (mode)
                {
                    case CheckLoginMode.Online:
                        // Online mode rounds elapsed days up, e.g. 30 hours gives 1.25 and adds 2;
                        // offline mode adds 1.
                        float deltaDayT = (Now - PreviousLoginTime).Ticks / (float)TimeSpan.TicksPerDay;
                        addNum = Mathf.CeilToInt(deltaDayT);
                        break;

                    case CheckLoginMode.Offline:
                    default:
                        addNum = 1;
                        break;
                }

                gameManager.SaveSystem.CumulativeLoginDays += addNum;
                gameManager.SaveSystem.SaveCumulativeLoginDays();

                CheckAchievementItemAllReceived();
                UpdateData();
            }
        }

        // 使用系統時間偵測累積登入
        public void CheckLoginTime_OffLine()
        {
            // Compares only the day of the month, so the 5th of one month and the 5th of the next
            // count as the same day, and a clock moved back to another day still adds one.
            var gameManager = MonoInstance<GameManager>.GetInstance();
            DateTime PreviousLoginTime = gameManager.SaveSystem.PreviousLoginTime;
            DateTime Now = DateTime.Now;

            if (PreviousLoginTime.Day != Now.Day)
            {
                gameManager.SaveSystem.SavePreviousLoginTime();

                gameManager.SaveSystem.CumulativeLoginDays++;
                gameManager.SaveSystem.SaveCumulativeLoginDays();

                CheckAchievementItemAllReceived();
                UpdateData();
            }
        }

    }
}
