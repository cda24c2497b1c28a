/*
 * Lets the player page through the ClerkPreset entries with the left and right buttons or with
 * PageTurning swipes. Each page shows the clerk's portrait, texts, love bar, skill, and love-event
 * buttons, and the player can switch to, buy, or redress that clerk. The state is
 * currentSelectionIndex, which is zero-based so the clerk ID is index + 1, plus clerkClothState,
 * the outfit shown for each clerk. The apply and clothes buttons do not act themselves. They call
 * Notify on TutorialManager's ChangeClerk, PurchaseClerk or ChangeCloth events. The handlers
 * registered in Initialize update save data and then call ChangeCurrentState, which rebuilds every
 * widget and rewires the button listeners.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolroVio.Tutorial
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
            var tutorialManager = TutorialManager.GetInstance();
            //目前看是把真正的ClerkID設定為CurrentSelectionIndex
            currentSelectionIndex = GameManager.GetInstance().SaveSystem.playerData.NowClerkID - 1;    
            // The first clerk is marked owned on every Initialize, so the starting clerk can
            // always be applied.
            GameManager.GetInstance().SaveSystem.clerksData[0].HasClerk = true;

            //左右鍵
            buttonLeft.onClick.AddListener(() =>
            {
                // Playing from normalized time 0 restarts the animation even if it is already
                // running, so every fast click animates.
                anim.Play("Move", 0, 0f);                        //強制播放翻頁動畫
                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                // Adding Length - 1 instead of subtracting 1 keeps the left operand non-negative,
                // because C# % keeps the dividend's sign. With 5 presets, index 0 becomes (0 + 4)
                // % 5 = 4, which wraps to the last clerk.
                currentSelectionIndex = (currentSelectionIndex + Preset<ClerkPreset>.Length - 1) % Preset<ClerkPreset>.Length;
                ChangeCurrentState();
            });
            
            buttonRight.onClick.AddListener(() =>
            {
                anim.Play("Move", 0, 0f);                        //強制播放翻頁動畫
                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                // Wraps forward; with 5 presets, index 4 becomes 0.
                currentSelectionIndex = (currentSelectionIndex + 1) % Preset<ClerkPreset>.Length;
                ChangeCurrentState();
            });

            // Saves the selected clerk's ID as the current clerk and rebuilds the page so the
            // apply button reflects it. It then returns to the character screen. The cloth index
            // is not written here.
            tutorialManager.observerEvent.ChangeClerk.Register(() =>        //觀察者模式
            {
                var clerk = tutorialManager.Factory.GetClerk(currentPreset.ID);

                //將viewer裡的關於店員的資料給改成目前選擇的選項
                GameManager.GetInstance().SaveSystem.playerData.NowClerkID = currentPreset.ID;        //ID對應
                GameManager.GetInstance().SaveSystem.playerData.Save();

                int lastClerkIndex = currentPreset.ID - 1;

                //currentState就是更改店員狀態，這裡是切換店員狀態
                ChangeCurrentState();

                tutorialManager.OpenUI(UIState.eCharacterUI);      //在這的作用是切換店員後就回到店員UI
            });


            //訂閱主角完成購買店員的相關功能
            tutorialManager.observerEvent.PurchaseClerk.Register(() =>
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
                // Order: deduct money, set tutorial state Level_4, persist money, and notify
                // MoneyUpdate so money displays refresh. Then mark the clerk owned, rebuild the
                // page so apply becomes a switch, persist clerk data, and finally play the hire
                // plot.
                GameManager.GetInstance().SaveSystem.AddMoney(-currentPreset.money);
                GameManager.GetInstance().SaveSystem.TutorialData.SetTutorialState(TutorialState.Level_4);
                GameManager.GetInstance().SaveSystem.playerData.SaveMoney();

                tutorialManager.observerEvent.MoneyUpdate.Notify();
                GameManager.GetInstance().SaveSystem.clerksData[currentSelectionIndex].HasClerk = true;

                ChangeCurrentState();

                GameManager.GetInstance().SaveSystem.SaveClerkData();
                LoadFirstHiredPlot();          //用於顯示該店員的初始劇情(Plot)
            });

            //訂閱換裝事件
            tutorialManager.observerEvent.ChangeCloth.Register(() =>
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

                // The first change for a clerk without HasNewCloth is a purchase. A two-button
                // confirm shows clothCatMoney formatted into SystemPreset 68. If CatMoney is short
                // on confirm, the SystemPreset 63 message is shown and nothing changes.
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
                        // On success the code deducts the cost, sets HasNewCloth and saves this
                        // clerk's data. It then advances the outfit and rebuilds the page.
                        // LoadFirstHiredPlot runs after clerkClothState has advanced, so its label
                        // uses the new outfit index.
                        int money = currentPreset.clothCatMoney;
                        GameManager.GetInstance().SaveSystem.AddCatMoney(-money);
                        GameManager.GetInstance().SaveSystem.clerksData[currentSelectionIndex].HasNewCloth = true;
                        GameManager.GetInstance().SaveSystem.clerksData[currentSelectionIndex].Save();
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

                tutorialManager.observerEvent.ChangeCloth.Notify();
            });

            // Swipes invoke the button handlers directly, so they share the animation, sound and
            // wrap-around.
            pageTurning.AddListenerTurnLeft(buttonLeft.onClick.Invoke);
            pageTurning.AddListenerTurnRight(buttonRight.onClick.Invoke);

            clerkClothState = new int[Preset<ClerkPreset>.Length];
            for (int i = 0; i < clerkClothState.Length; i++)
            {
               clerkClothState[i] = 0;
            }

            //設置目前選擇的店員UI
            int nowClothIndex = GameManager.GetInstance().SaveSystem.playerData.NowClerkClothIndex;
            // Same ID-to-index mapping as currentSelectionIndex: ID 1 is entry 0.
            clerkClothState[GameManager.GetInstance().SaveSystem.playerData.NowClerkID - 1] = nowClothIndex;
            SetBGCloseButton();
            Hide(false);
        }

        public override void Release()
        {
            // Clears the array elements to null and zero; the arrays themselves and the registered
            // event handlers remain.
            System.Array.Clear(buttonLoveEvents, 0, buttonLoveEvents.Length);
            System.Array.Clear(clerkClothState, 0, clerkClothState.Length);
        }

        public override void Update()
        {
            if (!IsVisible()) return;
        }

        public override void Show(bool FadeIn = false, bool moveUp = false)
        {
            // Rebuilding before base.Show makes the first visible frame show current save data.
            ChangeCurrentState();               //該UI有做相同邏輯，初始化用這個來減少更動的程式碼
            base.Show(FadeIn, moveUp);
        }

        #endregion

        #region ClerkMethod
        //由選擇店員的時候做的工作
        public void SetCurrentSelectionIndex(int index)
        {
            // No bounds check; index must be valid for Preset<ClerkPreset>, clerksData and
            // clerkClothState.
            currentSelectionIndex = index;
            ChangeCurrentState();
        }

        //更新UI的方法
        void ChangeCurrentState()
        { 
            int ID = currentSelectionIndex + 1;             //目前選擇的店員
            
            //使用目前PlayerData的DataID尋找在Viewer上目前店員的資料
            currentPreset = Preset<ClerkPreset>.Find(ID);

            #region 等待美術圖片
            // clothIndex must be a valid index into imagePathes; the path is relative to a
            // Resources folder.
            int clothIndex = clerkClothState[currentSelectionIndex];
            string path = "TalkScenario/Texture/Character/Clerk/" + currentPreset.imagePathes[clothIndex];
            clerkImage.sprite = Resources.Load<Sprite>(path);
            clerkImage.SetNativeSize();
            #endregion

            title.text = currentPreset.title;
            name.text = currentPreset.name;
            introduction.text = currentPreset.introduction;
            cv.text = string.Format ("CV.{0}", currentPreset.cv);
            // The apply button is reused for every page, so old listeners are removed and exactly
            // one action remains: buy or switch for the current clerk.
            buttonApply.onClick.RemoveAllListeners();

            // Combined with the line below, apply is hidden when this clerk and outfit already
            // match CharacterUI's current clerk and the saved cloth index.
            bool hasClerk = GameManager.GetInstance().SaveSystem.clerksData[currentSelectionIndex].HasClerk;        //確認有解鎖後換裝
            int nowClothIndex = GameManager.GetInstance().SaveSystem.playerData.NowClerkClothIndex;
            //已是目前的店員和穿著時不顯示按鈕
            buttonApply.gameObject.SetActive(!(Core.GetUI<CharacterUI>().CurrentClerk.Data.ID == ID && clothIndex == nowClothIndex));

            //已解鎖
            if (hasClerk)                            //SystemPreset的text是text內容
            {
                // For an owned clerk, apply means switch to this clerk.
                applyButtonText.text = Preset<SystemPreset>.Find(15).text;
                buttonApply.onClick.AddListener(() =>
                {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    TutorialManager.GetInstance().observerEvent.ChangeClerk.Notify();
                });
            }
            //尚未解鎖
            else
            {
                // For an unowned clerk, the button shows the price prefixed with $ and triggers a
                // purchase.
                applyButtonText.text = string.Format("${0}", currentPreset.money);
                buttonApply.onClick.AddListener(() =>
                {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    TutorialManager.GetInstance().observerEvent.PurchaseClerk.Notify();
                });
                // An unowned clerk with ID 2 always has the apply button hidden, which overrides
                // the visibility set above.
                buttonApply.gameObject.SetActive(!(ID == 2));               //如果是店員ID2的話，則把自己設UnActive
            }

            //LoveBar是Value
            ClerksData data = GameManager.GetInstance().SaveSystem.clerksData[currentSelectionIndex];

            //這裡的fillamount都是看個人好感度跟隨等階的調整值
            int level = data.LoveLevels[clothIndex];
            int exp = data.LoveExps[clothIndex];
            // Receives the current fill plus the level and exp by ref, and returns the new fill.
            // The adjusted level and exp are written back into this outfit's entries below; they
            // are not saved here.
            loveImage.fillAmount = Tools.GetClerkLoveRate(loveImage.fillAmount, ref exp, ref level);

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
                buttonLoveEvents[i].onClick.RemoveAllListeners();           //會把原先的監聽器移除

                //個人好感度達到多少時解鎖Label
                int eventLevel = i + 1;
                // Example: clerk ID 3, outfit 1, first button gives "Clerk3_1_1". Events are
                // numbered from 1 because suffix 0 is the hire plot used by LoadFirstHiredPlot.
                string scenarioLabel = string.Format("Clerk{0}_{1}_{2}", currentPreset.ID, clothIndex, eventLevel);
                bool labelExists = GameManager.GetInstance().CheckTalkScenarioLabel(scenarioLabel);

                // Buttons with no matching scenario label are hidden.
                buttonLoveEvents[i].gameObject.SetActive(labelExists);        //檢查該劇本是否存在
                if (!labelExists) continue;

                //好感度不足
                if (i >= data.LoveLevels[clothIndex])
                {
                    // Button i is unlocked only when the outfit's love level exceeds i; for
                    // example, level 2 enables buttons 0 and 1.
                    buttonLoveEvents[i].interactable = false;
                    continue;
                }
                else                              //好感度足夠了
                {
                    buttonLoveEvents[i].interactable = true;
                    // eventLevel and scenarioLabel are declared inside the loop, so each listener
                    // captures its own values. Confirming loads that scenario; cancelling only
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

            skillText.text = currentPreset.skillDescription;
        }

        //KeepTrack CurrentSelectionIndex
        public int GetCurrentIndex()
        {
            return currentSelectionIndex;
        }

        //解鎖新角色後顯示他們的初始劇情
        public void LoadFirstHiredPlot()
        {
            // The label ends in _0 and uses the outfit currently shown. When the plot ends, the
            // callback reloads TutorialScene.
            string text = string.Format("Clerk{0}_{1}_0", currentPreset.ID, clerkClothState[currentSelectionIndex]);
            GameManager.GetInstance().LoadAvgScene(text, () =>
            {
                GameManager.GetInstance().LoadScene("TutorialScene");
            });
        }

        public void ChangeClerkClothState(int clerkIndex, int clothIndex)
        {
            // No bounds check, and the display changes only on the next ChangeCurrentState.
            clerkClothState[clerkIndex] = clothIndex;               //改紀錄陣列的值就好
        }

        //切換到下一套衣服的圖片
        void ChangeClothSprite()
        {
            // Cycles through outfits; with 2 images, 0 becomes 1 and then 0 again. SetNativeSize
            // is not called here; both callers call ChangeCurrentState right after, and that call
            // does.
            clerkClothState[currentSelectionIndex] = (clerkClothState[currentSelectionIndex] + 1) % currentPreset.imagePathes.Length;
            int clothIndex = clerkClothState[currentSelectionIndex];

            string path = "TalkScenario/Texture/Character/Clerk/" + currentPreset.imagePathes[clothIndex];
            clerkImage.sprite = Resources.Load<Sprite>(path);
        }
        #endregion
    }
}
