/*
 * Runs a timed tutorial talk duel in which clicks lower a boss's talk HP. The constructor reads
 * the boss's maximum HP from its preset, then Initialize registers ClickEvent on the tutorial
 * observer event and asks once for a random point. Each Update while time and HP remain asks for a
 * new random point every 0.4 s, counts the timer down and refreshes the timer text and boss
 * animation. When either runs out, Update sets isEnd. Release must then run to set the win flag
 * and unregister ClickEvent.
 */
using UnityEngine;

namespace SolroVio.Tutorial
{
    /// <summary>
    /// The tutorial's talk duel: the global TouchPlusGame bound to the tutorial's Core,
    /// CustomerPKUI and TutorialManager.observerEvent.
    /// </summary>
    public class TouchPlusGame : IMiniGame
    {
        const float updateIdleImageSec = 0.35f;
        const float RANDOM_POINT_TIME = 0.4f;

        int halfWidth;
        int halfHeight;
        int bossID;
        int bossMaxHP;
        int bossNowHp;
        bool redChange = false;

        float gameTime = 10f;   //打10秒
        /// <summary>
        /// Starting at 99 makes the first Update refresh the boss animation, since 99 - 10 &gt;
        /// 0.35; after that it holds the game time of the last refresh.
        /// </summary>
        float nowUpdateIdleSec = 99f;
        float nowRandomTime = RANDOM_POINT_TIME;

        public float GameTime { get { return gameTime; } }

        public TouchPlusGame(int setBossID)
        {
            bossID = setBossID;
            bossMaxHP = Preset<BossCustomersPreset>.Find(setBossID).talkHp;
            bossNowHp = bossMaxHP;
            Initialize();
        }

        public override void Initialize()
        {
            type = MiniGameType.TouchPlus;
            halfWidth = Screen.width / 2;
            halfHeight = Screen.height / 2;

            nowRandomTime = RANDOM_POINT_TIME;
            // Clicks come from the talk points through the observer event; Release removes this
            // handler.
            MonoInstance<TutorialManager>.GetInstance().observerEvent.BossIntClickPoint.Register(ClickEvent);
            MonoInstance<TutorialManager>.GetInstance().observerEvent.BossIntRandomPoint.Notify();
        }

        public override void Update()
        {
            // Both limits are checked before the countdown, so the frame that finds time or HP
            // spent only resets the points and ends the game.
            if ((gameTime > 0f) && (bossNowHp > 0))
            {
                if (nowRandomTime > 0f)
                {
                    nowRandomTime -= Time.deltaTime;
                }
                else
                {
                    MonoInstance<TutorialManager>.GetInstance().observerEvent.BossIntRandomPoint.Notify();
                    nowRandomTime = RANDOM_POINT_TIME;
                }

                UpdateGameTimeText();
                gameTime -= Time.deltaTime;

                // redChange makes the colour switch happen once, the first frame the timer falls
                // below 3 s.
                if (gameTime < 3f && !redChange)
                {
                    redChange = true;
                    Core.GetUI<CustomerPKUI>().SetTimeTextColor(1);
                }

                // Example: last refresh at 10.0 and now 9.6 gives 0.4 > 0.35, so the animation
                // updates.
                if ((nowUpdateIdleSec - gameTime) > updateIdleImageSec)
                {
                    nowUpdateIdleSec = gameTime;
                    Core.GetUI<CustomerPKUI>().BossAnimUpdate(bossID);
                }
            }
            else
            {
                Core.GetUI<CustomerPKUI>().RandomPointInit();
                isEnd = true;
            }
        }

        public void ClickEvent()
        {
            Singleton<AudioController>.Instance.PlayOneShot("SE01");
            Core.GetUI<CustomerPKUI>().UpdateTalkEffect();
            Core.GetUI<CustomerPKUI>().BossShakeAnim(bossID, type);
            // HP is not clamped, so the ratio can drop below 0; with max 100 and HP 40 it is 0.4.
            bossNowHp -= Core.GetSystem<TrainingSystem>().GetEloquenceDamage();
            float amount = (float)bossNowHp / (float)bossMaxHP;
            Core.GetUI<CustomerPKUI>().SetHpAmount(amount);
        }

        public void UpdateGameTimeText()
        {
            Core.GetUI<CustomerPKUI>().SetTimeText(gameTime);
        }

        public override void Release()
        {
            // The last countdown step can leave gameTime slightly negative, so the text shows 0
            // instead.
            if (gameTime < 0f)
                Core.GetUI<CustomerPKUI>().SetTimeText(0f);

            // Winning depends only on HP; if time runs out with HP left, isWin is not set here.
            if (bossNowHp <= 0)
                isWin = true;

            MonoInstance<TutorialManager>.GetInstance().observerEvent.BossIntClickPoint.Remove(ClickEvent);
        }
    }
}
