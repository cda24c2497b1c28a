/*
 * Drives the boss-customer showdown screen, from the choice of fight, talk or apology through the
 * reward panel. Initialize looks up the child objects by path, builds a pool of hit effects and
 * wires the three choice buttons and ten tap points. It also subscribes to game-wide events, which
 * Release removes. The buttons only change what is shown and then notify the game logic. The logic
 * calls back through the public setters (health fill, countdown text and colour, hit effects, boss
 * expression, reward text) and through the registered events that end the mini-game and show the
 * rewards. Show resets every panel before the screen appears.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace SolroVio
{
    /// <summary>
    /// 客人PK的 UI
    /// </summary>
    public class CustomerPKUI : IUserInterface
    {
        /// <summary>
        /// 攻擊特效數量
        /// </summary>
        private const int ATTACK_EFFECT_COUNT = 8;
        /// <summary>
        /// Pool of hit effects created once in Initialize and reused in rotation by ShowAttack, so
        /// rapid hits never instantiate new objects.
        /// </summary>
        private GameObject[] attackArray = new GameObject[ATTACK_EFFECT_COUNT];
        /// <summary>
        /// Index of the last pool slot used. ShowAttack advances it before use, so the first hit
        /// after start plays in slot 1, not slot 0.
        /// </summary>
        private int attackIndex;

        /// <summary>
        /// 隨機暫停點 提示
        /// </summary>
        private const int RANDOM_POINT_COUNT = 1;

        /// <summary>
        /// 客人內容 根物件
        /// </summary>
        private GameObject customerGroup;
        /// <summary>
        /// 選項內容 根物件
        /// </summary>
        private GameObject selectGroup;
        /// <summary>
        /// 血條與時間 根物件
        /// </summary>
        private GameObject hPFrame;

        /// <summary>
        /// 結束畫面 根物件
        /// </summary>
        private GameObject endFrame;

        /// <summary>
        /// 打分數 根物件
        /// </summary>
        private GameObject hpGroup;
        /// <summary>
        /// 微破冰 根物件
        /// </summary>
        private GameObject talkGroup;
        private Animator bossAnimator;
        /// <summary>
        /// Set while the boss's Shake animation is running. BossShakeAnim ignores new shakes while
        /// it is set, and BossAnimUpdate clears it once the animator is back in Idle.
        /// </summary>
        private bool isShake;
        /// <summary>
        /// Flash line for the HP fight. Its image alpha at zero means "ready to flash again" to
        /// UpdateEffect.
        /// </summary>
        private GameObject effectLine;
        /// <summary>
        /// 微破冰 專用 替身演員的動態 物件
        /// </summary>
        private Animator talkEffectAnimator;
        /// <summary>
        /// 微破冰 專用 未顯示的暫停點
        /// </summary>
        private List<GameObject> pointList = new List<GameObject>();
        /// <summary>
        /// 微破冰 專用 已顯示的隨機暫停點
        /// </summary>
        private List<GameObject> pointRandomList = new List<GameObject>();
        /// <summary>
        /// Parent of the ten tap points, which are named "0" to "9".
        /// </summary>
        private GameObject pointGroup;

        //文字
        private Text timeText;
        private Text rewardMoneyText;
        private Text rewardExpText;
        private Text rewardLoveText;

        //血條
        private Image hpImage;
        /// <summary>
        /// 血條特效
        /// </summary>
        private Image effectImage;
        /// <summary>
        /// Boss 的 圖片
        /// </summary>
        private Image bossImage;

        /// <summary>
        /// Opaque white with zero alpha, used as the start or end of every fade on this screen.
        /// </summary>
        Color ALPHA_COLOR = new Color(1, 1, 1, 0);

        public CustomerPKUI()
        {
        }

        public override void Initialize(GameObject canvas)
        {
            // Every lookup below depends on this exact child hierarchy under the canvas; a renamed
            // child makes Find return null and Initialize fails on the next member access.
            rootUI = canvas.transform.Find("CustomerPKUI").gameObject;
            customerGroup = rootUI.transform.Find("CustomerGroup").gameObject;
            bossImage = customerGroup.transform.Find("Boss").GetComponent<Image>();
            bossAnimator = customerGroup.transform.Find("Boss").GetComponent<Animator>();
            hpGroup = rootUI.transform.Find("HpGroup").gameObject;
            talkGroup = rootUI.transform.Find("TalkGroup").gameObject;
            effectLine = hpGroup.transform.Find("Effect").gameObject;
            effectImage = effectLine.GetComponent<Image>();
            selectGroup = rootUI.transform.Find("SelectOption").gameObject;
            hPFrame = rootUI.transform.Find("HPFrame").gameObject;
            timeText = hPFrame.transform.Find("TimeText").GetComponent<Text>();
            hpImage = hPFrame.transform.Find("Hp").GetComponent<Image>();

            // end
            endFrame = rootUI.transform.Find("EndFrame").gameObject;
            rewardMoneyText = endFrame.transform.Find("LayoutGroup/Money/Text").GetComponent<Text>();
            rewardExpText = endFrame.transform.Find("LayoutGroup/Exp/Text").GetComponent<Text>();
            rewardLoveText = endFrame.transform.Find("LayoutGroup/Love/Text").GetComponent<Text>();

            talkEffectAnimator = talkGroup.transform.Find("TalkEffect").GetComponent<Animator>();

            // All hit effects sit under this anchor with zero local position, so ShowAttack's
            // positions are relative to it.
            Transform hpAttackPoint = hpGroup.transform.Find("AttackObject");
            // The Attack prefab must have an Animator with an "Attack" state, because ShowAttack
            // plays it by name.
            GameObject attackPrefab = Resources.Load("Prefab/Attack") as GameObject;
            for (int i = 0; i < ATTACK_EFFECT_COUNT; i++)
            {
                attackArray[i] = GameObject.Instantiate(attackPrefab, hpAttackPoint);
                attackArray[i].transform.localPosition = Vector3.zero;
                attackArray[i].SetActive(false);
            }

            UnityEngine.UI.Button bt = selectGroup.transform.Find("HpButton").GetComponent<Button>();
            bt.onClick.AddListener(BossHpPKEvent);
            bt = selectGroup.transform.Find("TalkButton").GetComponent<Button>();
            bt.onClick.AddListener(BossIntPKEvent);
            bt = selectGroup.transform.Find("ApologizeButton").GetComponent<Button>();
            bt.onClick.AddListener(BossApologizeEvent);


            pointGroup = talkGroup.transform.Find("PointGroup").gameObject;
            // Tap points start hidden and in the unused pool, and RandomPoint later activates them
            // at random.
            for (int i = 0; i < 10; i++)
            {
                // The variable is declared inside the loop, so each click handler captures its own
                // point rather than the last one.
                GameObject point = pointGroup.transform.Find(i.ToString()).gameObject;
                point.SetActive(false);
                bt = point.GetComponent<Button>();
                bt.onClick.AddListener(() =>
                {
                    // A tapped point is hidden but stays in pointRandomList until RandomPoint
                    // trims it or RandomPointInit resets the list.
                    point.SetActive(false);
                    ClickPoint();
                });
                pointList.Add(point);
            }

            // These subscriptions last until Release removes them, so Release has to run before
            // this object is thrown away.
            MonoInstance<MainManager>.GetInstance().observerEvent.BossTalkAfter.Register(BossTalkAfter);
            MonoInstance<MainManager>.GetInstance().observerEvent.BossPkReward.Register(BossReward);
            MonoInstance<MainManager>.GetInstance().observerEvent.BossIntRandomPoint.Register(RandomPoint);

            // Hidden until Show is called, which also resets every panel through InitValue.
            Hide(false);
        }

        #region 按鈕事件
        /// <summary>
        /// Boss PK 血戰
        /// </summary>
        public void BossHpPKEvent()
        {
            // Clears effects still active from an earlier round before the new fight starts.
            for (int i = 0; i < ATTACK_EFFECT_COUNT; i++)
            {
                attackArray[i].SetActive(false);
            }
            SelectGroupVisible(false);
            HPFrameVisible(true);
            // Turning the line on also sets its alpha to zero, so the first UpdateEffect call of
            // this fight flashes it.
            SetEffectLineVisible(true);
            hpGroup.SetActive(true);

            // Notified last, so the game logic sees the fight layout already in place.
            MonoInstance<MainManager>.GetInstance().observerEvent.BossHpPK.Notify();
        }

        /// <summary>
        /// 顯示攻擊特效
        /// </summary>
        public void ShowAttack(Vector2 screenPos)
        {
            attackIndex++;
            // Wraps the ring of 8 slots: with attackIndex at 7 it becomes 8, which resets to 0.
            if (attackIndex >= ATTACK_EFFECT_COUNT)
            {
                attackIndex = 0;
            }

            attackArray[attackIndex].transform.localPosition = screenPos;
            attackArray[attackIndex].SetActive(true);
            // Restarts the clip from time 0 even when the reused slot was still playing.
            attackArray[attackIndex].GetComponent<Animator>().Play("Attack", 0, 0f);
        }

        /// <summary>
        /// Boss PK 口戰
        /// </summary>
        public void BossIntPKEvent()
        {
            SelectGroupVisible(false);
            HPFrameVisible(true);
            talkGroup.SetActive(true);
            // Puts points left over from a previous talk round back in the unused pool before the
            // logic starts requesting new ones.
            RandomPointInit();
            MonoInstance<MainManager>.GetInstance().observerEvent.BossIntPK.Notify();
        }

        /// <summary>
        /// 初始化隨機點
        /// </summary>
        public void RandomPointInit()
        {
            // Nothing to return when no point is shown.
            if (pointRandomList.Count == 0)
                return;

            // The step "i--, i++" leaves i at 0, so every pass takes the first element and the
            // loop ends only when pointRandomList is empty. With three shown points it runs three
            // times and moves all of them back to pointList.
            for (int i = 0; i < pointRandomList.Count; i--, i++)
            {
                GameObject point = pointRandomList[i];
                point.SetActive(false);
                pointRandomList.RemoveAt(i);
                pointList.Add(point);
            }
        }

        //隨機點
        protected void RandomPoint()
        {
            // Each call shows RANDOM_POINT_COUNT points picked at random from the unused pool.
            // Random.Range with ints excludes the upper bound, so the index stays in range.
            for (int i = 0; i < RANDOM_POINT_COUNT; i++)
            {
                int index = Random.Range(0, pointList.Count);
                GameObject point = pointList[index];
                pointList.RemoveAt(index);
                pointRandomList.Add(point);
                point.SetActive(true);
            }

            // Up to five points stay shown. When a sixth is added, the loop below retires the
            // oldest.
            if (pointRandomList.Count <= 5)
                return;

            // Oldest-first removal: the list is in order of appearance, so index 0 is the earliest
            // point still shown or tapped. With ten points and this cap, pointList always holds at
            // least four.
            for (int i = RANDOM_POINT_COUNT; i > 0; i--)
            {
                GameObject point = pointRandomList[0];
                pointRandomList.RemoveAt(0);
                pointList.Add(point);
                point.SetActive(false);
            }
        }

        /// <summary>
        /// 點暫停點
        /// </summary>
        protected void ClickPoint()
        {
            // The screen only reports the tap; the game logic reacts to it.
            MonoInstance<MainManager>.GetInstance().observerEvent.BossIntClickPoint.Notify();
        }

        /// <summary>
        /// Boss PK 道歉
        /// </summary>
        public void BossApologizeEvent()
        {
            // The apology path shows no HP frame or mini-game panel; the logic takes over after
            // the notify.
            SelectGroupVisible(false);
            MonoInstance<MainManager>.GetInstance().observerEvent.BossApologizePK.Notify();
        }
        #endregion

        /// <summary>
        /// 小遊戲 結束
        /// </summary>
        public void BossTalkAfter()
        {
            // Registered on BossTalkAfter. It closes both mini-game panels and hides the boss
            // until BossReward shows it again.
            hpGroup.SetActive(false);
            talkGroup.SetActive(false);
            CustomerGroupVisible(false);
            HPFrameVisible(false);
            SetEffectLineVisible(false);
        }
        /// <summary>
        /// 獎勵
        /// </summary>
        public void BossReward()
        {
            // Registered on BossPkReward. The reward texts are expected to be filled in through
            // SetRewardText.
            CustomerGroupVisible(true);
            EndFrameVisible(true);
        }

        public override void Show(bool FadeIn = false, bool moveUp = false)
        {
            // Reset runs before base.Show, so the screen never appears with the previous round's
            // panels or values.
            InitValue();
            base.Show(FadeIn, moveUp);
        }

        protected void InitValue()
        {
            SelectGroupVisible(true);
            CustomerGroupVisible(true);
            HPFrameVisible(false);
            EndFrameVisible(false);
            SetEffectLineVisible(false);
            // A fill of 1 is full health, and 10 appears as "10.00" through SetTimeText.
            SetHpAmount(1);
            SetTimeText(10);
        }

        #region 控制元件的顯示與否
        /// <summary>
        /// 客戶 物件 顯示與否
        /// </summary>
        /// <param name="visible"></param>
        public void CustomerGroupVisible(bool visible)
        {
            customerGroup.SetActive(visible);
        }

        /// <summary>
        /// 選項組 顯示與否
        /// </summary>
        public void SelectGroupVisible(bool visible)
        {
            selectGroup.SetActive(visible);
        }
        /// <summary>
        /// 血條與倒數秒數 顯示與否
        /// </summary>
        public void HPFrameVisible(bool visible)
        {
            hPFrame.SetActive(visible);
        }
        /// <summary>
        /// 雙方結束 畫面 顯示與否
        /// </summary>
        public void EndFrameVisible(bool visible)
        {
            endFrame.SetActive(visible);
            if (visible)
            {
                Image bgImage = endFrame.GetComponent<Image>();
                bgImage.color = ALPHA_COLOR;
                bgImage.DOColor(Color.white, 0.2f);
                // Pop-in: scale 0.1 grows to 1.1 over 0.15 s, then settles to 1.0 over 0.05 s.
                // That is 0.2 s in all, the same length as the background fade.
                endFrame.transform.localScale = Vector3.one * 0.1f;
                endFrame.transform.DOScale(Vector3.one * 1.1f, 0.15f).OnComplete(
                    () =>
                    {
                        endFrame.transform.DOScale(Vector3.one * 1.0f, 0.05f);
                    });
            }
        }

        /// <summary>
        /// 設置特效 顯示與否
        /// </summary>
        public void SetEffectLineVisible(bool visible)
        {
            effectLine.SetActive(visible);
            if (visible)
                effectImage.color = ALPHA_COLOR;
        }

        /// <summary>
        /// 設置倒數秒數
        /// </summary>
        public void SetTimeText(float time)
        {
            // "F2" always shows two decimals, so 3.5 appears as "3.50".
            timeText.text = time.ToString("F2");
        }
        /// <summary>
        /// 設置倒數秒數 顏色
        /// </summary>
        /// <param name="colorInt"></param>
        public void SetTimeTextColor(int colorInt)
        {
            // Only 1 selects red; 0 and any other value give white.
            switch (colorInt)
            {
                case 0:
                    timeText.color = Color.white;
                    break;
                case 1:
                    timeText.color = Color.red;
                    break;
                default:
                    timeText.color = Color.white;
                    break;
            }
        }
        /// <summary>
        /// 設置血條
        /// </summary>
        public void SetHpAmount(float amount)
        {
            // Image.fillAmount runs from 0 (empty) to 1 (full).
            hpImage.fillAmount = amount;
        }
        /// <summary>
        /// 設置 獎勵 文字
        /// </summary>
        public void SetRewardText(Reward reward)
        {
            string money = string.Empty;
            string exp = string.Empty;
            string love = string.Empty;

            // A zero amount hides the whole row, using the text's parent as the row; positive and
            // negative amounts use separate format strings from SystemPreset.
            if (reward.money != 0)
            {
                rewardMoneyText.transform.parent.gameObject.SetActive(true);
                if (reward.money > 0)
                    money = string.Format(Preset<SystemPreset>.Find(30).text, reward.money);
                else
                    money = string.Format(Preset<SystemPreset>.Find(31).text, reward.money);
                // Money and exp get a trailing newline but love does not.
                money = string.Format("{0}{1}", money, "\n");
            }
            else
            {
                rewardMoneyText.transform.parent.gameObject.SetActive(false);
            }
            if (reward.exp != 0)
            {
                rewardExpText.transform.parent.gameObject.SetActive(true);
                if (reward.exp > 0)
                    exp = string.Format(Preset<SystemPreset>.Find(32).text, reward.exp);
                else
                    exp = string.Format(Preset<SystemPreset>.Find(33).text, reward.exp);
                exp = string.Format("{0}{1}", exp, "\n");
            }
            else
            {
                rewardExpText.transform.parent.gameObject.SetActive(false);
            }
            if (reward.love != 0)
            {
                rewardLoveText.transform.parent.gameObject.SetActive(true);
                if (reward.love > 0)
                    love = string.Format(Preset<SystemPreset>.Find(34).text, reward.love);
                else
                    love = string.Format(Preset<SystemPreset>.Find(35).text, reward.love);
            }
            else
            {
                rewardLoveText.transform.parent.gameObject.SetActive(false);
            }

            // Texts for hidden rows are set to empty strings, so a row shown later never keeps an
            // old value.
            rewardMoneyText.text = money;
            rewardExpText.text = exp;
            rewardLoveText.text = love;
        }
        #endregion

        /// <summary>
        /// 更新特效 用於Hp戰
        /// </summary>
        /// <param name="pos">世界座標</param>
        /// <param name="alphaSec">透明度淡入 秒數</param>
        public void UpdateEffect(Vector2 pos, float alphaSec = 0.2f)
        {
            // The line moves on every call, but the flash below only restarts once the last fade
            // has reached zero alpha.
            effectLine.transform.localPosition = pos;

            Image img = effectLine.GetComponent<Image>();
            if (img.color.a == 0f)
            {
                img.color = Color.white;
                // Flashes to full white and fades back to zero alpha over alphaSec, 0.2 s by
                // default.
                img.DOColor(ALPHA_COLOR, alphaSec);
            }
        }
        /// <summary>
        /// 開始閃光 用於微破冰
        /// </summary>
        public void UpdateTalkEffect()
        {
            // Layer -1 plays the first state named "Light", and time 0 restarts it even if it is
            // already playing.
            talkEffectAnimator.Play("Light", -1, 0f);
        }

        #region 微破冰
        /// <summary>
        /// 表情變化
        /// </summary>
        /// <param name="bossID">Boss的id</param>
        public void BossShakeAnim(int bossID, MiniGameType type)
        {

            // A second hit during a shake changes neither the animation nor the expression.
            if (isShake)
                return;
            isShake = true;
            bossAnimator.Play("Shake");
            BossShakeImage(bossID, type);
        }
        /// <summary>
        /// 表情變化
        /// </summary>
        /// <param name="bossID">Boss的id</param>
        public void BossShakeImage(int bossID, MiniGameType type)
        {
            string path = string.Empty;
            // Touch and any unlisted type show the injured picture, and TouchPlus shows the
            // convinced one. Each path is the preset's file name under the boss texture folder.
            switch (type)
            {
                case MiniGameType.Touch:
                    path = string.Format("{0}{1}", "TalkScenario/Texture/Character/Boss/",
                                                                        Preset<BossCustomersPreset>.Find(bossID).injuredPath);
                    break;
                case MiniGameType.TouchPlus:
                    path = string.Format("{0}{1}", "TalkScenario/Texture/Character/Boss/",
                                                                        Preset<BossCustomersPreset>.Find(bossID).convincePath);
                    break;
                default:
                    path = string.Format("{0}{1}", "TalkScenario/Texture/Character/Boss/",
                                                                        Preset<BossCustomersPreset>.Find(bossID).injuredPath);
                    break;
            }
            SetSprite(path);
        }
        /// <summary>
        /// 表情變化 更新
        /// </summary>
        /// <param name="bossID">Boss的id</param>
        public void BossAnimUpdate(int bossID)
        {
            // Meant to be polled. It does nothing until a shake has started, then restores the
            // normal face the first time the animator's layer 0 is in Idle.
            if (!isShake)
                return;
            if (bossAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle") && isShake)
            {
                BossIdleImage(bossID);
                isShake = false;
            }
        }
        /// <summary>
        /// 表情設定成平常
        /// </summary>
        /// <param name="bossID">Boss的id</param>
        public void BossIdleImage(int bossID)
        {
            string path = string.Format("{0}{1}", "TalkScenario/Texture/Character/Boss/",
                                                                        Preset<BossCustomersPreset>.Find(bossID).imagePath);
            SetSprite(path);
        }
        /// <summary>
        /// 設定照片
        /// </summary>
        protected void SetSprite(string cgPath)
        {
            // Resources.Load returns null for a missing path, so the boss keeps its current
            // picture.
            Texture2D texTemp = Resources.Load<Texture2D>(cgPath);
            if (texTemp)
            {
                // Uses the whole texture with a centre pivot. SetNativeSize then resizes the Image
                // to the texture's pixel size.
                Sprite spriteTemp = Sprite.Create(texTemp, new Rect(0, 0, texTemp.width, texTemp.height),
                                                    new Vector2(0.5f, 0.5f));
                if (spriteTemp)
                {
                    bossImage.sprite = spriteTemp;
                    bossImage.SetNativeSize();
                }
            }
        }
        #endregion

        public override void Release()
        {
            // Removes the same three handlers Initialize registered.
            MonoInstance<MainManager>.GetInstance().observerEvent.BossTalkAfter.Remove(BossTalkAfter);
            MonoInstance<MainManager>.GetInstance().observerEvent.BossPkReward.Remove(BossReward);
            MonoInstance<MainManager>.GetInstance().observerEvent.BossIntRandomPoint.Remove(RandomPoint);
        }

        public override void Update()
        {
            if (!IsVisible()) return;
        }
    }
}
