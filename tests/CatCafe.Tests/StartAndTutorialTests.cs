// First start and the tutorial: the opening story, the tutorial's four days played by taps, a restart in the middle
// of the tutorial, a lost tutorial duel, and a save that cannot be read.
using System.IO;
using Host;
using SolroVio;
using SolroVio.Tutorial;
using Stubs;
using Xunit;

namespace CatCafe.Tests {

    /// <summary>
    /// Tests either start a brand-new save or use AtState to jump to a tutorial state by setting it
    /// and restarting. Tutorial lines are checked against TutorialPreset texts by ID.
    /// </summary>
    public class StartAndTutorialTests {

        const string Line = "UICanvas/CharacterUI/Frame/Text";
        const string PK = "UICanvas/CustomerPKUI/";
        /// <summary>
        /// The talk duel's tap target. Like the customer path, it is only resolved through
        /// Program.Find, by Duel's wait and by Game.Tap.
        /// </summary>
        const string Point = PK + "TalkGroup/PointGroup/*";

        static TutorialState State(Game game) {
            // The save stores the tutorial state as a number, and the cast turns it back into a
            // TutorialState for comparisons.
            return (TutorialState)game.Save.TutorialData.State;
        }

        static void Shows(Game game, int line) {
            Assert.Equal(Preset<TutorialPreset>.Find(line).text, game.Text(Line));
        }

        // A line takes a tap half a second after it appears; a tap anywhere (here the café floor) will do.
        static void Next(Game game, int lines = 1) {
            for (int i = 0; i < lines; i++) {
                // 0.6 s is more than the half second a line needs before it accepts a tap.
                game.Wait(0.6f);
                game.Tap("BGCanvas/BG/Decoration");
            }
        }

        // A tutorial duel from its option screen: the option, the game's taps, then the reward screen tapped away.
        static void Duel(Game game, string option, string target) {
            // Each wait has its own short limit, 10 s or 2 s, instead of Game's 30 s default, so a
            // stuck duel fails quickly.
            game.WaitFor(() => game.Active(PK + "SelectOption/" + option), 10);
            game.Tap(PK + "SelectOption/" + option);
            // Ten taps on the target, each waiting up to 2 s for the target to exist again first.
            for (int i = 0; i < 10; i++) {
                game.WaitFor(() => Program.Find(target) != null, 2);
                game.Tap(target);
            }
            game.WaitFor(() => game.Active(PK + "EndFrame"), 10);
            // The reward screen is left for 1.1 s before the tap that clears it, then 0.1 s more
            // for the screen to go.
            game.Wait(1.1f);
            game.Tap(PK + "EndFrame");
            game.Wait(0.1f);
        }

        static int Defeats(Game game, int boss) {
            // Bosses are numbered from 1 and DefeatCountData from 0, so boss 34 is index 33.
            return game.Save.DefeatCountData[boss - 1].DefeatCount;
        }

        static int BossMoney(int boss) {
            // Two lookups: the boss preset gives a reward ID, and that reward preset gives the
            // money paid for a win.
            return Preset<BossRewardPreset>.Find(Preset<BossCustomersPreset>.Find(boss).reward).successMoney;
        }

        static Game AtState(TutorialState state) {
            Game game = new Game();
            game.WaitFor(() => game.Scene == "TutorialScene");
            // The state is set only once the tutorial scene is loaded. The restart then begins the
            // game in that state, and callers wait for whichever scene it leads to.
            game.Save.TutorialData.SetTutorialState(state);
            game.Restart();
            return game;
        }

        /// <summary>A save at Level_2_1 that has reached level 2 in the café, started again: day 2's first line.</summary>
        static Game AtDay2() {
            // Level_2_1 first sends the game to the café. Level 2 is set and saved there, so the
            // restart brings back day 2.
            Game game = AtState(TutorialState.Level_2_1);
            game.WaitFor(() => game.Scene == "MainScene");
            game.Save.playerData.Level = 2;
            game.Save.playerData.SaveLevel();
            game.Restart();
            game.WaitFor(() => game.Scene == "TutorialScene");
            // 3.1 s lets day 2's first line (13) appear.
            game.Wait(3.1f);
            return game;
        }

        [Fact]
        public void FirstStartPlaysOpeningStoryThenTutorial() {
            using (Game game = new Game()) {
                game.WaitFor(() => game.Scene == "TutorialScene", 10);
                Assert.Equal(1, game.Logged("story: StartStory"));
                Assert.Equal(TutorialState.Level_1, State(game));
                game.Wait(0.1f);
                Shows(game, 1);
                Assert.Equal(6, game.Save.LotteryData.Count);
            }
        }

        [Fact]
        public void Day1ServesCustomerDrawsTicketAndOpensCafe() {
            using (Game game = new Game()) {
                game.WaitFor(() => game.Scene == "TutorialScene", 10);
                Next(game, 3);
                game.Wait(0.6f);
                // Three lines in, the customer is tapped. Serving pays 10 money and 1 experience
                // on a new save.
                game.Tap("SpriteCanvas/*/Image/Raycast");
                Assert.Equal(10, game.Save.playerData.Money);
                Assert.Equal(1, game.Save.playerData.LevelExp);
                game.Wait(1.1f);
                Shows(game, 5);
                Next(game, 5);
                Shows(game, 10);
                game.Wait(0.6f);
                game.Tap("UserCanvas/TopUI/UIGroup/Lottery");
                game.Wait(0.5f);
                // Ticket3 spends one of the 6 tickets, leaving 5, and the prize dialog that
                // follows moves the tutorial to Level_2_1.
                game.Tap("UICanvas/LotteryUI/UIGroup/Tickets/Ticket3");
                Assert.Equal(5, game.Save.LotteryData.Count);
                game.WaitFor(() => game.Active("GameManager/SystemUI/Dialog3Button"), 3);
                game.Tap("GameManager/SystemUI/Dialog3Button/Window/Button1");
                Assert.Equal(TutorialState.Level_2_1, State(game));
                Shows(game, 11);
                Next(game, 2);
                game.WaitFor(() => game.Scene == "MainScene", 10);
                Assert.Equal(1, game.Logged("analytics: 教學事件1"));
            }
        }

        [Fact]
        public void Day2ReachedAtLevel2FightsTwoDuels() {
            using (Game game = AtState(TutorialState.Level_2_1)) {
                // The café until level 2: one experience short of it, then customers served.
                game.WaitFor(() => game.Scene == "MainScene");
                game.Wait(1f);
                // One experience short of level 1's threshold, so the first customer served lifts
                // the café to level 2.
                game.Save.AddExp(Preset<LevelPreset>.Find(1).exp - 1);
                // Taps the customer when one is on screen, and otherwise calls one with the
                // AddCustomer button. 60 taps cap the loop.
                for (int taps = 0; game.Save.playerData.Level < 2; taps++) {
                    Assert.True(taps < 60, "no customer served");
                    if (Program.Find("SpriteCanvas/*/Image/Raycast") != null) game.Tap("SpriteCanvas/*/Image/Raycast");
                    else game.Tap("UICanvas/BottomUI/BG/AddCustomer/Button");
                }
                game.WaitFor(() => game.Active("GameManager/SystemUI/Dialog3Button"), 3);
                game.Tap("GameManager/SystemUI/Dialog3Button/Window/Button1");
                game.WaitFor(() => game.Scene == "TutorialScene", 10);
                Assert.Equal(1, game.Logged("story: LvEvent2"));

                // Money before the duels is the baseline, so each win must add exactly that boss's
                // success money.
                int money = game.Save.playerData.Money;
                game.Wait(3.1f);
                Shows(game, 13);
                Next(game, 5);
                Duel(game, "HpButton", PK + "HpGroup");
                Assert.Equal(TutorialState.Level_2_2, State(game));
                Assert.Equal(1, Defeats(game, 34));
                Assert.Equal(money + BossMoney(34), game.Save.playerData.Money);

                Next(game, 4);
                game.Wait(3.1f);
                Shows(game, 23);
                Next(game, 2);
                Duel(game, "TalkButton", Point);
                Assert.Equal(TutorialState.Level_3, State(game));
                Assert.Equal(1, Defeats(game, 35));
                // After both wins, money is the baseline plus both bosses' rewards, and the state
                // has moved on to Level_3.
                Assert.Equal(money + BossMoney(34) + BossMoney(35), game.Save.playerData.Money);
                Next(game, 2);
                Shows(game, 27);
            }
        }

        [Fact]
        public void Days3And4HireClerkThenOpenCafe() {
            using (Game game = AtState(TutorialState.Level_3)) {
                game.WaitFor(() => game.Scene == "TutorialScene");
                // Exactly clerk 3's price, so hiring her moves the tutorial to Level_4 and leaves
                // Money at 0.
                int price = Preset<ClerkPreset>.Find(3).money;
                game.Save.AddMoney(price);
                Next(game);
                game.Tap("UICanvas/BottomUI/BG/Clerk");
                game.Wait(0.5f);
                game.Tap("UICanvas/ClerkUI/GroupUI/ChangeClerkBtn");
                Assert.Equal(TutorialState.Level_4, State(game));
                Assert.True(game.Save.clerksData[2].HasClerk);
                Assert.Equal(0, game.Save.playerData.Money);
                // Three conditions are awaited together: the hire story, the return to the
                // tutorial scene, and its line frame.
                game.WaitFor(() => game.Logged("story: Clerk3_0_0") == 1 && game.Scene == "TutorialScene" && game.Active(Line), 10);

                game.Wait(0.1f);
                Shows(game, 28);
                Next(game);
                game.WaitFor(() => game.Active("GameManager/SystemUI/Dialog2Button"), 2);
                // Button2 on the two-button dialog closes the tutorial: the state becomes Done,
                // and the café opens.
                game.Tap("GameManager/SystemUI/Dialog2Button/Window/Button2");
                Assert.Equal(TutorialState.Done, State(game));
                game.WaitFor(() => game.Scene == "MainScene", 10);
                Assert.Equal(1, game.Logged("analytics: 教學事件2"));
            }
        }

        [Fact]
        public void RestartResumesSavedDay() {
            using (Game game = AtDay2()) {
                // Day 2 waits in the café for level 2.
                Shows(game, 13);

                // Each later state is written and the game restarted, and each must show its own
                // day's first line: 23, 27, then 28.
                game.Save.TutorialData.SetTutorialState(TutorialState.Level_2_2);
                game.Restart();
                game.WaitFor(() => game.Scene == "TutorialScene");
                game.Wait(3.1f);
                Shows(game, 23);

                game.Save.TutorialData.SetTutorialState(TutorialState.Level_3);
                game.Restart();
                game.WaitFor(() => game.Scene == "TutorialScene");
                game.Wait(0.1f);
                Shows(game, 27);

                game.Save.TutorialData.SetTutorialState(TutorialState.Level_4);
                game.Restart();
                game.WaitFor(() => game.Scene == "TutorialScene");
                game.Wait(0.1f);
                Shows(game, 28);
                // Restarting into later states never replays the opening story, so its count stays
                // at 1.
                Assert.Equal(1, game.Logged("story: StartStory"));
            }
        }

        [Fact]
        public void LostDuelIsFoughtAgain() {
            using (Game game = AtDay2()) {
                Next(game, 5);
                game.WaitFor(() => game.Active(PK + "SelectOption/HpButton"), 10);
                game.Tap(PK + "SelectOption/HpButton");
                game.WaitFor(() => game.Active(Line), 15);
                Shows(game, 18);
                Assert.Equal(0, Defeats(game, 34));
                // A loss counts no defeat and leaves the state at Level_2_1. The duel's option
                // screen comes back after one more line.
                Assert.Equal(TutorialState.Level_2_1, State(game));
                Next(game);
                game.WaitFor(() => game.Active(PK + "SelectOption/HpButton"), 10);
                // The boss's story has been logged twice, once for each attempt at the duel.
                Assert.Equal(2, game.Logged("story: CustomerB_34"));
            }
        }

        // Quits, overwrites the save with bytes that are no save, and starts again on the same folder.
        static void RestartOnUnreadableSave(Game game) {
            // The file is written between Quit and Start, replacing the save while the game is
            // stopped.
            game.Restart(() => File.WriteAllText(Path.Combine(game.SaveFolder, "CatCafePlusData0.es3"), "{ \"PlayerData"));
        }

        [Fact]
        public void UnreadableSave() {
            using (Game game = AtState(TutorialState.Level_3)) {
                // No backup yet (the tutorial makes none): the game starts over as a new save.
                game.WaitFor(() => game.Scene == "TutorialScene");
                Assert.False(File.Exists(Path.Combine(game.SaveFolder, "CatCafePlusData0.es3.bac")));
                RestartOnUnreadableSave(game);
                game.WaitFor(() => game.Scene == "TutorialScene");
                // The game started over as a new save, which replays the opening story and raises
                // its count to 2.
                Assert.Equal(2, game.Logged("story: StartStory"));
                Assert.Equal(TutorialState.Level_1, State(game));

                // With the café's backup: the backup is put back, the game says the save failed and only quits.
                game.Save.TutorialData.SetTutorialState(TutorialState.Done);
                game.RestartInCafe();
                // Starting in the café writes the .bac backup that the tutorial never made.
                Assert.True(File.Exists(Path.Combine(game.SaveFolder, "CatCafePlusData0.es3.bac")));
                RestartOnUnreadableSave(game);
                game.WaitFor(() => game.Active("GameManager/SystemUI/Dialog1Button"), 10);
                Assert.Equal(Game.SystemText(90), game.Text("GameManager/SystemUI/Dialog1Button/Window/TitleText"));
                game.Tap("GameManager/SystemUI/Dialog1Button/Window/Button1");
                Assert.Equal(1, game.Logged("quit"));
                // After the quit, the active scene is ChannelScene, not the café.
                Assert.Equal("ChannelScene", game.Scene);

                // Zero settle time is used, since only reaching MainScene matters. The restored
                // backup brings back state Done, and the opening story is not played again.
                game.RestartInCafe(0f);
                Assert.Equal(TutorialState.Done, State(game));
                Assert.Equal(2, game.Logged("story: StartStory"));
            }
        }
    }
}
