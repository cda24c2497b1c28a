// The café boss fight: drawn after enough customer taps, the appear animation, the talks, the three options
// (fight, talk, apology), the rewards, and the draw and apology rules the encounter rests on.
using Host;
using SolroVio;
using Xunit;

namespace CatCafe.Tests {

    /// <summary>
    /// Each test opens a café through Game.InCafe, which a using block disposes. The tests drive
    /// the boss encounter only through taps, waits and the game's log. They read results from the
    /// live save (game.Save) and from the save again after RestartInCafe.
    /// </summary>
    public class BossTests {

        /// <summary>
        /// Path prefix of the boss UI under UICanvas; all fight, talk, apology and reward-screen
        /// paths below are built on it.
        /// </summary>
        const string PK = "UICanvas/CustomerPKUI/";
        /// <summary>
        /// Path prefix of the one-button system dialog's window, used for the apology level-up
        /// notice.
        /// </summary>
        const string Dialog = "GameManager/SystemUI/Dialog1Button/Window/";

        // Taps customers (adding them with the add-customer button when none is out) until the boss count runs out
        // (or the next customer draw, which may come during a tap, has already refreshed it).
        static void TapDownToBoss(Game game) {
            // The countdown is read live from ClickObjectUI on every pass, so the loop sees any
            // change a tap makes to it.
            ClickObjectUI click = Core.GetUI<ClickObjectUI>();
            // taps only feeds the safety cap; last keeps the count seen after the previous tap so
            // a jump upward can be noticed.
            for (int taps = 0, last = click.CurrentBossAppearClickCount; click.CurrentBossAppearClickCount > 0; taps++) {
                // A count that never drops would otherwise loop forever; 600 taps fails the test
                // instead.
                Assert.True(taps < 600, "boss count never ran out");
                // The wildcard matches any customer on the floor. With the floor empty, the
                // add-customer button is tapped instead, so customers keep coming until taps can
                // land again.
                if (Program.Find("SpriteCanvas/*/Image/Raycast") != null) game.Tap("SpriteCanvas/*/Image/Raycast");
                else game.Tap("UICanvas/BottomUI/BG/AddCustomer/Button");
                // A count higher than the last one means a boss draw reset it during this tap.
                // Waiting for it to reach 0 would then need a full new round, so the loop ends
                // here.
                if (click.CurrentBossAppearClickCount > last) break;
                last = click.CurrentBossAppearClickCount;
            }
        }

        // A boss put on by the game's own entry point, played up to its option screen.
        static void StartBoss(Game game, int boss) {
            // Calls the game's own entry point with a fixed boss number, skipping the tap
            // countdown and the draw.
            MonoInstance<MainManager>.GetInstance().StartBossPK(boss);
            // The fight button being active marks the option screen as ready; the appear animation
            // and talk may take up to 10 s.
            game.WaitFor(() => game.Active(PK + "SelectOption/HpButton"), 10);
        }

        static int Love(Game game) {
            PlayerData player = game.Save.playerData;
            // NowClerkID counts from 1 while clerksData counts from 0, so clerk 1 is
            // clerksData[0]; LoveExps is indexed by the current outfit.
            return game.Save.clerksData[player.NowClerkID - 1].LoveExps[player.NowClerkClothIndex];
        }

        static BossRewardPreset Reward(int boss) {
            // A boss preset holds only a reward ID; the money, exp and love amounts come from the
            // BossRewardPreset with that ID.
            return Preset<BossRewardPreset>.Find(Preset<BossCustomersPreset>.Find(boss).reward);
        }

        // Waits for the reward screen after the game, then taps it away: back to the café.
        static void TakeReward(Game game) {
            game.WaitFor(() => game.Active(PK + "EndFrame"), 5);
            game.Wait(1.1f);
            // The reward is paid on this tap, not when the screen shows: FightFromTaps checks that
            // the money is unchanged while EndFrame is up and changed afterwards.
            game.Tap(PK + "EndFrame");
            game.Wait(0.5f);
        }

        [Fact]
        public void FightFromTaps() {
            using (Game game = Game.InCafe()) {
                // Bosses come from level 2.
                game.Save.playerData.Level = 2;
                // SaveLevel writes the level to the save, and the restart makes the café start at
                // level 2.
                game.Save.playerData.SaveLevel();
                game.RestartInCafe();

                TapDownToBoss(game);
                // The appear animation comes within 8 s of the countdown running out.
                game.WaitFor(() => game.Active("UICanvas/BossAppearUI"), 8);
                // Once a boss is drawn, the countdown is back at 35 taps.
                Assert.Equal(35, Core.GetUI<ClickObjectUI>().CurrentBossAppearClickCount);
                // No CustomerB_ talk is logged while the appear animation runs; it comes only
                // between the animation and the option screen.
                Assert.Equal(0, game.Logged("story: CustomerB_"));

                game.WaitFor(() => game.Active(PK + "SelectOption/HpButton"), 10);
                // The appear UI is closed by the time the options show.
                Assert.False(game.Active("UICanvas/BossAppearUI"));
                string talk = game.Log.Find(l => l.StartsWith("story: CustomerB_"));
                // The boss number is the text after the prefix, e.g. "story: CustomerB_3" gives
                // boss 3.
                int boss = int.Parse(talk.Substring("story: CustomerB_".Length));
                BossCustomersPreset preset = Preset<BossCustomersPreset>.Find(boss);
                // The drawn boss belongs to the player's level, 2.
                Assert.Equal(2, preset.level);

                // The customers' experience stays below the next level.
                PlayerData player = game.Save.playerData;
                player.LevelExp = 0;
                int money = player.Money, exp = player.LevelExp, love = Love(game);
                game.Tap(PK + "SelectOption/HpButton");
                Assert.True(game.Active(PK + "HPFrame"));
                // Ceiling of outHp / atk: with outHp 100 and atk 30, (100 + 29) / 30 = 4 presses,
                // the fewest that empty the HP.
                int atk = Preset<HPPreset>.Find(player.HPLevel).atk, presses = (preset.outHp + atk - 1) / atk;
                for (int i = 0; i < presses; i++) game.Tap(PK + "CustomerGroup/Boss");
                // The CustomerA_ talk for this boss plays once after the win, before the reward
                // screen.
                game.WaitFor(() => game.Logged("story: CustomerA_" + boss) == 1, 3);

                BossRewardPreset reward = Reward(boss);
                game.WaitFor(() => game.Active(PK + "EndFrame"), 5);
                // The success text puts a "+" before the amount and ends in a newline, e.g.
                // successMoney 50 gives "Money +50\n".
                Assert.Equal("Money +" + reward.successMoney + "\n", game.Text(PK + "EndFrame/LayoutGroup/Money/Text"));
                Assert.Equal(money, player.Money);
                TakeReward(game);

                Assert.Equal(money + reward.successMoney, player.Money);
                Assert.Equal(exp + reward.successExp, player.LevelExp);
                Assert.Equal(love + reward.successLove, Love(game));
                // The return to the café shows CharacterUI, closes the boss UI and clears
                // MainManager's bossAppear flag.
                Assert.True(game.Active("UICanvas/CharacterUI"));
                Assert.False(game.Active("UICanvas/CustomerPKUI"));
                Assert.False(MonoInstance<MainManager>.GetInstance().bossAppear);

                // After the restart only saved values remain. Defeat count, HasAppeared and the
                // money must all have been written to the save, not just kept in memory.
                game.RestartInCafe(0f);
                // DefeatCountData counts from 0, so boss n is at n - 1.
                Assert.Equal(1, game.Save.DefeatCountData[boss - 1].DefeatCount);
                Assert.True(game.Save.DefeatCountData[boss - 1].HasAppeared);
                Assert.Equal(money + reward.successMoney, game.Save.playerData.Money);
            }
        }

        [Fact]
        public void TalkGame() {
            using (Game game = Game.InCafe()) {
                // Boss 1 is started directly, so its presets are known without a draw.
                StartBoss(game, 1);
                PlayerData player = game.Save.playerData;
                int money = player.Money, exp = player.LevelExp, love = Love(game);
                game.Tap(PK + "SelectOption/TalkButton");
                Assert.True(game.Active(PK + "TalkGroup"));

                // The talk game scales with the eloquence level's atk against the boss's talkHp,
                // by the same ceiling division as the fight.
                int atk = Preset<EloquencePreset>.Find(player.EloquenceLevel).atk;
                int presses = (Preset<BossCustomersPreset>.Find(1).talkHp + atk - 1) / atk;
                for (int i = 0; i < presses; i++) {
                    // Each press needs a point in PointGroup to tap; before every press the test
                    // waits up to 1 s for one to be there.
                    game.WaitFor(() => Program.Find(PK + "TalkGroup/PointGroup/*") != null, 1);
                    game.Tap(PK + "TalkGroup/PointGroup/*");
                }
                game.WaitFor(() => game.Logged("story: CustomerA_1") == 1, 3);
                TakeReward(game);

                BossRewardPreset reward = Reward(1);
                Assert.Equal(money + reward.successMoney, player.Money);
                Assert.Equal(exp + reward.successExp, player.LevelExp);
                // A talk win pays the same success money, exp and love as a fight win.
                Assert.Equal(love + reward.successLove, Love(game));
                Assert.Equal(1, game.Save.DefeatCountData[0].DefeatCount);
                Assert.True(game.Active("UICanvas/CharacterUI"));
            }
        }

        [Fact]
        public void Apology() {
            using (Game game = Game.InCafe()) {
                StartBoss(game, 1);
                PlayerData player = game.Save.playerData;
                // ApologizeCount is captured to check that one apology adds exactly one.
                int money = player.Money, exp = player.LevelExp, love = Love(game), count = player.ApologizeCount;
                game.Tap(PK + "SelectOption/ApologizeButton");
                // The boss's CustomerA_ talk still plays after an apology.
                game.WaitFor(() => game.Logged("story: CustomerA_1") == 1, 3);
                game.WaitFor(() => game.Active("UICanvas/CharacterUI"), 3);

                Assert.Equal(count + 1, player.ApologizeCount);
                // An apology pays nothing and counts no defeat. It still marks the boss as met,
                // which the draw in BossDraw relies on.
                Assert.Equal(money, player.Money);
                Assert.Equal(exp, player.LevelExp);
                Assert.Equal(love, Love(game));
                Assert.Equal(0, game.Save.DefeatCountData[0].DefeatCount);
                Assert.True(game.Save.DefeatCountData[0].HasAppeared);
                Assert.False(game.Active("UICanvas/CustomerPKUI"));
                Assert.False(MonoInstance<MainManager>.GetInstance().bossAppear);
            }
        }

        // Time runs out before the boss's HP is gone: a loss, with the fail rewards and no defeat counted.
        [Fact]
        public void NotEnoughPressesLoses() {
            using (Game game = Game.InCafe()) {
                // Extra money is added and saved before the fight. The fail text below has no "+"
                // of its own, so any sign comes from failMoney itself.
                game.Save.AddMoney(500);
                game.Save.playerData.SaveMoney();
                StartBoss(game, 1);
                PlayerData player = game.Save.playerData;
                int money = player.Money, exp = player.LevelExp, love = Love(game);
                game.Tap(PK + "SelectOption/HpButton");
                // Five presses are taken as too few for boss 1's outHp at the starting HP level.
                for (int i = 0; i < 5; i++) game.Tap(PK + "CustomerGroup/Boss");
                // The game is not over 8 s in. The CustomerA_1 talk must then come within the next
                // 3 s, which places the time limit's end in that window.
                game.Wait(8f);
                Assert.Equal(0, game.Logged("story: CustomerA_1"));
                game.WaitFor(() => game.Logged("story: CustomerA_1") == 1, 3);

                BossRewardPreset reward = Reward(1);
                game.WaitFor(() => game.Active(PK + "EndFrame"), 5);
                Assert.Equal("Money " + reward.failMoney + "\n", game.Text(PK + "EndFrame/LayoutGroup/Money/Text"));
                TakeReward(game);

                // A loss pays failMoney, failExp and failLove, and only on the reward tap, like a
                // win.
                Assert.Equal(money + reward.failMoney, player.Money);
                Assert.Equal(exp + reward.failExp, player.LevelExp);
                Assert.Equal(love + reward.failLove, Love(game));
                Assert.Equal(0, game.Save.DefeatCountData[0].DefeatCount);
                Assert.True(game.Save.DefeatCountData[0].HasAppeared);
                Assert.True(game.Active("UICanvas/CharacterUI"));
            }
        }

        // The apology that reaches the level's count raises the apology level (dialog System 9); at the last level the
        // count only grows.
        [Fact]
        public void ApologyLevelUp() {
            using (Game game = Game.InCafe()) {
                PlayerData player = game.Save.playerData;
                // The count is set one short of level 1's threshold. If time is 5, the count
                // becomes 4, the apology makes it 5, the level goes to 2 and the count restarts at
                // 0.
                player.ApologizeCount = Preset<ApologizePreset>.Find(1).time - 1;
                // SaveApologizeLevel writes the count and level so the game's own apology code
                // reads them.
                player.SaveApologizeLevel();
                StartBoss(game, 1);
                game.Tap(PK + "SelectOption/ApologizeButton");
                game.WaitFor(() => game.Active("UICanvas/CharacterUI"), 5);

                Assert.Equal(2, player.ApologizeLevel);
                Assert.Equal(0, player.ApologizeCount);
                Assert.True(game.Active(Dialog + "TitleText"));
                // The notice title is system text 9 with the new level put into it.
                Assert.Equal(string.Format(Game.SystemText(9), 2), game.Text(Dialog + "TitleText"));
                game.Tap(Dialog + "Button1");
                Assert.False(game.Active(Dialog + "TitleText"));

                // Apology levels run from 1 to the number of presets, so Length is the last level.
                int last = Preset<ApologizePreset>.Length;
                player.ApologizeLevel = last;
                // At the last level the count is again one short of its threshold, to show that
                // reaching it raises nothing.
                player.ApologizeCount = Preset<ApologizePreset>.Find(last).time - 1;
                player.SaveApologizeLevel();
                StartBoss(game, 1);
                game.Tap(PK + "SelectOption/ApologizeButton");
                game.WaitFor(() => game.Active("UICanvas/CharacterUI"), 5);

                Assert.Equal(last, player.ApologizeLevel);
                // With no next level the count is not reset; it stays at the threshold and no
                // notice opens.
                Assert.Equal(Preset<ApologizePreset>.Find(last).time, player.ApologizeCount);
                Assert.False(game.Active(Dialog + "TitleText"));

                // The restart shows that the level and the grown count were both saved.
                game.RestartInCafe(0f);
                Assert.Equal(last, game.Save.playerData.ApologizeLevel);
                Assert.Equal(Preset<ApologizePreset>.Find(last).time, game.Save.playerData.ApologizeCount);
            }
        }

        // The draw: a boss not met yet comes before those met; met bosses on the blacklist never come, and with every
        // boss blacklisted a customer comes instead.
        [Fact]
        public void BossDraw() {
            using (Game game = Game.InCafe()) {
                // Level 5 allows bosses 1 to 9; all but boss 5 have been met.
                game.Save.playerData.Level = 5;
                game.Save.playerData.SaveLevel();
                for (int boss = 1; boss <= 9; boss++) {
                    // Boss 5 is the only one with HasAppeared false; SaveHasAppeared writes each
                    // flag so the restart loads them.
                    game.Save.DefeatCountData[boss - 1].HasAppeared = boss != 5;
                    game.Save.DefeatCountData[boss - 1].SaveHasAppeared();
                }
                game.RestartInCafe();

                TapDownToBoss(game);
                game.WaitFor(() => game.Logged("story: CustomerB_") == 1, 15);
                // The single talk logged is boss 5's, the only unmet boss.
                Assert.Equal(1, game.Logged("story: CustomerB_5"));
                game.WaitFor(() => game.Active(PK + "SelectOption/ApologizeButton"), 2);
                // Apologizing ends the encounter without rewards, keeping the money and exp
                // unchanged for the second half.
                game.Tap(PK + "SelectOption/ApologizeButton");
                game.WaitFor(() => game.Active("UICanvas/CharacterUI"), 5);
                // Meeting boss 5 marks it as met, so all nine are now met.
                Assert.True(game.Save.DefeatCountData[4].HasAppeared);

                // The customers' experience stays below the next level.
                game.Save.playerData.LevelExp = 0;
                for (int boss = 1; boss <= 9; boss++) {
                    // With every boss met, blacklisting all nine leaves the draw nothing to pick.
                    game.Save.DefeatCountData[boss - 1].IsBlacklist = true;
                    game.Save.DefeatCountData[boss - 1].SaveBlacklist();
                }
                TapDownToBoss(game);
                // The countdown back at 35 shows that a draw took place and refreshed it.
                game.WaitFor(() => Core.GetUI<ClickObjectUI>().CurrentBossAppearClickCount == 35, 8);
                // 8 s covers the appear animation, which should not start at all.
                game.Wait(8f);
                Assert.False(game.Active("UICanvas/BossAppearUI"));
                // Still only the earlier CustomerB_5 talk: the draw gave a customer, not a boss.
                Assert.Equal(1, game.Logged("story: CustomerB_"));
                Assert.False(MonoInstance<MainManager>.GetInstance().bossAppear);
            }
        }
    }
}
