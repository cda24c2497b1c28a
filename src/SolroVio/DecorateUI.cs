/*
 * Runs the decoration shop: a looping carousel over the LayoutPreset entries in which the player
 * previews, unlocks, buys and applies a shop decoration. The selection is kept as a zero-based
 * index, while preset ids and the saved NowDecorationID are one-based, and DecorationData uses the
 * zero-based index. ChangeCurrentState redraws the preview and rewires the apply button and lock
 * mask for the selection. Buying and applying go through the PurchaseDecoration and
 * ChangeDecoration events, whose handlers are registered in Initialize. Both save player data and
 * then redraw.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SolroVio
{
    public class DecorateUI : IUserInterface
    {
        // 提拉米蘇UI,目前用來選擇環境

        private int currentSelectionIndex = 0;                          // 當前選擇裝飾索引
        /// <summary>
        /// Preset of the current selection, set only by ChangeCurrentState. The purchase handler
        /// reads it, so a redraw must come before any purchase.
        /// </summary>
        private LayoutPreset currentPreset;                             // 當前選擇裝飾的預設值
        private Button buttonLeft;                                      // 左方按鈕(選擇上一項)
        private Button buttonRight;                                     // 右方按鈕(選擇下一項)
        private Button buttonApply;                                     // 購買或使用的按鈕
        private Text name;                                              // 裝飾名稱
        private Text introduction;                                      // 裝飾介紹
        private Text effect;                                            // 裝飾加成效果
        private Text price;                                             // 裝飾售價
        private Image preview;                                          // 裝飾預覽圖
        /// <summary>
        /// Dark cover over the preview of a locked decoration. Clicking it explains the level
        /// needed.
        /// </summary>
        private Button lockMask;

        /// <summary>
        /// 切換翻頁組件
        /// </summary>
        private PageTurning pageTurning;

        public override void Initialize(GameObject canvas)
        {
            rootUI = canvas.transform.Find("DecorateUI").gameObject;

            pageTurning = rootUI.transform.Find("UIGroup").GetComponent<PageTurning>(); ;

            buttonApply = rootUI.transform.Find("UIGroup/BuyBtn").GetComponent<Button>();
            price = buttonApply.transform.GetChild(0).GetComponent<Text>();
            buttonLeft = rootUI.transform.Find("UIGroup/LeftBtn").GetComponent<Button>();
            buttonRight = rootUI.transform.Find("UIGroup/RightBtn").GetComponent<Button>();

            name = rootUI.transform.Find("UIGroup/NameBG/NameText").GetComponent<Text>();
            introduction = rootUI.transform.Find("UIGroup/IntroductionText").GetComponent<Text>();
            effect = rootUI.transform.Find("UIGroup/EffectText").GetComponent<Text>();
            preview = rootUI.transform.Find("UIGroup/PreviewBG/Preview").GetComponent<Image>();
            lockMask = preview.transform.Find("LockMask").GetComponent<Button>();

            // Cached for the handlers below, which capture it.
            var mainManager = MonoInstance<MainManager>.GetInstance();

            // The first decoration always counts as owned, so the starting layout never shows as
            // locked.
            MonoInstance<GameManager>.GetInstance().SaveSystem.DecorationData[0].IsHas = true;
            // 初始化當前裝飾
            currentSelectionIndex = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowDecorationID - 1;

            // 按鈕事件註冊
            buttonLeft.onClick.AddListener(() => {
                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                // Adding Length - 1 before the modulo wraps left without going negative: with 5
                // presets, index 0 becomes (0 + 4) % 5 = 4.
                currentSelectionIndex = (currentSelectionIndex + Preset<LayoutPreset>.Length - 1) % Preset<LayoutPreset>.Length;
                ChangeCurrentState();
            });
            buttonRight.onClick.AddListener(()=> {
                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                // Wraps right: with 5 presets, index 4 becomes 0.
                currentSelectionIndex = (currentSelectionIndex + 1) % Preset<LayoutPreset>.Length;
                ChangeCurrentState();
            });

            // 註冊事件
            mainManager.observerEvent.ChangeDecoration.Register(() =>
            {
                // The switch runs inside the loading action; the 1f is passed to LoadingAction as
                // given.
                MonoInstance<GameManager>.GetInstance().LoadUI.LoadingAction(
                    () => {
                        // Converts the zero-based selection back to a one-based decoration id for
                        // the save, the background and the customer presets.
                        int changeId = currentSelectionIndex + 1;
                        MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowDecorationID = changeId;
                        MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.Save();
                        // The background and both customer preset lists are refreshed after the
                        // save, because they change with the applied decoration.
                        Core.GetSystem<BGCanvasSystem>().SetDecorationSprite(changeId);
                        Core.GetSystem<CustomerSystem>().UpdateCustomerPresets();
                        Core.GetSystem<CustomerSystem>().UpdateBossCustomerPresets();
                        // 更新所有顯示內容
                        ChangeCurrentState();
                    },
                    1f);

            });
            // Runs only through the buy button added in ChangeCurrentState. Money exactly equal to
            // the price is enough to buy.
            mainManager.observerEvent.PurchaseDecoration.Register(() =>
            {
                // 判斷金錢
                if (MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.Money < currentPreset.money)
                {
                    // 顯示對話方塊
                    MonoInstance<GameManager>
                        .GetInstance()
                        .OpenDialog1Button
                    (
                        Preset<SystemPreset>.Find(5).text,
                        () => { Singleton<AudioController>.Instance.PlayOneShot("SE12"); }
                    );
                }
                else
                {
                    // 顯示對話方塊
                    string storeText = string.Format(Preset<SystemPreset>.Find(28).text, currentPreset.money.ToString());
                    MonoInstance<GameManager>
                        .GetInstance()
                        .OpenDialog2Button
                    (
                        storeText,
                        () => {
                            // 購買並重新整理
                            Singleton<AudioController>.Instance.PlayOneShot("SE12");
                            // The money and the ownership flag are saved separately, each through
                            // its own Save call.
                            MonoInstance<GameManager>.GetInstance().SaveSystem.AddMoney(-currentPreset.money);
                            MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.SaveMoney();
                            // 修改購買裝飾狀態
                            int buyIndex = currentPreset.ID - 1;
                            // The ownership index comes from the preset's ID rather than
                            // currentSelectionIndex; the two agree while ids run 1..Length in
                            // carousel order.
                            MonoInstance<GameManager>.GetInstance().SaveSystem.DecorationData[buyIndex].IsHas = true;
                            MonoInstance<GameManager>.GetInstance().SaveSystem.DecorationData[buyIndex].Save();
                            // The achievement check runs after the new decoration is marked owned.
                            Core.GetUI<AchievementUI>().CheckAchievementItemAllReceived();
                            // Redraws so the screen switches to the owned state before the apply
                            // dialog opens.
                            ChangeCurrentState();

                            // 提示玩家 並問是否換裝
                            MonoInstance<GameManager>
                                .GetInstance()
                                .OpenDialog2Button
                            (
                                Preset<SystemPreset>.Find(7).text,
                                () => {
                                    // 請求裝飾
                                    Singleton<AudioController>.Instance.PlayOneShot("SE12");
                                    // Applying reuses the same event as the owned-item button, so
                                    // both paths save and switch in one place.
                                    mainManager.observerEvent.ChangeDecoration.Notify();
                                },
                                () => { Singleton<AudioController>.Instance.PlayOneShot("SE12"); }
                            );
                        },
                        () => { Singleton<AudioController>.Instance.PlayOneShot("SE12"); }
                    );
                }
            });

            // Swipes on the page invoke the arrow buttons' own click events, so they share the
            // sound and index wrapping.
            pageTurning.AddListenerTurnLeft(buttonLeft.onClick.Invoke);
            pageTurning.AddListenerTurnRight(buttonRight.onClick.Invoke);

            // 設置點擊背景關閉面板
            SetBGCloseButton();

            Hide(false);
        }

        public override void Update()
        {
            if (!IsVisible()) return;
        }

        /// <summary>
        /// The redraw follows base.Show so the screen opens on the current selection's state.
        /// </summary>
        public override void Show(bool FadeIn = false, bool moveUp = false)
        {
            base.Show(FadeIn, moveUp);
            ChangeCurrentState();
        }

        private void ChangeCurrentState()
        {
            // Preset ids are one-based, so index 0 shows preset 1.
            int decorationId = currentSelectionIndex + 1;
            currentPreset = Preset<LayoutPreset>.Find(decorationId);

            // 藍圖已購入
            bool bought = MonoInstance<GameManager>.GetInstance().SaveSystem.DecorationData[currentSelectionIndex].IsHas;

            // 中央內容物
            MainManager mainManager = MonoInstance<MainManager>.GetInstance();
            preview.sprite = mainManager.Factory.GetDecorationSprite(currentPreset.path);
            name.text = currentPreset.name;
            introduction.text = currentPreset.introduction;
            // The effect text falls back to an empty string when the preset has none.
            effect.text = string.IsNullOrEmpty(currentPreset.effect) ? string.Empty : currentPreset.effect;

            // 右方按鈕 與 事件
            buttonApply.onClick.RemoveAllListeners();
            // Listeners are cleared on every redraw; otherwise each visit would stack another buy
            // or apply handler.
            lockMask.onClick.RemoveAllListeners();
            if (bought)
            {
                lockMask.gameObject.SetActive(false);

                buttonApply.onClick.AddListener(() => {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    // 顯示對話方塊
                    MonoInstance<GameManager>
                        .GetInstance()
                        .OpenDialog2Button
                    (
                        Preset<SystemPreset>.Find(7).text,
                        () => { Singleton<AudioController>.Instance.PlayOneShot("SE12"); mainManager.observerEvent.ChangeDecoration.Notify(); },
                        () => { Singleton<AudioController>.Instance.PlayOneShot("SE12"); }
                    );
                });

                // Owned decorations show preset text 26 on the button instead of a price.
                price.text = Preset<SystemPreset>.Find(26).text;
                // The apply button is hidden when this decoration is already the one in use.
                bool sameId = (MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowDecorationID == decorationId);
                buttonApply.gameObject.SetActive(!sameId);
            }
            else
            {
                // 判斷是否開放
                bool openPlayerLevel = mainManager.Factory.GetDecorationCondition_PlayerLevel(currentPreset.playerLevel);
                bool openPhysical = mainManager.Factory.GetDecorationCondition_Physical(currentPreset.physical);
                bool openEloquence = mainManager.Factory.GetDecorationCondition_Eloquence(currentPreset.eloquence);
                bool openExcuse = mainManager.Factory.GetDecorationCondition_Excuse(currentPreset.excuse);
                bool openClickCount = mainManager.Factory.GetDecorationCondition_ClickCount(currentPreset.clickCount);
                // The item unlocks only when all five conditions pass.
                bool unlock = openPlayerLevel && openPhysical && openEloquence && openExcuse && openClickCount;

                // 底色變黑
                lockMask.gameObject.SetActive(!unlock);
                // 沒開放
                if (!unlock)
                {
                    lockMask.onClick.AddListener(() => {
                        Singleton<AudioController>.Instance.PlayOneShot("SE12");
                        LockMaskDialogue();
                    });
                }

                buttonApply.onClick.AddListener(()=> {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    mainManager.observerEvent.PurchaseDecoration.Notify();
                });
                // Unlocked or not, the price appears as "$" plus the preset amount. The buy button
                // itself only shows once the item is unlocked.
                price.text = "$" + currentPreset.money.ToString();
                buttonApply.gameObject.SetActive(unlock);
            }
        }

        private void LockMaskDialogue()
        {
            int playerLevel = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.Level;
            // The lock message is filled with the required and the current player level only,
            // whichever condition keeps the item locked.
            string lockText = string.Format(Preset<SystemPreset>.Find(73).text, currentPreset.playerLevel.ToString(), playerLevel.ToString());

            MonoInstance<GameManager>
                .GetInstance()
                .OpenDialog1Button
            (
                lockText,
                () => { Singleton<AudioController>.Instance.PlayOneShot("SE12"); }
            );
        }
    }
}
