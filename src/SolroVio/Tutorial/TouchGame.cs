/*
 * Runs a timed tap duel against a boss whose HP comes from BossCustomersPreset outHp. While both
 * time and HP remain, each Update checks for a tap, redraws the time and subtracts the frame time.
 * When either runs out, Update sets isEnd. A tap plays a sound, shows the effect and attack at the
 * tap point, shakes the boss, removes TrainingSystem damage from the HP and redraws the HP bar.
 * Release then sets the time text to zero if time ran out, and sets isWin if the HP is gone.
 */
using UnityEngine;

namespace SolroVio.Tutorial
{
    /// <summary>
    /// The tutorial's tap duel: the global TouchGame bound to the tutorial's Core and CustomerPKUI.
    /// </summary>
    public class TouchGame : IMiniGame
    {
        int halfWidth;
        int halfHeight;
        int bossID;
        int bossMaxHP;
        int bossNowHp;
        bool redChange = false;

        float gameTime = 10f;   //打10秒
        public float GameTime { get { return gameTime; } }

        public TouchGame(int setBossID)
        {
            bossID = setBossID;
            bossMaxHP = Preset<BossCustomersPreset>.Find(setBossID).outHp;
            bossNowHp = bossMaxHP;
            Initialize();
        }

        public override void Initialize()
        {
            type = MiniGameType.Touch;
            // Screen halves turn a mouse position, measured from the bottom-left, into an offset
            // from the centre. On a 1080x1920 screen, a tap at (540, 960) becomes (0, 0).
            halfWidth = Screen.width / 2;
            halfHeight = Screen.height / 2;
        }

        public override void Update()
        {
            if ((gameTime > 0f) && (bossNowHp > 0))
            {
                ClickEvent();
                UpdateGameTimeText();
                gameTime -= Time.deltaTime;

                // The flag lets the time text switch to colour 1 only once, on the first frame
                // below three seconds.
                if (gameTime < 3f && !redChange)
                {
                    redChange = true;
                    Core.GetUI<CustomerPKUI>().SetTimeTextColor(1);
                }
            }
            else
            {
                isEnd = true;
            }
        }

        public void ClickEvent()
        {
            if (Input.GetMouseButtonDown(0))
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE07");
                UpdateEffect(Input.mousePosition);
                Core.GetUI<CustomerPKUI>().BossShakeAnim(bossID, type);
                bossNowHp -= Core.GetSystem<TrainingSystem>().GetHpDamage();
                // With 100 max HP and 5 damage a tap, three taps leave 85/100, which fills the bar
                // to 0.85.
                float amount = (float)bossNowHp / (float)bossMaxHP;
                Core.GetUI<CustomerPKUI>().SetHpAmount(amount);
            }
            else
            {
                // On frames without a tap, the boss's idle animation is advanced instead.
                Core.GetUI<CustomerPKUI>().BossAnimUpdate(bossID);
            }
        }

        public void UpdateGameTimeText()
        {
            Core.GetUI<CustomerPKUI>().SetTimeText(gameTime);
        }

        public void UpdateEffect(Vector2 pos)
        {
            Vector2 effectCenterPos = pos;
            effectCenterPos.x -= halfWidth;
            effectCenterPos.y -= halfHeight;

            Core.GetUI<CustomerPKUI>().UpdateEffect(effectCenterPos, 0.2f);

            Core.GetUI<CustomerPKUI>().ShowAttack(effectCenterPos);
        }

        public override void Release()
        {
            // The last subtraction can leave the time just under zero, so the display is set to
            // exactly 0.
            if (gameTime < 0f)
                Core.GetUI<CustomerPKUI>().SetTimeText(0f);

            if (bossNowHp <= 0)
                isWin = true;
        }
    }
}
