/*
 * The café's clerk screen. The player pages through the ClerkPreset entries with the left and right
 * buttons or with PageTurning swipes. Each page shows the clerk's portrait, texts, love bar, skill
 * and love-event buttons, and the player can switch to, hire (which also switches to her and plays
 * her hire plot), or redress that clerk. Clerk 2 is never sold. The state is
 * currentSelectionIndex, which is zero-based so the clerk ID is index + 1, plus clerkClothState, the
 * outfit shown for each clerk. The apply and clothes buttons do not act themselves. They call
 * Notify on MainManager's ChangeClerk, PurchaseClerk or ChangeCloth events. The handlers registered
 * in Initialize update save data and then call ChangeCurrentState, which rebuilds every widget and
 * rewires the button listeners.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolroVio
{
    public class ClerkUI : IUserInterface
    {
        //CurrentSelectionIndex vs ClerkID
        private int currentSelectionIndex;
        /// <summary>
        /// Set only by ChangeCurrentState. The event handlers below read it, so a page must have
        /// been built first, which Show guarantees.
        /// </summary>
        private ClerkPreset currentPreset;

        private CanvasGroup group;
        //翻頁的動畫
        private Animator anim;
        //店員的表面圖示
        private Image clerkImage;
        private Text title;
        private Text name;
        private Text introduction;
        private Text cv;
        //好感度的獨立組件
        private GameObject loveBarGroup;
        private Image loveImage;
        private Text loveText;
        //店員的特色描述
        private GameObject skillGroup;
        private Image skillImage;
        private Text skillText;

        //切換至此店員按鈕
        private Button buttonApply;
        private Text applyButtonText;
        //切換店員預設圖片
        private Button buttonLeft;
        private Button buttonRight;
        private Button buttonChangeClothes;

        //  好感度
        private GameObject loveEventsGroup;
        private Button[] buttonLoveEvents;

        private PageTurning pageTurning;            //翻頁

        /// <summary>
        /// Outfit index per clerk, indexed like currentSelectionIndex. At Initialize only the saved
        /// clerk's entry is restored from save data; the others start at 0.
        /// </summary>
        private int[] clerkClothState;              //紀錄每個員工目前穿著的衣服

        public ClerkUI() { }

        #region Override
        public override void Initialize(GameObject canvas)
        {
            rootUI = canvas.transform.Find("ClerkUI").gameObject;
            pageTurning = rootUI.transform.Find("GroupUI").GetComponent<PageTurning>();
            group = rootUI.transform.Find("GroupUI").GetComponent<CanvasGroup>();
            anim = group.GetComponent<Animator>();
            clerkImage = group.transform.Find("ClerkImage").GetComponent<Image>();
            name = group.transform.Find("CharacterNameText").GetComponent<Text>();
            title = group.transform.Find("ClerkTitleText").GetComponent<Text>();
            introduction = group.transform.Find("IntroductionText").GetComponent<Text>();
            cv = group.transform.Find("CVText").GetComponent<Text>();
            buttonApply = group.transform.Find("ChangeClerkBtn").GetComponent<Button>();
            applyButtonText = buttonApply.transform.GetChild(0).GetComponent<Text>();
            buttonLeft = group.transform.Find("LeftBtn").GetComponent<Button>();
            buttonRight = group.transform.Find("RightBtn").GetComponent<Button>();

            loveBarGroup = group.transform.Find("LoveBar").gameObject;
            loveImage = loveBarGroup.transform.Find("Value").GetComponent<Image>();
            loveText = loveBarGroup.transform.Find("LoveText").GetComponent<Text>();
            skillGroup = group.transform.Find("SkillGroup").gameObject;
            skillImage = skillGroup.transform.Find("Image").GetComponent<Image>();
            skillText = skillGroup.transform.Find("Text").GetComponent<Text>();
            buttonChangeClothes = group.transform.Find("ChangeClothesBtn").GetComponent<Button>();

            loveEventsGroup = group.transform.Find("EVBtnGroup").gameObject;
            buttonLoveEvents = loveEventsGroup.GetComponentsInChildren<Button>();

            //訂閱
            var mainManager = MonoInstance<MainManager>.GetInstance();
            //目前看是把真正的ClerkID設定為CurrentSelectionIndex
            currentSelectionIndex = GameManager.GetInstance().SaveSystem.playerData.NowClerkID - 1;
            // The first clerk is always owned, so the starting clerk can always be applied.
            GameManager.GetInstance().SaveSystem.clerksData[0].HasClerk = true;

            //左右鍵
            buttonLeft.onClick.AddListener(() =>
            {
                // Playing from normalized time 0 restarts the animation even if it is already
                // running, so every fast click animates.
                anim.Play("Move", 0, 0f);                        //強制播放翻頁動畫
                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                // Adding Length - 1 instead of subtracting 1 keeps the left operand non-negative,
                // so index 0 wraps to the last clerk.
                currentSelectionIndex = (currentSelectionIndex + Preset<ClerkPreset>.Length - 1) % Preset<ClerkPreset>.Length;
                ChangeCurrentState();
            });

            buttonRight.onClick.AddListener(() =>
            {
                anim.Play("Move", 0, 0f);                        //強制播放翻頁動畫
                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                currentSelectionIndex = (currentSelectionIndex + 1) % Preset<ClerkPreset>.Length;
                ChangeCurrentState();
            });

            // Switches the café to the selected clerk and returns to the character screen.
            mainManager.observerEvent.ChangeClerk.Register(() =>        //觀察者模式
            {
                ApplyClerk();

                //currentState就是更改店員狀態，這裡是切換店員狀態
                ChangeCurrentState();

                mainManager.OpenUI(UIState.eCharacterUI);      //切換店員後就回到店員畫面
            });

            //訂閱主角完成購買店員的相關功能
            mainManager.observerEvent.PurchaseClerk.Register(() =>
            {
                // If the player is short of money, shows the SystemPreset 5 message and returns
                // with nothing changed.
                if (GameManager.GetInstance().SaveSystem.playerData.Money < currentPreset.money)
                {
                    GameManager.GetInstance().OpenDialog1Button(Preset<SystemPreset>.Find(5).text, () =>
                    {
                        Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    });
                    return;
                }
                // Order: deduct money, mark the clerk owned, switch to her and flag the start talk,
                // then persist the player data and the clerks. Then the page is rebuilt, the
                // achievements are rechecked, and the hire plot plays.
                GameManager.GetInstance().SaveSystem.AddMoney(-currentPreset.money);
                mainManager.observerEvent.MoneyUpdate.Notify();

                GameManager.GetInstance().SaveSystem.clerksData[currentSelectionIndex].HasClerk = true;
                // The new clerk takes over the café, and the character screen plays her start talk
                // the next time it is shown.
                ApplyClerk();
                GameManager.GetInstance().SaveSystem.playerData.FirstHiredTalk = true;
                GameManager.GetInstance().SaveSystem.playerData.Save();
                GameManager.GetInstance().SaveSystem.SaveClerkData();

                CatCafeAnalytics.BuyClerkEvent(currentPreset.name);

                ChangeCurrentState();

                // ClerkCollection achievements may now be complete.
                Core.GetUI<AchievementUI>().CheckAchievementItemAllReceived();

                LoadFirstHiredPlot();          //用於顯示該店員的初始劇情(Plot)
            });

            //訂閱換裝事件
            mainManager.observerEvent.ChangeCloth.Register(() =>
            {
                // Changing clothes requires owning the clerk; otherwise the SystemPreset 14
                // message is shown.
                if (!GameManager.GetInstance().SaveSystem.clerksData[currentSelectionIndex].HasClerk)
                {
                    GameManager.GetInstance().OpenDialog1Button(Preset<SystemPreset>.Find(14).text, () =>
                    {
                        Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    });
                    return;
                }

                // The first change for a clerk without HasNewCloth is a purchase for cat money. A
                // two-button confirm shows clothCatMoney formatted into SystemPreset 68. If
                // CatMoney is short on confirm, the SystemPreset 63 message is shown and nothing
                // changes.
                if (!GameManager.GetInstance().SaveSystem.clerksData[currentSelectionIndex].HasNewCloth)
                {
                    string text = string.Format(Preset<SystemPreset>.Find(68).text, currentPreset.clothCatMoney);
                    GameManager.GetInstance().OpenDialog2Button(text, () =>
                    {
                        Singleton<AudioController>.Instance.PlayOneShot("SE12");
                        if (GameManager.GetInstance().SaveSystem.itemData.CatMoney < currentPreset.clothCatMoney)
                        {
                            GameManager.GetInstance().OpenDialog1Button(Preset<SystemPreset>.Find(63).text, () =>
                            {
                                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                            });
                            return;
                        }
                        // On success the cost is deducted, HasNewCloth set and this clerk's data
                        // saved. The outfit then advances and the page is rebuilt, so the plot
                        // label uses the new outfit index.
                        int money = currentPreset.clothCatMoney;
                        GameManager.GetInstance().SaveSystem.AddCatMoney(-money);
                        GameManager.GetInstance().SaveSystem.clerksData[currentSelectionIndex].HasNewCloth = true;
                        GameManager.GetInstance().SaveSystem.clerksData[currentSelectionIndex].Save();
                        CatCafeAnalytics.BuyClerkClothesEvent(currentPreset.name);
                        ChangeClothSprite();
                        ChangeCurrentState();
                        LoadFirstHiredPlot();
                    }, () =>
                    {
                        Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    });
                    return;
                }
                // Outfits already unlocked just cycle to the next one.
                ChangeClothSprite();
                ChangeCurrentState();
            });

            //換裝按鈕
            buttonChangeClothes.onClick.AddListener(() =>
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                // Presets that disallow clothes changes stop here, before the ChangeCloth event
                // fires.
                if (!currentPreset.clothesChange.ToBool()) return;

                mainManager.observerEvent.ChangeCloth.Notify();
            });

            // Swipes invoke the button handlers directly, so they share the animation, sound and
            // wrap-around.
            pageTurning.AddListenerTurnLeft(buttonLeft.onClick.Invoke);
            pageTurning.AddListenerTurnRight(buttonRight.onClick.Invoke);

            clerkClothState = new int[Preset<ClerkPreset>.Length];

            //設置目前選擇的店員UI
            int nowClothIndex = GameManager.GetInstance().SaveSystem.playerData.NowClerkClothIndex;
            // Same ID-to-index mapping as currentSelectionIndex: ID 1 is entry 0.
            clerkClothState[GameManager.GetInstance().SaveSystem.playerData.NowClerkID - 1] = nowClothIndex;
            SetBGCloseButton();
            Hide(false);
        }

        public override void Show(bool FadeIn = false, bool moveUp = false)
        {
            // Rebuilding before base.Show makes the first visible frame show current save data.
            ChangeCurrentState();
            base.Show(FadeIn, moveUp);
        }

        #endregion

        #region ClerkMethod
        /// <summary>
        /// Makes the selected clerk, in the outfit shown, the café's clerk: the old clerk's skill
        /// is undone, the character screen takes the new clerk (which saves the outfit), the new
        /// skill starts and the clerk ID is saved.
        /// </summary>
        void ApplyClerk()
        {
            var clerk = MonoInstance<MainManager>.GetInstance().Factory.GetClerk(currentPreset.ID);
            int clothIndex = clerkClothState[currentSelectionIndex];
            CharacterUI characterUI = Core.GetUI<CharacterUI>();

            characterUI.CurrentClerk.Skill.Release();

            //將viewer裡的關於店員的資料給改成目前選擇的選項
            GameManager.GetInstance().SaveSystem.playerData.NowClerkID = currentPreset.ID;        //ID對應
            characterUI.ChangeClerk(clerk, clothIndex);
            clerk.Skill.Launch();
            GameManager.GetInstance().SaveSystem.playerData.SaveNowClerkID();
        }

        //更新UI的方法
        void ChangeCurrentState()
        {
            int ID = currentSelectionIndex + 1;             //目前選擇的店員

            //使用目前PlayerData的DataID尋找在Viewer上目前店員的資料
            currentPreset = Preset<ClerkPreset>.Find(ID);

            // clothIndex must be a valid index into imagePathes; the path is relative to a
            // Resources folder.
            int clothIndex = clerkClothState[currentSelectionIndex];
            string path = "TalkScenario/Texture/Character/Clerk/" + currentPreset.imagePathes[clothIndex];
            clerkImage.sprite = Resources.Load<Sprite>(path);
            clerkImage.SetNativeSize();

            title.text = currentPreset.title;
            name.text = currentPreset.name;
            introduction.text = currentPreset.introduction;
            cv.text = string.Format("CV.{0}", currentPreset.cv);
            // The apply button is reused for every page, so old listeners are removed and exactly
            // one action remains: hire or switch for the current clerk.
            buttonApply.onClick.RemoveAllListeners();

            bool hasClerk = GameManager.GetInstance().SaveSystem.clerksData[currentSelectionIndex].HasClerk;        //確認有解鎖後換裝
            int nowClothIndex = GameManager.GetInstance().SaveSystem.playerData.NowClerkClothIndex;
            //已是目前的店員和穿著時不顯示按鈕
            buttonApply.gameObject.SetActive(!(Core.GetUI<CharacterUI>().CurrentClerk.Data.ID == ID && clothIndex == nowClothIndex));

            //已解鎖
            if (hasClerk)
            {
                // For an owned clerk, apply means switch to this clerk.
                applyButtonText.text = Preset<SystemPreset>.Find(15).text;
                buttonApply.onClick.AddListener(() =>
                {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    MonoInstance<MainManager>.GetInstance().observerEvent.ChangeClerk.Notify();
                });
            }
            //尚未解鎖
            else
            {
                // For an unowned clerk, the button shows the price prefixed with $ and hires.
                applyButtonText.text = string.Format("${0}", currentPreset.money);
                buttonApply.onClick.AddListener(() =>
                {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    MonoInstance<MainManager>.GetInstance().observerEvent.PurchaseClerk.Notify();
                });
                // Clerk 2 is not sold: the level-10 story gives her.
                buttonApply.gameObject.SetActive(!(ID == 2));               //如果是店員ID2的話，則把自己設UnActive
            }

            //LoveBar是Value
            ClerksData data = GameManager.GetInstance().SaveSystem.clerksData[currentSelectionIndex];

            //這裡的fillamount都是看個人好感度跟隨等階的調整值
            int level = data.LoveLevels[clothIndex];
            int exp = data.LoveExps[clothIndex];
            // Returns the fill and updates the level and exp, which are written back into this
            // outfit's entries (not saved here). Full love yields 100, so the fill is clamped.
            loveImage.fillAmount = Mathf.Clamp01(Tools.GetClerkLoveRate(loveImage.fillAmount, ref exp, ref level));

            data.LoveLevels[clothIndex] = level;
            data.LoveExps[clothIndex] = exp;

            // The fill from 0 to 1 is scaled to a percentage and formatted into SystemPreset 48.
            string expText = string.Format(Preset<SystemPreset>.Find(48).text, (loveImage.fillAmount * 100).ToString());

            loveText.text = expText;

            //左下角好感度Event按鈕
            for (int i = 0; i < buttonLoveEvents.Length; i++)
            {
                // The same buttons are reused for every clerk and outfit, so stale listeners must
                // go.
                buttonLoveEvents[i].onClick.RemoveAllListeners();

                //個人好感度達到多少時解鎖Label
                int eventLevel = i + 1;
                // Clerk 3, outfit 1, first button gives "Clerk3_1_1". Suffix 0 is the hire plot.
                string scenarioLabel = string.Format("Clerk{0}_{1}_{2}", currentPreset.ID, clothIndex, eventLevel);
                bool labelExists = GameManager.GetInstance().CheckTalkScenarioLabel(scenarioLabel);

                // Buttons with no matching scenario label are hidden.
                buttonLoveEvents[i].gameObject.SetActive(labelExists);        //檢查該劇本是否存在
                if (!labelExists) continue;

                //好感度不足
                if (i >= data.LoveLevels[clothIndex])
                {
                    // Button i is unlocked only when the outfit's love level exceeds i.
                    buttonLoveEvents[i].interactable = false;
                    continue;
                }
                else                              //好感度足夠了
                {
                    buttonLoveEvents[i].interactable = true;
                    // Confirming plays that scenario, which returns to the café; cancelling only
                    // plays the sound.
                    buttonLoveEvents[i].onClick.AddListener(() =>               //可選擇是否進入劇情
                    {
                        string text = string.Format(Preset<SystemPreset>.Find(3).text, currentPreset.name, eventLevel.ToString());
                        GameManager.GetInstance().OpenDialog2Button(text, () =>
                        {
                            Singleton<AudioController>.Instance.PlayOneShot("SE12");

                            GameManager.GetInstance().LoadAvgScene(scenarioLabel);
                        }, () =>
                        {
                            Singleton<AudioController>.Instance.PlayOneShot("SE12");
                        });
                    });
                }
            }

            // The clothes button appears only when the clerk is owned, the preset allows clothes
            // changes, and there is more than one image.
            bool canChangeClothes = GameManager.GetInstance().SaveSystem.clerksData[currentSelectionIndex].HasClerk &&
                currentPreset.clothesChange.ToBool() && currentPreset.imagePathes.Length > 1;
            buttonChangeClothes.gameObject.SetActive(canChangeClothes);

            skillImage.sprite = MonoInstance<MainManager>.GetInstance().Factory.GetClerkSkillSprite(currentPreset.skillType.ToEnum(ClerkSkillType.Null));
            skillText.text = currentPreset.skillDescription;
        }

        //解鎖新角色後顯示他們的初始劇情
        void LoadFirstHiredPlot()
        {
            // The label ends in _0 and uses the outfit currently shown. When the plot ends, the
            // café is loaded again. Without such a label nothing happens.
            string text = string.Format("Clerk{0}_{1}_0", currentPreset.ID, clerkClothState[currentSelectionIndex]);
            GameManager.GetInstance().LoadAvgScene(text, () =>
            {
                GameManager.GetInstance().LoadScene("MainScene");
            });
        }

        //切換到下一套衣服的圖片
        void ChangeClothSprite()
        {
            // Cycles through outfits; with 2 images, 0 becomes 1 and then 0 again.
            clerkClothState[currentSelectionIndex] = (clerkClothState[currentSelectionIndex] + 1) % currentPreset.imagePathes.Length;
            int clothIndex = clerkClothState[currentSelectionIndex];

            string path = "TalkScenario/Texture/Character/Clerk/" + currentPreset.imagePathes[clothIndex];
            clerkImage.sprite = Resources.Load<Sprite>(path);
        }
        #endregion
    }
}
