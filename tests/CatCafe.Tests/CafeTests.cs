// The café floor, driven as a player would: customers tapped for money and experience and kept across a restart,
// customers gathered while away, the add-customer button, level-up, the carton, the shiba inu and its ad, the ad
// and signboard rushes, Escape and pause/resume; then the rules they rest on (caps, timers, what is saved when).
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using SolroVio;
using Stubs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace CatCafe.Tests {

    /// <summary>
    /// Each test opens a café with Game.InCafe and drives it by taps, key presses, waits and
    /// pauses. Results come from the live save, the screen texts and the game's log. What reaches
    /// disk is read back from the ES3 file directly or through a restart.
    /// </summary>
    public class CafeTests {

        /// <summary>
        /// A customer's object is named by its customer ID, two levels above its Raycast child; the
        /// wildcard matches any customer.
        /// </summary>
        const string AnyCustomer = "SpriteCanvas/*/Image/Raycast";
        const string Carton = "SpriteCanvas/Carton/Body/Raycast";
        const string Dog = "SpriteCanvas/ShibaInu/Body/Raycast";
        const string AddCustomer = "UICanvas/BottomUI/BG/AddCustomer/Button";
        const string AdsBtn = "UserCanvas/TopUI/UIGroup/AdsBtn";
        const string UseKanban = "UICanvas/ShopUI/UIGroup/Items/Kanban/UseBtn";
        const string Dialog2 = "GameManager/SystemUI/Dialog2Button/";
        const string Dialog3 = "GameManager/SystemUI/Dialog3Button/";
        /// <summary>
        /// The ES3 file the game writes. Tests load keys from it directly to tell what has reached
        /// disk from what is only in memory.
        /// </summary>
        const string SaveFile = "CatCafePlusData0.es3";

        /// <summary>
        /// Each property looks the system or UI up again on every read, so it stays valid after a
        /// restart replaces them.
        /// </summary>
        static CustomerSystem Floor { get { return Core.GetSystem<CustomerSystem>(); } }

        static int Count { get { return Floor.GetCurrentCustomerCount(); } }

        /// <summary>
        /// The cap on customers gathered while away; rushes also stop at this count.
        /// </summary>
        static int OfflineMax { get { return Core.GetUI<ClickObjectUI>().MaxCustomerCount_OffLine; } }

        /// <summary>The IDs of the customers on the floor, sorted.</summary>
        static List<int> IDs() {
            // Each floor entry is cast to Customer to read its ID. Sorting makes two floors equal
            // whenever they hold the same IDs, whatever the order.
            return Floor.GetCurrentCustomers().Select(c => ((Customer)c).ID).OrderBy(id => id).ToList();
        }

        /// <summary>Runs until the customer timer brings someone: its next one is then at least 3 s away.</summary>
        static void WaitForArrival(Game game) {
            int before = Count;
            // If no one comes within 8 s, WaitFor ends the wait.
            game.WaitFor(() => Count > before, 8f);
        }

        static void TapTimes(Game game, string path, int times) {
            for (int i = 0; i < times; i++) game.Tap(path);
        }

        /// <summary>Quits, moves the saved time the café was left back by the minutes away, and opens the café again.</summary>
        static void ReopenAfter(Game game, double minutes) {
            // The callback shifts the saved leave time back by the minutes away plus 5 s before
            // the café reopens. For 3 minutes the gap becomes 3:05, so all three whole minutes
            // count. If the key is missing, DateTime.Now is the base.
            game.RestartInCafe(0.1f, () => ES3.Save("OffLineDateTime", ES3.Load("OffLineDateTime", SaveFile, DateTime.Now).AddMinutes(-minutes).AddSeconds(-5)));
        }

        // ---- jobs

        [Fact]
        public void Customers_ATappedOnePaysMoneyAndExpAndLeaves_TheOthersAreBackAfterARestart() {
            using (Game game = Game.InCafe()) {
                // Two customers are needed so that one stays on the floor after the tap.
                game.WaitFor(() => Count >= 2, 16f);
                GameObject target = Program.Find(AnyCustomer);
                // The tapped customer's ID comes from the object name two levels above its Raycast
                // child.
                int id = int.Parse(target.transform.parent.parent.name);
                CustomerPreset preset = Preset<CustomerPreset>.Find(id);

                game.Tap(AnyCustomer);
                // A fresh game starts with no money and exp, so after one tap the totals equal
                // that customer's preset pay.
                Assert.Equal(preset.money, game.Save.playerData.Money);
                Assert.Equal(preset.exp, game.Save.playerData.LevelExp);
                Assert.Equal(preset.money.ToString(), game.Text("UserCanvas/TopUI/UIGroup/Money/MoneyText"));
                // ClickCountData counts from 0, so customer ID n is at n - 1.
                Assert.Equal(1, game.Save.ClickCountData[id - 1].ClickCount);
                game.Wait(1f);
                // The paid customer's object is inactive within 1 s.
                Assert.False(target.transform.parent.parent.gameObject.activeSelf);

                List<int> staying = IDs();
                game.RestartInCafe(0.1f);
                Assert.Equal(preset.money, game.Save.playerData.Money);
                Assert.Equal(preset.exp, game.Save.playerData.LevelExp);
                // After the restart the remaining customers are the same IDs, and each one's
                // object is active again.
                Assert.Equal(staying, IDs());
                Assert.Equal(staying.Count, Floor.GetCurrentCustomers().Count(c => c.GameObject.activeInHierarchy));
                Assert.Equal(1, game.Save.ClickCountData[id - 1].ClickCount);
            }
        }

        [Fact]
        public void OfflineCustomers_EachMinuteAwayBringsOneCustomer() {
            using (Game game = Game.InCafe()) {
                int before = Count;
                ReopenAfter(game, 3);
                // One customer per whole minute away: 3 minutes bring 3.
                Assert.Equal(before + 3, Count);
            }
        }

        [Fact]
        public void AddCustomerButton_TenTapsFillTheGaugeAndBringOneCustomer() {
            using (Game game = Game.InCafe()) {
                // The timer's next arrival is at least 3 s away after this, so it cannot change
                // the count during the taps.
                WaitForArrival(game);
                int before = Count;
                TapTimes(game, AddCustomer, 9);
                Assert.Equal(before, Count);
                // Each tap adds a tenth to the gauge; the comparison allows 3 decimal places.
                Assert.Equal(0.9f, Engine.FindExisting("UICanvas/BottomUI/BG/AddCustomer/Value").GetComponent<Image>().fillAmount, 3);
                game.Tap(AddCustomer);
                Assert.Equal(before + 1, Count);
                // The tenth tap brings the customer and empties the gauge.
                Assert.Equal(0f, Engine.FindExisting("UICanvas/BottomUI/BG/AddCustomer/Value").GetComponent<Image>().fillAmount);
            }
        }

        [Fact]
        public void LevelUp_EnoughExpRaisesTheLevelWithDialogAndBanner_AndItsStoryPlays() {
            using (Game game = Game.InCafe()) {
                game.Save.playerData.Level = 4;
                game.Save.playerData.SaveLevel();
                // The exp is one short of level 4's requirement, so any customer's exp raises the
                // level.
                game.Save.playerData.LevelExp = Preset<LevelPreset>.Find(4).exp - 1;
                game.Save.playerData.SaveExp();
                game.RestartInCafe(0.1f);
                game.WaitFor(() => Count >= 1, 8f);

                game.Tap(AnyCustomer);
                Assert.Equal(5, game.Save.playerData.Level);
                // The level-up sends one analytics event naming the new level.
                Assert.Equal(1, game.Logged("analytics: 等級上升_到達等級5"));
                Assert.True(game.Active(Dialog3));
                // The dialog title is system text 72 with the new level put into it.
                Assert.Equal(string.Format(Game.SystemText(72), 5), game.Text(Dialog3 + "Window/TitleText"));
                Assert.True(game.Active("UICanvas/LevelUpMsgUI"));
                Assert.Equal("Lv.5", game.Text("UICanvas/LevelUpMsgUI/UIGroup/LevelText"));
                Assert.Equal("Lv.5", game.Text("UserCanvas/TopUI/UIGroup/Level/LevelText"));
                // The banner is gone within 2.5 s, while the dialog stays.
                game.Wait(2.5f);
                Assert.False(game.Active("UICanvas/LevelUpMsgUI"));

                // The dialog's first button plays the level story: the scene turns to AvgScene and
                // then back to MainScene.
                game.Tap(Dialog3 + "Window/Button1");
                game.WaitFor(() => game.Scene == "AvgScene", 2f);
                game.WaitFor(() => game.Scene == "MainScene", 5f);
                Assert.Equal(1, game.Logged("story: LvEvent5"));
                game.RestartInCafe(0.1f);
                Assert.Equal(5, game.Save.playerData.Level);
            }
        }

        [Fact]
        public void Carton_TenTapsOpenIt_TheCatAnimationThenBringsFiveCustomers() {
            using (Game game = Game.InCafe()) {
                Assert.True(game.Active("SpriteCanvas/Carton"));   // the first carton is there from the start
                WaitForArrival(game);
                int before = Count;

                TapTimes(game, Carton, 9);
                // Nine taps leave the carton closed; only the tenth opens it.
                Assert.True(game.Active("SpriteCanvas/Carton"));
                game.Tap(Carton);
                Assert.False(Engine.FindExisting("SpriteCanvas/Carton").activeSelf);
                Assert.True(game.Active("UICanvas/AnimationUI/Clerk"));
                Assert.False(game.Active("SpriteCanvas"));
                // During the cat animation the floor canvas is off and the bottom bar takes no
                // taps.
                Assert.False(Engine.FindExisting("UICanvas/BottomUI").GetComponent<CanvasGroup>().blocksRaycasts);

                game.Wait(2.2f);
                // Once the 2.2 s animation ends, CARTON_OPEN_CUSTOMER_COUNT customers have come,
                // the floor is back and the bottom bar takes taps again.
                Assert.Equal(before + ConstData.CARTON_OPEN_CUSTOMER_COUNT, Count);
                Assert.False(game.Active("UICanvas/AnimationUI"));
                Assert.True(game.Active("SpriteCanvas"));
                Assert.True(Engine.FindExisting("UICanvas/BottomUI").GetComponent<CanvasGroup>().blocksRaycasts);
            }
        }

        [Fact]
        public void ShibaInu_TheTappedDogRunsThenOffersTheAd_AcceptingGivesOneCatMoney() {
            using (Game game = Game.InCafe()) {
                // The dog comes within 61 s of opening the café.
                game.WaitFor(() => game.Active("SpriteCanvas/ShibaInu"), 61f);
                game.Tap(Dog);
                Assert.False(Engine.FindExisting("SpriteCanvas/ShibaInu").activeSelf);
                Assert.True(game.Active("UICanvas/AnimationUI/Dog"));
                // The ad offer opens only after the dog's run, within 3 s.
                Assert.False(game.Active(Dialog2));

                game.WaitFor(() => game.Active(Dialog2), 3f);
                // The offer's title is system text 77.
                Assert.Equal(Game.SystemText(77), game.Text(Dialog2 + "Window/TitleText"));
                game.Tap(Dialog2 + "Window/Button1");
                // Accepting gives one cat money, from 0, shows it at once and logs the ad event.
                Assert.Equal(1, game.Save.itemData.CatMoney);
                Assert.Equal(1, game.Logged("analytics: 柴犬廣告事件"));
                Assert.Equal("1", game.Text("UserCanvas/TopUI/UIGroup/CatMoney/CatMoneyText"));
                Assert.True(game.Active("SpriteCanvas"));
                Assert.False(game.Active("UICanvas/AnimationUI"));

                game.Wait(1f);   // the ad is offered once a tap
                Assert.False(game.Active(Dialog2));
                game.RestartInCafe(0.1f);
                // The cat money is saved and survives a restart.
                Assert.Equal(1, game.Save.itemData.CatMoney);
            }
        }

        [Fact]
        public void AdRush_TakingTheOfferBringsACustomerEveryQuarterSecondFor8Seconds() {
            using (Game game = Game.InCafe()) {
                game.Save.playerData.Level = 2;
                Core.GetSystem<TimeSystem>().ShowAdsEvent();   // the offer's own timer is the rule test's
                game.Wait(0.1f);
                // From level 2 the ads button appears once the event is fired.
                Assert.True(game.Active(AdsBtn));

                game.Tap(AdsBtn);
                // The offer's title is system text 74.
                Assert.Equal(Game.SystemText(74), game.Text(Dialog2 + "Window/TitleText"));
                int before = Count;
                game.Tap(Dialog2 + "Window/Button1");
                Assert.Equal(1, game.Logged("analytics: 貓廣告事件"));
                Assert.True(game.Active("BGCanvas/KanbanEffectUI"));
                // The button stays up during the rush but cannot be pressed again.
                Assert.False(Engine.FindExisting(AdsBtn).GetComponent<Button>().interactable);

                game.Wait(2f);
                // One customer every 0.25 s gives 8 in 2 s; the range allows one either side for
                // timing.
                Assert.InRange(Count, before + 7, before + 9);
                // The button counts down the rush: 6 of its 8 s are left after 2 s.
                Assert.Equal("6", game.Text(AdsBtn + "/TimeText"));
                game.Wait(6.5f);
                Assert.False(game.Active(AdsBtn));
                game.Wait(1f);   // the effect fades out
                Assert.False(game.Active("BGCanvas/KanbanEffectUI"));
                // The rush ends with the floor at the offline cap.
                Assert.Equal(OfflineMax, Count);
            }
        }

        [Fact]
        public void SignboardRush_UsingAKanbanInTheShopBringsCustomersFor15Seconds() {
            using (Game game = Game.InCafe()) {
                game.Save.AddKanban(1);
                game.Tap("UICanvas/BottomUI/BG/Shop");
                // The shop shows the one kanban added.
                Assert.Equal("1", game.Text("UICanvas/ShopUI/UIGroup/Items/Kanban/Count"));
                int before = Count;

                // Using it spends the kanban at once, closes the shop and starts the effect.
                game.Tap(UseKanban);
                Assert.Equal(0, game.Save.itemData.Kanban);
                Assert.False(game.Active("UICanvas/ShopUI"));
                Assert.True(game.Active("BGCanvas/KanbanEffectUI"));
                game.Wait(2f);
                // Same rate as the ad rush: about 8 customers in 2 s.
                Assert.InRange(Count, before + 7, before + 9);

                game.Wait(11f);
                // 13 s in, the effect is still on.
                Assert.True(game.Active("BGCanvas/KanbanEffectUI"));
                game.Wait(3.5f);   // ends at 15 s, then fades out for 1 s
                Assert.False(game.Active("BGCanvas/KanbanEffectUI"));
                // Like the ad rush, it stops at the offline cap.
                Assert.Equal(OfflineMax, Count);
                game.RestartInCafe(0.1f);
                // The spent kanban stays spent after a restart.
                Assert.Equal(0, game.Save.itemData.Kanban);
            }
        }

        [Fact]
        public void Escape_TheLeaveDialogStaysOnItsSecondButtonAndQuitsOnItsFirst() {
            using (Game game = Game.InCafe()) {
                Engine.PressKey(KeyCode.Escape);
                game.Wait(0.1f);
                Assert.True(game.Active(Dialog2));
                // The leave dialog has a fixed title, not a system text.
                Assert.Equal("是否離開遊戲", game.Text(Dialog2 + "Window/TitleText"));
                // The second button only closes the dialog; nothing quits.
                game.Tap(Dialog2 + "Window/Button2");
                Assert.False(game.Active(Dialog2));
                Assert.Equal(0, game.Logged("quit"));

                Engine.PressKey(KeyCode.Escape);
                game.Wait(0.1f);
                game.Tap(Dialog2 + "Window/Button1");
                Assert.Equal(1, game.Logged("quit"));
                // The first button logs "quit" and asks the engine to quit.
                Assert.True(Engine.QuitRequested);
            }
        }

        [Fact]
        public void PauseResume_PauseSavesTheCustomersAndResumeAddsThoseGatheredWhileAway() {
            using (Game game = Game.InCafe()) {
                WaitForArrival(game);
                Assert.Equal("", ES3.Load("NowCustomerIDsData", SaveFile, ""));   // arrivals are not saved at once

                Engine.Pause(true);
                // Pausing writes the in-memory customer IDs to the save file.
                string saved = game.Save.NowCustomerIDsData.Data;
                Assert.Equal(saved, ES3.Load("NowCustomerIDsData", SaveFile, ""));
                int before = Count;

                game.Save.playerData.OffLineDateTime = DateTime.Now.AddMinutes(-2).AddSeconds(-5);   // two minutes away
                Engine.Pause(false);
                game.Wait(0.1f);
                // Two minutes away bring two customers on resume.
                Assert.Equal(before + 2, Count);
                // Resuming stores a new leave time close to now, so the next absence is measured
                // from here.
                Assert.True((DateTime.Now - ES3.Load("OffLineDateTime", SaveFile, DateTime.MinValue)).TotalSeconds < 5);
            }
        }

        // ---- rules

        [Fact]
        public void Caps_AwayTimeFillsToTheOfflineMax_AtTheOnlineMaxTheButtonHidesAndNoOneComes() {
            using (Game game = Game.InCafe()) {
                // An hour away would bring 60 customers, but the count stops at the offline cap.
                ReopenAfter(game, 60);
                ClickObjectUI caps = Core.GetUI<ClickObjectUI>();
                Assert.Equal(caps.MaxCustomerCount_OffLine, Count);
                // The offline cap is at least the online one, so the add-customer button is
                // hidden.
                Assert.True(Count >= caps.MaxCustomerCount_OnLine);
                Assert.False(game.Active(AddCustomer));

                game.Wait(10f);
                // At the cap the timer brings no one, even in 10 s.
                Assert.Equal(caps.MaxCustomerCount_OffLine, Count);

                game.Tap(AnyCustomer);
                game.Wait(1f);
                // Tapping one customer away brings the button back within 1 s.
                Assert.True(game.Active(AddCustomer));   // back under the cap

                // Already at the cap when coming back: none are added, and none removed.
                game.Wait(8f);
                // Reopening after another hour changes nothing when the floor is already full.
                ReopenAfter(game, 60);
                Assert.Equal(caps.MaxCustomerCount_OffLine, Count);
            }
        }

        [Fact]
        public void AddCustomerButton_WithTheAddTapPurchaseTenTapsBringThree_ButNeverPastTheOnlineMax() {
            using (Game game = Game.InCafe()) {
                // SaveHasAddTap records the add-tap purchase, which makes a full gauge bring three
                // customers.
                game.Save.SaveHasAddTap();
                int max = Core.GetUI<ClickObjectUI>().MaxCustomerCount_OnLine;
                // One customer per minute away, so max - 6 minutes give max - 6 customers.
                ReopenAfter(game, max - 6);
                Assert.Equal(max - 6, Count);

                WaitForArrival(game);
                TapTimes(game, AddCustomer, 10);
                // The arrival makes max - 5, and the full gauge brings three: max - 2.
                Assert.Equal(max - 2, Count);

                WaitForArrival(game);
                TapTimes(game, AddCustomer, 10);
                // Another arrival makes max - 1, and the next three are cut to one, stopping at
                // max; the button then hides.
                Assert.Equal(max, Count);
                Assert.False(game.Active(AddCustomer));
            }
        }

        [Fact]
        public void Carton_AnIgnoredOneLeavesAfter10Seconds_ItComesBackAfterItsCycleNeedingTenTapsAgain() {
            using (Game game = Game.InCafe()) {
                Core.GetSystem<TimeSystem>().SetCartonRandomCycleTime(5f, 5f);   // the cycle a clerk's skill shortens
                // Three taps do not open the carton; its tap count is dropped when it leaves.
                TapTimes(game, Carton, 3);
                game.Wait(9.3f);
                Assert.False(Engine.FindExisting("SpriteCanvas/Carton").activeSelf);
                // It is still away 3 s later and comes back within 3 s more, matching the 5 s
                // cycle.
                game.Wait(3f);
                Assert.False(Engine.FindExisting("SpriteCanvas/Carton").activeSelf);
                game.WaitFor(() => game.Active("SpriteCanvas/Carton"), 3f);

                // The returned carton needs all ten taps again.
                TapTimes(game, Carton, 9);
                Assert.True(game.Active("SpriteCanvas/Carton"));
                game.Tap(Carton);
                Assert.False(Engine.FindExisting("SpriteCanvas/Carton").activeSelf);
                game.Wait(2.2f);   // the cat animation
                // After an opening, the carton also stays away for its cycle before coming back.
                game.Wait(2f);
                Assert.False(Engine.FindExisting("SpriteCanvas/Carton").activeSelf);
                game.WaitFor(() => game.Active("SpriteCanvas/Carton"), 2f);
            }
        }

        [Fact]
        public void ShibaInu_DecliningTheAdGivesNothingAndReturnsToTheCafe() {
            using (Game game = Game.InCafe()) {
                game.WaitFor(() => game.Active("SpriteCanvas/ShibaInu"), 61f);
                game.Tap(Dog);
                game.WaitFor(() => game.Active(Dialog2), 3f);
                game.Tap(Dialog2 + "Window/Button2");
                // Declining gives no cat money and logs no ad event.
                Assert.Equal(0, game.Save.itemData.CatMoney);
                Assert.Equal(0, game.Logged("analytics: 柴犬廣告事件"));
                Assert.True(game.Active("SpriteCanvas"));
                Assert.True(game.Active("UICanvas/CharacterUI"));
                game.Wait(1f);
                // The offer does not come back without a new tap on the dog.
                Assert.False(game.Active(Dialog2));
            }
        }

        [Fact]
        public void AdOffer_ComesWithin90SecondsFromLevel2_AndAnUntakenOneLeavesAfter20Seconds() {
            using (Game game = Game.InCafe()) {
                // The level is set in memory only; the offer timer reads it without a restart.
                game.Save.playerData.Level = 2;
                // The offer comes within 91 s and can be pressed.
                game.WaitFor(() => game.Active(AdsBtn), 91f);
                Assert.True(Engine.FindExisting(AdsBtn).GetComponent<Button>().interactable);
                game.Wait(19.5f);
                Assert.True(game.Active(AdsBtn));
                game.Wait(1f);
                // An untaken offer leaves between 19.5 and 20.5 s after it appears.
                Assert.False(game.Active(AdsBtn));
            }
        }

        [Fact]
        public void SignboardRush_ASecondKanbanDuringARushIsSpentAndRestartsThe15Seconds() {
            using (Game game = Game.InCafe()) {
                game.Save.AddKanban(2);
                game.Tap("UICanvas/BottomUI/BG/Shop");
                game.Tap(UseKanban);
                game.Wait(10f);
                game.Tap("UICanvas/BottomUI/BG/Shop");
                // During a rush the shop's use button can still be pressed.
                Assert.True(Engine.FindExisting(UseKanban).GetComponent<Button>().interactable);
                game.Tap(UseKanban);
                // Both kanbans are spent.
                Assert.Equal(0, game.Save.itemData.Kanban);

                game.Wait(13f);
                // 13 s after the second one, 23 s after the first, the effect is still on: the
                // timer restarted rather than running on from the first.
                Assert.True(game.Active("BGCanvas/KanbanEffectUI"));
                game.Wait(3.5f);   // 15 s from the second one, then the 1 s fade
                Assert.False(game.Active("BGCanvas/KanbanEffectUI"));
            }
        }

        [Fact]
        public void CustomerIDs_SavedWhenTheFloorIsTapped_NotWhenAButtonIs() {
            using (Game game = Game.InCafe()) {
                WaitForArrival(game);
                game.Tap(AddCustomer);
                // A tap on a button does not write the customer IDs to the file.
                Assert.Equal("", ES3.Load("NowCustomerIDsData", SaveFile, ""));
                game.Tap("BGCanvas/BG/Decoration");
                // A tap on the café background writes the current IDs to disk, and they are not
                // empty.
                Assert.Equal(game.Save.NowCustomerIDsData.Data, ES3.Load("NowCustomerIDsData", SaveFile, ""));
                Assert.NotEqual("", game.Save.NowCustomerIDsData.Data);
            }
        }
    }
}
