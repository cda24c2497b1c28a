// The café's screens, each driven by taps as a player would: character, clerk, decorate, gallery, personal
// (training), shop, lottery, achievements and options, with the rules they rest on.
using System;
using System.IO;
using System.Linq;
using SolroVio;
using Stubs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace CatCafe.Tests {

    public class ScreenTests {

        /// <summary>
        /// Each path prefix is joined to a child name and handed to Tap, Active or Text. Tap
        /// resolves the path through Program.Find, while Active and Text use Engine.FindExisting.
        /// </summary>
        const string Bottom = "UICanvas/BottomUI/BG/";
        const string Top = "UserCanvas/TopUI/UIGroup/";
        const string Clerk = "UICanvas/ClerkUI/GroupUI/";
        const string Decorate = "UICanvas/DecorateUI/UIGroup/";
        const string Gallery = "UICanvas/GalleryUI/UIGroup/";
        const string Personal = "UICanvas/PersonalUI/UIGroup/";
        const string Shop = "UICanvas/ShopUI/UIGroup/";
        const string Lottery = "UICanvas/LotteryUI/UIGroup/";
        const string Achievements = "UICanvas/AchievementUI/UIGroup/ScrollRect/Content/";
        const string Option = "UICanvas/OptionUI/UIGroup/";
        /// <summary>
        /// The three system dialog windows. Tapping Button1 on each is how these tests confirm or
        /// dismiss whatever the dialog is asking.
        /// </summary>
        const string Dialog1 = "GameManager/SystemUI/Dialog1Button/Window/";
        const string Dialog2 = "GameManager/SystemUI/Dialog2Button/Window/";
        const string Dialog3 = "GameManager/SystemUI/Dialog3Button/Window/";

        /// <summary>
        /// AddMoney changes the amount in the running game, and SaveMoney then writes just the
        /// money to storage. That way a later RestartInCafe reads back the same amount the test
        /// gave.
        /// </summary>
        static void GiveMoney(Game game, int money) {
            game.Save.AddMoney(money);
            game.Save.playerData.SaveMoney();
        }

        /// <summary>
        /// Reads the Toggle component's state directly. This is the value the player sees, as
        /// opposed to the mute flag kept in the save.
        /// </summary>
        static bool IsOn(string path) {
            return Engine.FindExisting(path).GetComponent<Toggle>().isOn;
        }

        [Fact]
        public void Character_TappingTheClerkShowsOneOfHerLinesWithItsVoiceForAWhile() {
            using (Game game = Game.InCafe()) {
                // Voices already logged before the tap form the baseline, so only the sound this
                // tap plays is counted below.
                int voices = game.Logged("SE: Audio/Voice/");
                game.Tap("UICanvas/CharacterUI/ClerkImage/VoiceBtn");

                Assert.True(game.Active("UICanvas/CharacterUI/Frame"));
                string line = game.Text("UICanvas/CharacterUI/Frame/Text");
                // Clerk 1 is the café's clerk on a new save (NowClerkID is 1 in the clerk test).
                // So the shown line must come from her talk lines, her time-of-day lines, or the
                // one fixed line below.
                ClerkPreset mio = Preset<ClerkPreset>.Find(1);
                const string noTimeLine = "阿~~~現在到底是幾點啊~~~~~"; // the time-of-day line outside every interval: no voice
                Assert.Contains(line, mio.talk.Concat(mio.timeTalk).Concat(new[] { noTimeLine }));
                // One Clerk1_ voice is expected per tap, and none for the out-of-interval line.
                // For example, with a baseline of 0 the count must be 1, or 0 if the fixed line
                // was shown.
                Assert.Equal(line == noTimeLine ? voices : voices + 1, game.Logged("SE: Audio/Voice/Clerk1_"));

                // Half a second past the frame's display time. That leaves room for rounding at
                // 1/30 s frames, so the frame has hidden itself by the time of the check.
                game.Wait(ConstData.CHARACTER_FRAME_DISPLAY_TIME + 0.5f);
                Assert.False(game.Active("UICanvas/CharacterUI/Frame"));
            }
        }

        [Fact]
        public void Clerk_HiringClerk3SpendsMoneyAndSwitchingClerksIsSaved() {
            using (Game game = Game.InCafe()) {
                game.Tap(Bottom + "Clerk");
                Assert.Equal("Mio", game.Text(Clerk + "CharacterNameText"));
                // RightBtn steps through the clerks in order, 1, then 2, then 3, with the name
                // text following.
                game.Tap(Clerk + "RightBtn");
                Assert.Equal("Ren", game.Text(Clerk + "CharacterNameText"));
                Assert.False(game.Active(Clerk + "ChangeClerkBtn"));     // clerk 2 is never sold
                game.Tap(Clerk + "RightBtn");
                Assert.Equal("Suzu", game.Text(Clerk + "CharacterNameText"));
                // Clerk 3 is not owned, so the hire button shows her price instead of the switch
                // text.
                Assert.Equal("$500", game.Text(Clerk + "ChangeClerkBtn/Text"));

                // Short of money: the System 5 message and nothing changes.
                game.Tap(Clerk + "ChangeClerkBtn");
                Assert.Equal(Game.SystemText(5), game.Text(Dialog1 + "TitleText"));
                game.Tap(Dialog1 + "Button1");
                // clerksData is indexed from 0, so index 2 is clerk 3; NowClerkID counts from 1.
                Assert.False(game.Save.clerksData[2].HasClerk);
                Assert.Equal(1, game.Save.playerData.NowClerkID);

                // Exactly the $500 price is given, so Money landing on 0 proves the whole price
                // was taken. The hire happens on the tap itself, with no confirmation dialog to
                // answer.
                GiveMoney(game, 500);
                game.Tap(Clerk + "ChangeClerkBtn");
                Assert.Equal(0, game.Save.playerData.Money);
                // Only the prefix and the suffix of the analytics line are matched. Whatever the
                // game puts between them is left unchecked.
                Assert.Contains(game.Log, l => l.StartsWith("analytics: ") && l.EndsWith("=User Buy Suzu"));
                // Her hire story plays, then the café comes back.
                game.WaitFor(() => game.Logged("story: Clerk3_0_0") == 1);
                // The hire story runs in another scene. Waiting for MainScene keeps the restart
                // below from cutting into it.
                game.WaitFor(() => game.Scene == "MainScene");

                // After a quit and a fresh start, money, ownership and the current clerk all come
                // back from the save folder, not from memory.
                game.RestartInCafe();
                Assert.Equal(0, game.Save.playerData.Money);
                Assert.True(game.Save.clerksData[2].HasClerk);
                Assert.Equal(3, game.Save.playerData.NowClerkID);

                // Switching back to an owned clerk.
                game.Tap(Bottom + "Clerk");
                Assert.Equal("Suzu", game.Text(Clerk + "CharacterNameText"));
                // Clerk 3 is now the café's clerk, so the hire/switch button is hidden while she
                // is shown.
                Assert.False(game.Active(Clerk + "ChangeClerkBtn"));     // already the café's clerk
                // Two LeftBtn taps walk back from clerk 3 through clerk 2 to clerk 1.
                game.Tap(Clerk + "LeftBtn");
                game.Tap(Clerk + "LeftBtn");
                Assert.Equal("Mio", game.Text(Clerk + "CharacterNameText"));
                // For an owned clerk who is not in use, the button shows system text 15 in place
                // of a price.
                Assert.Equal(Game.SystemText(15), game.Text(Clerk + "ChangeClerkBtn/Text"));
                // Switching to an owned clerk closes the clerk screen and returns to the character
                // screen.
                game.Tap(Clerk + "ChangeClerkBtn");
                Assert.True(game.Active("UICanvas/CharacterUI"));
                Assert.False(game.Active("UICanvas/ClerkUI"));

                game.RestartInCafe();
                Assert.Equal(1, game.Save.playerData.NowClerkID);

                // The full player save writes the outfit too.
                game.Save.playerData.NowClerkClothIndex = 1;
                game.Save.playerData.Save();
                game.RestartInCafe();
                Assert.Equal(1, game.Save.playerData.NowClerkClothIndex);
            }
        }

        [Fact]
        public void Decorate_BuyingADecorationSpendsMoneyAndApplyingItIsSaved() {
            using (Game game = Game.InCafe()) {
                // Level 3 is what the second decoration needs (see the locked-decoration test),
                // and 500 is exactly its price. Both are saved before the screen opens.
                game.Save.playerData.Level = 3;
                game.Save.playerData.SaveLevel();
                GiveMoney(game, 500);

                game.Tap(Bottom + "Decorate");
                Assert.Equal("Cosy Corner", game.Text(Decorate + "NameBG/NameText"));
                game.Tap(Decorate + "RightBtn");
                Assert.Equal("Sunny Terrace", game.Text(Decorate + "NameBG/NameText"));
                Assert.Equal("$500", game.Text(Decorate + "BuyBtn/Text"));

                game.Tap(Decorate + "BuyBtn");
                // System text 28 is a format string filled with the price, here 500, to ask for
                // confirmation.
                Assert.Equal(string.Format(Game.SystemText(28), 500), game.Text(Dialog2 + "TitleText"));
                game.Tap(Dialog2 + "Button1");
                Assert.Equal(0, game.Save.playerData.Money);
                // DecorationData is indexed from 0 while NowDecorationID starts at 1. Index 1 is
                // decoration ID 2, the one just bought.
                Assert.True(game.Save.DecorationData[1].IsHas);

                // Asked to use it now: yes.
                Assert.Equal(Game.SystemText(7), game.Text(Dialog2 + "TitleText"));
                game.Tap(Dialog2 + "Button1");
                // The decoration ID is checked only after 1.5 s have run, giving the café time to
                // apply the new decoration.
                game.Wait(1.5f);
                Assert.Equal(2, game.Save.playerData.NowDecorationID);
                Assert.False(game.Active(Decorate + "BuyBtn"));          // the one in use

                // A restart shows that the applied decoration, its ownership and the spent money
                // were all saved.
                game.RestartInCafe();
                Assert.Equal(2, game.Save.playerData.NowDecorationID);
                Assert.True(game.Save.DecorationData[1].IsHas);
                Assert.Equal(0, game.Save.playerData.Money);
            }
        }

        [Fact]
        public void Decorate_LockedDecorationsExplainTheLockAndShortMoneyBuysNothing() {
            using (Game game = Game.InCafe()) {
                // Sunny Terrace needs café level 3.
                game.Tap(Bottom + "Decorate");
                game.Tap(Decorate + "RightBtn");
                Assert.True(game.Active(Decorate + "PreviewBG/Preview/LockMask"));
                Assert.False(game.Active(Decorate + "BuyBtn"));
                game.Tap(Decorate + "PreviewBG/Preview/LockMask");
                // Text 73 takes the needed level first and the café's level second. Here that is 3
                // and 1 on a new save, as the 5, 5 case below also fits.
                Assert.Equal(string.Format(Game.SystemText(73), 3, 1), game.Text(Dialog1 + "TitleText"));
                game.Tap(Dialog1 + "Button1");

                // At level 5 it is open, but the money is short: the System 5 message and no change.
                game.Save.playerData.Level = 5;
                game.Save.playerData.SaveLevel();
                // Two taps on the Decorate button leave the screen open and built for level 5. The
                // asserts below check it again shows Sunny Terrace, now without its lock.
                game.Tap(Bottom + "Decorate");
                game.Tap(Bottom + "Decorate");
                Assert.Equal("Sunny Terrace", game.Text(Decorate + "NameBG/NameText"));
                Assert.False(game.Active(Decorate + "PreviewBG/Preview/LockMask"));
                game.Tap(Decorate + "BuyBtn");
                Assert.Equal(Game.SystemText(5), game.Text(Dialog1 + "TitleText"));
                // With money short, no purchase confirmation is shown at all; only the
                // single-button message appears.
                Assert.False(game.Active("GameManager/SystemUI/Dialog2Button"));
                game.Tap(Dialog1 + "Button1");
                Assert.False(game.Save.DecorationData[1].IsHas);
                // Ownership and the decoration in use stay as they were: ID 1, the starting
                // decoration.
                Assert.Equal(1, game.Save.playerData.NowDecorationID);

                // Book Nook's level is reached, but it also needs strength Lv.2.
                game.Tap(Decorate + "RightBtn");
                Assert.Equal("Book Nook", game.Text(Decorate + "NameBG/NameText"));
                Assert.True(game.Active(Decorate + "PreviewBG/Preview/LockMask"));
                Assert.False(game.Active(Decorate + "BuyBtn"));
                game.Tap(Decorate + "PreviewBG/Preview/LockMask");
                // Text 73 with 5 and 5: the café has reached level 5, so the remaining lock is the
                // other requirement named above.
                Assert.Equal(string.Format(Game.SystemText(73), 5, 5), game.Text(Dialog1 + "TitleText"));
            }
        }

        [Fact]
        public void Gallery_PagesStoryReplayAndBossBlacklist() {
            using (Game game = Game.InCafe()) {
                // DefeatCountData is indexed from 0, so index 0 is boss 1. Marking him as appeared
                // and saving it is what gives his gallery entry a blacklist control.
                game.Save.DefeatCountData[0].HasAppeared = true;
                game.Save.DefeatCountData[0].SaveHasAppeared();

                game.Tap(Bottom + "Gallery");
                Assert.True(game.Active(Gallery + "CustomerPage"));
                game.Tap(Gallery + "Tabs/BossBtn");
                Assert.True(game.Active(Gallery + "BossPage"));
                Assert.False(game.Active(Gallery + "CustomerPage"));
                // Boss entries in Content are named by boss number, starting at 1.
                Assert.Equal("Grumbling Gus", game.Text(Gallery + "BossPage/ScrollRect/Content/1/Name"));
                Assert.False(game.Active(Gallery + "BossPage/ScrollRect/Content/2/Blacklist")); // not met yet
                game.Tap(Gallery + "BossPage/ScrollRect/Content/1/Blacklist");
                // One tap on the control sets the blacklist flag in the save data, and the restart
                // below shows it was saved.
                Assert.True(game.Save.DefeatCountData[0].IsBlacklist);

                game.RestartInCafe();
                Assert.True(game.Save.DefeatCountData[0].IsBlacklist);

                game.Tap(Bottom + "Gallery");
                game.Tap(Gallery + "Tabs/StoryBtn");
                Assert.True(game.Active(Gallery + "StoryPage"));
                Assert.False(game.Active(Gallery + "BossPage"));
                // A story above the café's level stays locked.
                game.Tap(Gallery + "StoryPage/ScrollRect/Content/2");
                Assert.Equal(string.Format(Game.SystemText(73), 2, 1), game.Text(Dialog1 + "TitleText"));
                game.Tap(Dialog1 + "Button1");
                // The locked entry starts no story at all.
                Assert.Equal(0, game.Logged("story: LvEvent2"));

                game.Tap(Gallery + "StoryPage/ScrollRect/Content/1");
                // Story 1 replays the opening story. The count reaches 2 because the first start
                // already logged it once.
                game.WaitFor(() => game.Logged("story: StartStory") == 2);
                game.WaitFor(() => game.Scene == "MainScene");
            }
        }

        [Fact]
        public void Personal_TrainingIsBoughtWithMoneyAndFinishedBySpeedUpOrAd() {
            using (Game game = Game.InCafe()) {
                // 100 is the training price that text 28 shows in the confirmation below.
                GiveMoney(game, 100);
                game.Tap(Bottom + "Personal");
                game.Tap(Personal + "Hp/TrainBtn");
                Assert.Equal(string.Format(Game.SystemText(28), 100), game.Text(Dialog2 + "TitleText"));
                game.Tap(Dialog2 + "Button1");
                Assert.Equal(0, game.Save.playerData.Money);
                // IsTraining holds which stat is in training: 1 for HP here, 2 for eloquence
                // further down, and 0 when nothing is training.
                Assert.Equal(1, game.Save.playerData.IsTraining);
                Assert.True(game.Active(Personal + "Training"));

                game.RestartInCafe();
                Assert.Equal(1, game.Save.playerData.IsTraining);     // runs on while the game is closed

                // Finished at once for cat money.
                game.Save.AddCatMoney(60);
                game.Tap(Bottom + "Personal");
                game.Tap(Personal + "Training/SpeedUpBtn");
                // Button1 confirms paying cat money to finish the training now; the HP level then
                // rises from 1 to 2.
                game.Tap(Dialog2 + "Button1");
                Assert.Equal(2, game.Save.playerData.HPLevel);
                Assert.Equal(0, game.Save.playerData.IsTraining);
                // Only that some cat money was spent is checked, not the exact cost.
                Assert.True(game.Save.itemData.CatMoney < 60);
                Assert.False(game.Active(Personal + "Training"));

                // Finished at once by the training ad.
                GiveMoney(game, 100);
                game.Tap(Personal + "Eloquence/TrainBtn");
                game.Tap(Dialog2 + "Button1");
                Assert.Equal(2, game.Save.playerData.IsTraining);
                // The ad button finishes training on the tap, with no confirmation dialog to
                // answer.
                game.Tap(Personal + "Training/AdsBtn");
                Assert.Equal(2, game.Save.playerData.EloquenceLevel);
                Assert.Equal(0, game.Save.playerData.IsTraining);

                // Both finished trainings, and the cleared training slot, come back after a
                // restart.
                game.RestartInCafe();
                Assert.Equal(2, game.Save.playerData.HPLevel);
                Assert.Equal(2, game.Save.playerData.EloquenceLevel);
                Assert.Equal(0, game.Save.playerData.IsTraining);
            }
        }

        [Fact]
        public void Personal_ShortMoneyStartsNoTrainingAndShortCatMoneyDoesNotFinishIt() {
            using (Game game = Game.InCafe()) {
                game.Tap(Bottom + "Personal");
                game.Tap(Personal + "Hp/TrainBtn");
                // Without money the HP training gives system text 5, and no training starts.
                Assert.Equal(Game.SystemText(5), game.Text(Dialog1 + "TitleText"));
                game.Tap(Dialog1 + "Button1");
                Assert.Equal(0, game.Save.playerData.IsTraining);

                GiveMoney(game, 100);
                game.Tap(Personal + "Hp/TrainBtn");
                game.Tap(Dialog2 + "Button1");
                // The training is paid for, but cat money is still 0. So the confirmed speed-up
                // answers with text 63, and HP stays at level 1 with training still on.
                game.Tap(Personal + "Training/SpeedUpBtn");
                game.Tap(Dialog2 + "Button1");
                Assert.Equal(Game.SystemText(63), game.Text(Dialog1 + "TitleText"));
                Assert.Equal(1, game.Save.playerData.IsTraining);
                Assert.Equal(1, game.Save.playerData.HPLevel);
            }
        }

        [Fact]
        public void Shop_APurchaseIsDeclinedUnpaidAndGrantsNothing() {
            using (Game game = Game.InCafe()) {
                game.Tap(Bottom + "Shop");
                // Each product tap logs one declined purchase, which is why the count below is 2.
                game.Tap(Shop + "Products/RemoveAds");
                game.Tap(Shop + "CatMoney/Pack50");
                Assert.Equal(2, game.Logged("purchase declined"));
                // Nothing was bought, so IsHasAds keeps its starting true and cat money stays 0,
                // both before and after the restart.
                Assert.True(game.Save.playerData.IsHasAds);
                Assert.Equal(0, game.Save.itemData.CatMoney);

                game.RestartInCafe();
                Assert.True(game.Save.playerData.IsHasAds);
                Assert.Equal(0, game.Save.itemData.CatMoney);
            }
        }

        [Fact]
        public void Lottery_ADrawSpendsATicketAndGrantsAPrize() {
            using (Game game = Game.InCafe()) {
                // A new save starts with 6 tickets, as the first-start test also checks.
                Assert.Equal(6, game.Save.LotteryData.Count);
                game.Tap(Top + "Lottery");
                Assert.True(game.Active("UICanvas/LotteryUI"));
                game.Tap(Lottery + "Tickets/Ticket1");
                // Tapping a ticket spends it at once, taking the count from 6 to 5 before any
                // prize is shown.
                Assert.Equal(5, game.Save.LotteryData.Count);

                // Every reward field the test looks at is joined into one string. A prize landing
                // in any of these fields makes the before and after strings differ.
                Func<string> goods = () => {
                    PlayerData p = game.Save.playerData;
                    ItemData i = game.Save.itemData;
                    return string.Join(",", p.Level, p.LevelExp, i.CoffeeBeans, i.Kanban, i.Cake);
                };
                string before = goods();
                // The draw runs over time; 1.5 s lets the three-button result dialog appear.
                game.Wait(1.5f);
                string got = Game.SystemText(67);
                // Text 67 carries a {0} slot for the prize. Only the part before the slot is
                // compared, so the check holds whatever prize fills it.
                Assert.StartsWith(got.Substring(0, got.IndexOf("{0}")), game.Text(Dialog3 + "TitleText"));
                game.Tap(Dialog3 + "Button1");
                Assert.NotEqual(before, goods());

                game.RestartInCafe();
                Assert.Equal(5, game.Save.LotteryData.Count);
            }
        }

        [Fact]
        public void Lottery_WithoutATicketTheTopBarDoesNotOpenIt() {
            using (Game game = Game.InCafe()) {
                // Subtracting 6 takes a new save's 6 tickets to 0, and Save writes that before the
                // tap.
                game.Save.LotteryData.AddCount(-6);
                game.Save.LotteryData.Save();
                game.Tap(Top + "Lottery");
                Assert.False(game.Active("UICanvas/LotteryUI"));
                // With no ticket, the tap leaves the character screen showing and the lottery
                // screen stays closed.
                Assert.True(game.Active("UICanvas/CharacterUI"));
            }
        }

        [Fact]
        public void Achievements_ADoneAchievementIsClaimedOnce() {
            using (Game game = Game.InCafe()) {
                game.Save.playerData.IsCaredForUs = true;          // "Thanks for Caring" (12) is done
                game.Save.playerData.SaveIsCaredForUs();

                game.Tap(Top + "AchievementBtn");
                // One not done yet cannot be claimed.
                game.Tap(Achievements + "1/ReceiveBtn");
                // AchievementData is indexed from 0, so Content child 1 is index 0 and child 12 is
                // index 11.
                Assert.False(game.Save.AchievementData[0].IsReceived);
                Assert.Equal(0, game.Save.itemData.CatMoney);

                game.Tap(Achievements + "12/ReceiveBtn");
                // The reward for achievement 12 is one cake, added to the item data.
                Assert.Equal(1, game.Save.itemData.Cake);
                Assert.True(game.Save.AchievementData[11].IsReceived);
                Assert.True(game.Active(Achievements + "12/ReceivedMark"));
                // After the claim, the received mark replaces the button, so the same reward
                // cannot be claimed a second time.
                Assert.False(game.Active(Achievements + "12/ReceiveBtn"));   // no button left to claim it again

                game.RestartInCafe();
                Assert.True(game.Save.AchievementData[11].IsReceived);
                Assert.Equal(1, game.Save.itemData.Cake);
            }
        }

        [Fact]
        public void Options_MuteTogglesAreSavedAcrossRestart() {
            using (Game game = Game.InCafe()) {
                game.Tap(Top + "OptionBtn");
                // One tap on each toggle turns its mute flag from false to true. So a new save
                // starts with music and sound on.
                game.Tap(Option + "Setup/BGM/Toggle");
                game.Tap(Option + "Setup/Sound/Toggle");
                Assert.True(game.Save.BgmMute);
                Assert.True(game.Save.SoundMute);

                // Music lines before the restart form the baseline. A muted café must add none as
                // it starts again.
                int music = game.Logged("BGM: Audio/");
                game.RestartInCafe();
                Assert.Equal(music, game.Logged("BGM: Audio/"));        // the café's music stays silent
                Assert.True(game.Save.BgmMute);
                Assert.True(game.Save.SoundMute);
                game.Tap(Top + "OptionBtn");
                // The toggles show "on" for playing, so while BgmMute and SoundMute are true, both
                // read isOn false.
                Assert.False(IsOn(Option + "Setup/BGM/Toggle"));
                Assert.False(IsOn(Option + "Setup/Sound/Toggle"));
            }
        }

        [Fact]
        public void Options_BackupIsSavedAndLoadedBack() {
            using (Game game = Game.InCafe()) {
                game.Tap(Top + "OptionBtn");
                // No backup yet.
                game.Tap(Option + "Setup/Load");
                // Button1 confirms the load. With no backup yet, the game answers with text 89
                // instead.
                game.Tap(Dialog2 + "Button1");
                Assert.Equal(Game.SystemText(89), game.Text(Dialog1 + "TitleText"));
                game.Tap(Dialog1 + "Button1");

                GiveMoney(game, 100);
                game.Tap(Option + "Setup/Save");
                Assert.Equal(Game.SystemText(86), game.Text(Dialog2 + "TitleText"));
                game.Tap(Dialog2 + "Button1");
                // The backup is the player save's file name plus ES3's backup suffix, written into
                // this game's own save folder.
                Assert.True(File.Exists(Path.Combine(game.SaveFolder, "PlayerSave.es3" + ES3.backupFileSuffix)));

                // 400 more is given after the backup. Loading must bring Money back down from 500
                // to the backed-up 100.
                GiveMoney(game, 400);
                game.Tap(Option + "Setup/Load");
                Assert.Equal(Game.SystemText(87), game.Text(Dialog2 + "TitleText"));
                game.Tap(Dialog2 + "Button1");
                // After the load, text 88 is shown, and dismissing it makes the game quit, logged
                // once below.
                Assert.Equal(Game.SystemText(88), game.Text(Dialog1 + "TitleText"));
                game.Tap(Dialog1 + "Button1");
                Assert.Equal(1, game.Logged("quit"));

                game.RestartInCafe();
                Assert.Equal(100, game.Save.playerData.Money);
            }
        }

        [Fact]
        public void Options_PartnerHomepageLinkOpensItsSiteAndGivesACakeOnce() {
            using (Game game = Game.InCafe()) {
                game.Tap(Top + "OptionBtn");
                game.Tap(Option + "Setup/Comment");
                game.Tap(Dialog2 + "Button1");
                Assert.Equal(1, game.Logged("open url: https://play.google.com/store/apps/details?id="));   // the review link
                // RightBtn turns to page 2 of 3, where the partner link sits.
                game.Tap(Option + "RightBtn");
                Assert.Equal("2 / 3", game.Text(Option + "PageCount"));
                game.Tap(Option + "Cooperation/HomePage");
                // Text 76 asks before leaving the game for the partner's site; Button1 agrees.
                Assert.Equal(Game.SystemText(76), game.Text(Dialog2 + "TitleText"));
                game.Tap(Dialog2 + "Button1");
                Assert.Equal(1, game.Logged("open url: https://example.com/pawprint-bakery"));
                // The first visit opens a reward dialog with three buttons. Button1 takes the
                // cake.
                game.Tap(Dialog3 + "Button1");
                Assert.Equal(1, game.Save.itemData.Cake);
                // CooperationData[0] remembers the cake, which is why the second visit below opens
                // the site but shows no reward dialog.
                Assert.True(game.Save.CooperationData[0].HomePageCakeGot);

                // A second visit opens the site again, without another cake.
                game.Tap(Option + "Cooperation/HomePage");
                game.Tap(Dialog2 + "Button1");
                Assert.Equal(2, game.Logged("open url: https://example.com/pawprint-bakery"));
                Assert.False(game.Active("GameManager/SystemUI/Dialog3Button"));
                Assert.Equal(1, game.Save.itemData.Cake);
            }
        }
    }
}
