/*
 * Drives the options screen as a ring of pages. Page 0 holds the setup controls: audio toggles, a
 * review prompt, a privacy link, backup save and load, and on iPhone a restore-purchases button.
 * Each later page shows one partner from the CooperationPreset table. The arrow buttons, the swipe
 * handler and TurnPage all share currentIndex, and Show resets it to the setup page. Initialize
 * must run first, because it loads the presets and sprites that TurnPage indexes, and each
 * partner's one-time cake is tracked in that partner's save entry.
 */
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine;

namespace SolroVio
{
    public class OptionUI : IUserInterface
    {
        private GameObject setupGroup;
        private GameObject cooperationGroup;

        private Button leftPage;
        private Button rightPage;

        private Button resetShopBtn;

        private Toggle bgmMute;
        private Toggle soundMute;

        private Image cooperationImage;
        private Text cooperationName;
        private Text cooperationIntroduction;
        private Button cooperationUrl;

        private GameObject cakeGet;
        /// <summary>
        /// 0 is the setup page; a value k shows partner k - 1.
        /// </summary>
        private int currentIndex;

        /// <summary>
        /// Partner count plus one for the setup page.
        /// </summary>
        private int totalLength;

        private System.Collections.Generic.List<CooperationPreset> presets;
        /// <summary>
        /// Parallel to presets: sprites[i] belongs to presets[i].
        /// </summary>
        private Sprite[] sprites;

        private Text pageCount;
        private Button comment;

        public override void Initialize(GameObject canvas)
        {
            rootUI = canvas.transform.Find("OptionUI").gameObject;

            leftPage = rootUI.transform.Find("UIGroup/LeftBtn").GetComponent<Button>();
            rightPage = rootUI.transform.Find("UIGroup/RightBtn").GetComponent<Button>();
            pageCount = rootUI.transform.Find("UIGroup/PageCount").GetComponent<Text>();

            setupGroup = rootUI.transform.Find("UIGroup/Setup").gameObject;
            bgmMute = setupGroup.transform.Find("BGM/Toggle").GetComponent<Toggle>();
            soundMute = setupGroup.transform.Find("Sound/Toggle").GetComponent<Toggle>();

            cooperationGroup = rootUI.transform.Find("UIGroup/Cooperation").gameObject;

            cooperationImage = cooperationGroup.transform.Find("Image").GetComponent<Image>();
            cooperationName = cooperationGroup.transform.Find("Name").GetComponent<Text>();
            cooperationIntroduction = cooperationGroup.transform.Find("Introduction").GetComponent<Text>();
            cooperationUrl = cooperationGroup.transform.Find("HomePage").GetComponent<Button>();

            comment = setupGroup.transform.Find("Comment").GetComponent<Button>();

            cakeGet = cooperationGroup.transform.Find("CakeGet").gameObject;

            SetResetShopButton();

            // Syncs the toggles before their listeners are added, so setting isOn here neither
            // plays the click sound nor applies mute a second time.
            LoadAudioOptionData();

            totalLength = Preset<CooperationPreset>.Length + 1;
            presets = Preset<CooperationPreset>.GetAll();
            sprites = new Sprite[Preset<CooperationPreset>.Length];
            for (int i = 0; i < sprites.Length; i++)
            {
                // Resources.Load returns null for a missing asset, which leaves that partner page
                // without an image.
                string path = string.Format("{0}/{1}", "Art/UI/BaseUI/007_Option", presets[i].image);
                sprites[i] = Resources.Load<Sprite>(path);
            }

            bgmMute.onValueChanged.AddListener((value) =>
            {
                // A toggle that is on means the audio plays, so its value is inverted into a mute
                // flag.
                bool mute = !value;
                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                Singleton<AudioController>.Instance.MuteBGM(mute);
            });
            soundMute.onValueChanged.AddListener((value) =>
            {
                bool mute = !value;
                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                Singleton<AudioController>.Instance.MuteSound(mute);
            });
            comment.onClick.AddListener(() =>
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                MonoInstance<GameManager>.GetInstance().OpenDialog2Button(Preset<TutorialPreset>.Find(29).text, () =>
                {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    MonoInstance<GameManager>.GetInstance().OpenCommentURL();
                }, () =>
                {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");
                });
            });

            leftPage.onClick.AddListener(() => 
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                // Adding totalLength keeps the operand non-negative, since C# % would give -1 on
                // page 0. With three partners (totalLength 4), left from page 0 gives (0 + 3) % 4
                // = 3, the last partner; right from 3 wraps to 0.
                currentIndex = (currentIndex + totalLength - 1) % totalLength;
                TurnPage(); 
                // Any page turn, in either direction, sets this flag, saves it and rechecks
                // achievements.
                MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.IsCaredForUs = true;
                MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.SaveIsCaredForUs();
                Core.GetUI<AchievementUI>().CheckAchievementItemAllReceived();
            });
            rightPage.onClick.AddListener(() => 
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                currentIndex = (currentIndex + 1) % totalLength;
                TurnPage(); 
                MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.IsCaredForUs = true;
                MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.SaveIsCaredForUs();
                Core.GetUI<AchievementUI>().CheckAchievementItemAllReceived();
            });

            Button privacy = setupGroup.transform.Find("Privacy").GetComponent<Button>();
            privacy.onClick.AddListener(() => 
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                Application.OpenURL("https://catcafe.example/privacy");
            });

            Button save = setupGroup.transform.Find("Save").GetComponent<Button>();
            save.transform.Find("Text").GetComponent<Text>().text = Preset<SystemPreset>.Find(84).text;
            save.onClick.AddListener(() => 
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                MonoInstance<MainManager>.GetInstance().PlayerSaveCreateBackup(); 
            });
            
            Button load = setupGroup.transform.Find("Load").GetComponent<Button>();
            load.transform.Find("Text").GetComponent<Text>().text = Preset<SystemPreset>.Find(85).text;
            load.onClick.AddListener(() =>
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                MonoInstance<MainManager>.GetInstance().PlayerLoadBackup(); 
            });

            PageTurning pageTurning = rootUI.transform.Find("UIGroup").GetComponent<PageTurning>();
            // Swipes call the button handlers, so they share the sound, the wrap-around and the
            // achievement flag.
            pageTurning.AddListenerTurnLeft(leftPage.onClick.Invoke);
            pageTurning.AddListenerTurnRight(rightPage.onClick.Invoke);

            Text ver = rootUI.transform.Find("UIGroup/VerText").GetComponent<Text>();
            ver.text = Application.version;
            
            SetBGCloseButton();

            Hide(false);
        }

        private void SetResetShopButton()
        {
            resetShopBtn = setupGroup.transform.Find("ResetShop").GetComponent<Button>();
            // Restore-purchases is wired only on iPhone; on other platforms the button is hidden
            // and has no listener.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Text text = setupGroup.transform.Find("ResetShop/Text").GetComponent<Text>();
                text.text = Preset<SystemPreset>.Find(81).text;
                resetShopBtn.onClick.AddListener
                (
                    () =>
                    {
                        // RestorePurchases runs only from this dialog's confirm callback.
                        MonoInstance<MainManager>.GetInstance().OpenDialog2Msg(Preset<SystemPreset>.Find(82).text, () =>
                        {
                            IAPManager.Instance.RestorePurchases();
                        });
                    }
                );
                resetShopBtn.gameObject.SetActive(true);
            }
            else
            {
                resetShopBtn.gameObject.SetActive(false);
            }
        }

        public override void Release()
        {
        }

        public override void Update()
        {
            if (!IsVisible()) return;
        }

        public override void Show(bool FadeIn = false, bool moveUp = false)
        {
            base.Show(FadeIn, moveUp);

            // Every opening starts on the setup page.
            currentIndex = 0;
            TurnPage();
        }

        public void LoadAudioOptionData()
        {
            Singleton<AudioController>.Instance.MuteBGM(MonoInstance<GameManager>.GetInstance().SaveSystem.BgmMute);
            Singleton<AudioController>.Instance.MuteSound(MonoInstance<GameManager>.GetInstance().SaveSystem.SoundMute);
            // The save holds mute flags while the toggles show "on", hence the negation.
            bgmMute.isOn = !MonoInstance<GameManager>.GetInstance().SaveSystem.BgmMute;
            soundMute.isOn = !MonoInstance<GameManager>.GetInstance().SaveSystem.SoundMute;
        }

        void TurnPage()
        {
            if (currentIndex != 0)
            {
                cooperationGroup.SetActive(true);
                setupGroup.SetActive(false);
                // Assumes CooperationData is ordered like presets and is at least as long; the
                // link handler captures this entry.
                var data = MonoInstance<GameManager>.GetInstance().SaveSystem.CooperationData[currentIndex - 1];
                int index = currentIndex - 1;
                cooperationImage.sprite = sprites[index];
                cooperationName.text = presets[index].name;
                cooperationIntroduction.text = presets[index].introduction;
                // Clears the previous page's handler; without this, each visited page would add
                // one, and a single click would open several sites.
                cooperationUrl.onClick.RemoveAllListeners();
                cooperationUrl.onClick.AddListener(() =>
                {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    string setText = Preset<SystemPreset>.Find(76).text;
                    MonoInstance<GameManager>.GetInstance().OpenDialog2Button(setText, () =>
                    {
                        Singleton<AudioController>.Instance.PlayOneShot("SE12");
                        // The site opens and the click is logged on every confirmed visit; only
                        // the cake is one-time.
                        Application.OpenURL(presets[index].url);
                        CatCafeAnalytics.ClickLinkEvent(presets[index].name);
                        // Checked at the moment the link is confirmed, so a cake already claimed
                        // is not offered again.
                        if (!data.HomePageCakeGot)
                        {
                            Singleton<AudioController>.Instance.PlayOneShot("SE06");
                            int rewardCount = 1;
                            string setText0 = Preset<SystemPreset>.Find(69).text;
                            var rewardName = MonoInstance<MainManager>.GetInstance().Factory.GetRewardName(RewardType.Cake);
                            rewardName = rewardCount > 1 ? rewardName + " x " + rewardCount.ToString() : rewardName;
                            string outText0 = string.Format(Preset<SystemPreset>.Find(67).text, rewardName);
                            MonoInstance<GameManager>.GetInstance().OpenDialog3Button(outText0, () =>
                            {
                                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                                MonoInstance<MainManager>.GetInstance().GetReward(RewardType.Cake, rewardCount);
                                // The flag is set and saved only in the reward dialog's callback,
                                // so the cake stays claimable until that callback runs.
                                data.HomePageCakeGot = true;
                                data.Save();
                                cakeGet.SetActive(!data.HomePageCakeGot);
                            }, setText0);
                        }
                    }, () => 
                    {
                        Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    });
                });
                // cakeGet stays visible while this partner's cake is unclaimed.
                cakeGet.SetActive(!data.HomePageCakeGot);
            }
            else
            {
                cooperationGroup.SetActive(false);
                setupGroup.SetActive(true);
            }

            // Pages are shown 1-based: with three partners, the setup page reads "1 / 4".
            pageCount.text = string.Format("{0} / {1}", (currentIndex + 1).ToString(), totalLength.ToString());
        }
    }
}
