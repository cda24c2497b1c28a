/*
 * Drives the boss-customer showdown screen, where the player picks a fight, a talk or an apology
 * and then sees the reward. Initialize resolves every child object once, builds a reusable ring of
 * attack effects, wires the three choice buttons and ten talk points, and subscribes to
 * TutorialManager events. Each choice button hides the selection, shows only the panels that mode
 * uses, and notifies TutorialManager; later events (BossIntRandomPoint, BossTalkAfter,
 * BossPkReward) call back into this class to add talk points, hide the battle and show the result.
 * Show always resets the panels, HP and timer first. A shake flag links BossShakeAnim and
 * BossAnimUpdate, so a shake is not restarted until the idle image is back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

namespace SolroVio.Tutorial
{
    // ボス客との対決（HP・説得・謝罪）UI
    public class CustomerPKUI : IUserInterface
    {
        /// <summary>
        /// Size of the attack effect ring; ShowAttack reuses these objects in turn instead of
        /// creating new ones.
        /// </summary>
        private const int ATTACK_EFFECT_COUNT = 8;
        /// <summary>
        /// White with zero alpha. Setting it hides an image and arms UpdateEffect's
        /// fully-transparent check.
        /// </summary>
        private Color ALPHA_COLOR = new Color(1f, 1f, 1f, 0f);
        private int attackIndex;
        private GameObject[] attackArray = new GameObject[ATTACK_EFFECT_COUNT];
        /// <summary>
        /// Number of points RandomPoint shows per call, and also the number it hides again once
        /// more than five are visible.
        /// </summary>
        private const int RANDOM_POINT_COUNT = 1;
        /// <summary>
        /// Talk points that are hidden and available to be drawn; RandomPoint moves them into
        /// pointRandomList.
        /// </summary>
        List<GameObject> pointList = new List<GameObject>();
        /// <summary>
        /// Visible talk points in the order they appeared, oldest first, so the oldest can be
        /// hidden first.
        /// </summary>
        List<GameObject> pointRandomList = new List<GameObject>();
        /// <summary>
        /// True from BossShakeAnim until BossAnimUpdate sees the animator back in Idle; while set,
        /// new shakes are ignored.
        /// </summary>
        bool isShake = false;
        private GameObject effectLine;
        private GameObject customerGroup;
        private GameObject selectGroup;
        private GameObject hPFrame;
        private GameObject endFrame;
        private GameObject hpGroup;
        private GameObject talkGroup;
        private Animator talkEffectAnimator;
        private Text timeText;
        private Text rewardMoneyText;
        private Text rewardExpText;
        private Text rewardLoveText;
        private Image hpImage;
        private Image effectImage;
        private Image bossImage;
        private Animator bossAnimator;
        private GameObject pointGroup;
        // 初期化処理
        public override void Initialize(GameObject canvas)
        {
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
            endFrame = rootUI.transform.Find("EndFrame").gameObject;
            rewardMoneyText = endFrame.transform.Find("LayoutGroup/Money/Text").GetComponent<Text>();
            rewardExpText = endFrame.transform.Find("LayoutGroup/Exp/Text").GetComponent<Text>();
            rewardLoveText = endFrame.transform.Find("LayoutGroup/Love/Text").GetComponent<Text>();
            talkEffectAnimator = talkGroup.transform.Find("TalkEffect").GetComponent<Animator>();
            var effectLayer = hpGroup.transform.Find("AttackObject");
            // Creates the attack effects up front under the AttackObject layer, starting hidden at
            // the local origin.
            var attackPrefab = Resources.Load("Prefab/Attack") as GameObject;
            for (int i = 0; i < ATTACK_EFFECT_COUNT; i++)
            {
                attackArray[i] = Object.Instantiate(attackPrefab, effectLayer);
                attackArray[i].transform.localPosition = Vector3.zero;
                attackArray[i].SetActive(false);
            }

            Button btn = selectGroup.transform.Find("HpButton").GetComponent<Button>();
            btn.onClick.AddListener(BossHpPKEvent);

            btn = selectGroup.transform.Find("TalkButton").GetComponent<Button>();
            btn.onClick.AddListener(BossIntPKEvent);

            btn = selectGroup.transform.Find("ApologizeButton").GetComponent<Button>();
            btn.onClick.AddListener(BossApologizeEvent);

            pointGroup = talkGroup.transform.Find("PointGroup").gameObject;
            // The ten talk points are children named "0" to "9". Each one hides itself when
            // clicked and reports the click.
            for (int i = 0; i < 10; i++)
            {
                // point is declared inside the loop, so each click lambda captures its own point
                // and not the last one.
                GameObject point = pointGroup.transform.Find(i.ToString()).gameObject;
                point.SetActive(false);

                btn = point.GetComponent<Button>();
                btn.onClick.AddListener(() =>
                {
                    point.SetActive(false);
                    ClickPoint();
                });
                pointList.Add(point);
            }
            // From here on, TutorialManager can drive the talk-point draw, the hiding of the
            // battle panels, and the reward panel.
            MonoInstance<TutorialManager>.GetInstance().observerEvent.BossTalkAfter.Register(BossTalkAfter);
            MonoInstance<TutorialManager>.GetInstance().observerEvent.BossPkReward.Register(BossReward); 
            MonoInstance<TutorialManager>.GetInstance().observerEvent.BossIntRandomPoint.Register(RandomPoint);

            Hide();
        }
        public void BossHpPKEvent()
        {
            // Hides effects left over from an earlier round before the HP fight starts.
            for (int i = 0; i < ATTACK_EFFECT_COUNT; i++)
            {
                attackArray[i].SetActive(false);
            }
            SelectGroupVisible(false);
            HPFrameVisible(true);
            // Also makes the effect line transparent, so the first UpdateEffect call flashes it.
            SetEffectLineVisible(true);
            hpGroup.SetActive(true);
            MonoInstance<TutorialManager>.GetInstance().observerEvent.BossHpPK.Notify();
        }
        public void ShowAttack(Vector2 screenPos)
        {
            // Increments before use, so the first call uses slot 1 and slot 0 comes after slot 7.
            // When all eight are busy, the oldest slot is restarted at the new position.
            attackIndex++;
            if (attackIndex >= ATTACK_EFFECT_COUNT)
            {
                attackIndex = 0;
            }
            attackArray[attackIndex].transform.localPosition = screenPos;
            attackArray[attackIndex].SetActive(true);
            // Restarting at normalized time 0 replays the animation even if that slot was still
            // running.
            attackArray[attackIndex].GetComponent<Animator>().Play("Attack", 0, 0f);
        }
        public void BossIntPKEvent()
        {
            SelectGroupVisible(false);
            HPFrameVisible(true);
            talkGroup.SetActive(true);
            // Clears points left visible by an earlier talk round before TutorialManager starts
            // the new one.
            RandomPointInit(); 
            MonoInstance<TutorialManager>.GetInstance().observerEvent.BossIntPK.Notify();
        }
        public void RandomPointInit()
        {
            // 残したポイントを再度非表示にしてリストに戻す
            if (pointRandomList.Count == 0)
                return;
            // The iterator decrements and then increments, so i stays at 0. Each pass takes the
            // first element until the list is empty; for example, with three left it runs three
            // times.
            for (int i = 0; i < pointRandomList.Count; i--, i++)
            {
                GameObject point = pointRandomList[i];
                point.SetActive(false);
                pointRandomList.RemoveAt(i);
                pointList.Add(point);
            }
        }
        protected void RandomPoint()
        { 
            // ポイント数値分ランダム抽選をさせる
            for (int i = 0; i < RANDOM_POINT_COUNT; i++)
            {
                // Takes a random hidden point and moves it to the end of the visible list, so
                // visible order follows age.
                int randomIndex = UnityEngine.Random.Range(0, pointList.Count);
                GameObject point = pointList[randomIndex];
                pointList.RemoveAt(randomIndex);
                pointRandomList.Add(point);
                point.SetActive(true);

            }

            // 表示中のポイントが5個を超えたら古いものから非表示にする
            if (pointRandomList.Count <= 5)
                return;

            // Returns the oldest visible points to the hidden pool. With one point added per call,
            // the count goes from 6 back to 5, keeping at most five shown.
            for (int i = 0; i < RANDOM_POINT_COUNT; i++)
            {
                GameObject point = pointRandomList[0];
                pointRandomList.RemoveAt(0);
                pointList.Add(point);
                point.SetActive(false);
            }
        }
        protected void ClickPoint()
        {
            MonoInstance<TutorialManager>.GetInstance().observerEvent.BossIntClickPoint.Notify();
        }
        /// <summary>
        /// Unlike the other two choices, this leaves the HP frame and talk group as they are and
        /// only reports the choice.
        /// </summary>
        public void BossApologizeEvent()
        {
            SelectGroupVisible(false);
            MonoInstance<TutorialManager>.GetInstance().observerEvent.BossApologizePK.Notify();
        }
        public void BossTalkAfter()
        {
            // Hides every battle panel, including the boss, before the reward is shown.
            hpGroup.SetActive(false);
            talkGroup.SetActive(false);
            CustomerGroupVisible(false);
            HPFrameVisible(false);
            SetEffectLineVisible(false);
        }
        public void BossReward()
        {
            // Brings the boss back and plays the pop-in of the result frame.
            CustomerGroupVisible(true);
            EndFrameVisible(true);
        }

        // 表示
        public override void Show(bool FadeIn = false, bool moveUp = false)
        {
            // Resets the panels before the base class shows the UI, so each showdown opens on the
            // choice buttons with full HP.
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
            // A fill of 1 is a full bar; SetTimeText(10f) shows "10.00".
            SetHpAmount(1f);
            SetTimeText(10f);
        }
        public void CustomerGroupVisible(bool visible)
        {
            customerGroup.SetActive(visible);
        }
        public void SelectGroupVisible(bool visible)
        {
            selectGroup.SetActive(visible);
        }
        public void HPFrameVisible(bool visible)
        {
            hPFrame.SetActive(visible);
        }
        public void EndFrameVisible(bool visible)
        {
            endFrame.SetActive(visible);
            if (visible)
            {
                Image img = endFrame.GetComponent<Image>();
                img.color = ALPHA_COLOR;
                // The frame fades from transparent to white in 0.2 s. It also grows from 0.1 to
                // 1.1 scale in 0.15 s, then settles to 1.0 in 0.05 s, so both effects end
                // together.
                img.DOColor(Color.white, 0.2f);
                endFrame.transform.localScale = Vector3.one * 0.1f;
                endFrame.transform.DOScale(Vector3.one * 1.1f, 0.15f).OnComplete(() => {
                    endFrame.transform.DOScale(Vector3.one * 1.0f, 0.05f);
                });
            }

        }
        public void SetEffectLineVisible(bool visible)
        {
            effectLine.SetActive(visible);
            if (visible)
            {
                effectImage.color = ALPHA_COLOR;
            }
        }
        public void SetTimeText(float time)
        {
            // Always shows two decimals; for example, 3.5f becomes "3.50".
            timeText.text = time.ToString("F2");
        }
        public void SetTimeTextColor(int colorInt)
        {
            // 1 turns the timer red; 0 and any other value turn it white.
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
        public void SetHpAmount(float amount)
        {
            hpImage.fillAmount = amount;
        }
        /// <summary>
        /// Fills the reward frame from a reward. Each of money, exp and love has its row hidden
        /// when the value is 0. Otherwise the raw value is formatted with a system preset text,
        /// using one text for positive and another for negative values.
        /// </summary>
        public void SetRewardText(Reward reward)
        {
            //お金
            string moneyString = string.Empty;
            // 経験値
            string expString = string.Empty;
            // 愛情値
            string loveString = string.Empty;
            if (reward.money != 0)
            {
                rewardMoneyText.transform.parent.gameObject.SetActive(true);
                if (reward.money > 0)
                    moneyString = string.Format(Preset<SystemPreset>.Find(30).text, reward.money);
                else
                    moneyString = string.Format(Preset<SystemPreset>.Find(31).text, reward.money);

                // Money and exp lines get a trailing newline; love is left without one.
                moneyString = string.Format("{0}{1}", moneyString, '\n');
            }
            else
            {
                rewardMoneyText.transform.parent.gameObject.SetActive(false);
            }


            if (reward.exp != 0)
            {
                rewardExpText.transform.parent.gameObject.SetActive(true);
                if (reward.exp > 0)
                    expString = string.Format(Preset<SystemPreset>.Find(32).text, reward.exp);
                else
                    expString = string.Format(Preset<SystemPreset>.Find(33).text, reward.exp);

                expString = string.Format("{0}{1}", expString, '\n');
            }
            else
            {
                rewardExpText.transform.parent.gameObject.SetActive(false);
            }

            if (reward.love != 0)
            {
                rewardLoveText.transform.parent.gameObject.SetActive(true);
                if (reward.love > 0)
                    loveString = string.Format(Preset<SystemPreset>.Find(34).text, reward.love);
                else
                    loveString = string.Format(Preset<SystemPreset>.Find(35).text, reward.love);
            }
            else
            {
                rewardLoveText.transform.parent.gameObject.SetActive(false);
            }

            rewardMoneyText.text = moneyString;
            rewardExpText.text = expString;
            rewardLoveText.text = loveString;
            
        }

        /// <summary>
        /// Moves the effect line to pos. It only flashes white and starts a fade to transparent
        /// over alphaSec when the line is fully transparent, so calls made during a fade move it
        /// without restarting the flash.
        /// </summary>
        public void UpdateEffect(Vector2 pos, float alphaSec = 0.2f)
        {
            effectLine.transform.localPosition = pos;
            Image image = effectLine.GetComponent<Image>();
            if (image.color.a == 0)
            {
                image.color = Color.white;
                image.DOColor(ALPHA_COLOR, alphaSec);
            }
        }

        public void UpdateTalkEffect()
        {
            // Layer -1 with time 0 restarts the "Light" state on whichever layer holds it, even
            // while it is playing.
            talkEffectAnimator.Play("Light", -1, 0);
        }

        /// <summary>
        /// Shakes the boss and swaps to the hurt or convinced image. Does nothing while an earlier
        /// shake is still pending, because only BossAnimUpdate clears the flag.
        /// </summary>
        public void BossShakeAnim(int bossID, MiniGameType type)
        {
            if (isShake)
            {
                return;
            }
            isShake = true;

            bossAnimator.Play("Shake");

            BossShakeImage(bossID, type);
        }
        public void BossShakeImage(int bossID, MiniGameType type)
        {
            string imagePath = string.Empty;

            // Touch uses the injured image and TouchPlus the convince image; any other mini-game
            // type falls back to injured.
            switch (type)
            {
                case MiniGameType.Touch:
                    imagePath = "TalkScenario/Texture/Character/Boss/" + Preset<BossCustomersPreset>.Find(bossID).injuredPath;
                    break;
                case MiniGameType.TouchPlus:
                    imagePath = "TalkScenario/Texture/Character/Boss/" + Preset<BossCustomersPreset>.Find(bossID).convincePath;
                    break;
                default:
                    imagePath = "TalkScenario/Texture/Character/Boss/" + Preset<BossCustomersPreset>.Find(bossID).injuredPath;
                    break;
            }

            SetSprite(imagePath);
        }

        /// <summary>
        /// Ends a shake once the animator is back in its Idle state: restores the boss's normal
        /// image and allows the next shake.
        /// </summary>
        public void BossAnimUpdate(int bossID)
        {
            if (!isShake)
            {
                return;
            }

            if (bossAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle") && isShake)
            {
                BossIdleImage(bossID);
                isShake = false;
            }
        }

        public void BossIdleImage(int bossID)
        {
            string imagePath = "TalkScenario/Texture/Character/Boss/" + Preset<BossCustomersPreset>.Find(bossID).imagePath;

            SetSprite(imagePath);
        }
        /// <summary>
        /// Loads a texture from Resources and wraps it in a center-pivoted sprite at its native
        /// size. If the path loads nothing, the current boss image stays.
        /// </summary>
        protected void SetSprite(string cgPath)
        {
            Texture2D texture2D = Resources.Load<Texture2D>(cgPath);
            if (texture2D)
            {
                Sprite sprite = Sprite.Create(texture2D, new Rect(0f, 0f, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f));

                if (sprite)
                {
                    bossImage.sprite = sprite;
                    bossImage.SetNativeSize();
                }
            }
        }

        // 解放
        public override void Release()
        {

        }

        // 更新処理
        public override void Update()
        {
            if (!IsVisible()) return;
        }
    }
}
