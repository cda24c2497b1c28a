/*
 * The player page: strength (HP), eloquence and apology levels, and the training that raises the
 * first two. A training is bought with the next level's money from HPPreset or EloquencePreset and
 * takes that row's time. Which training runs is kept in playerData.IsTraining (0 none, 1 strength,
 * 2 eloquence) and its end in TrainingCompleteTimeData, so it goes on while the game is closed.
 * Update, which MainManager calls every frame whether or not the page is shown, raises the level
 * once the end time has passed. A running training can be finished at once for cat money, or
 * through the training ad, whose reward arrives as observerEvent.AdsTraining.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SolroVio
{
    /// <summary>
    /// Keeps no training state of its own: every read goes to the save data's playerData and
    /// TrainingCompleteTimeData, so the page is rebuilt from those on Show, in Update and after
    /// each change.
    /// </summary>
    public class PersonalUI : IUserInterface
    {
        /// <summary>
        /// These values are stored in playerData.IsTraining. For any other value, CompleteTraining
        /// raises no level but still resets the training to none.
        /// </summary>
        private const int TRAINING_NONE = 0;
        private const int TRAINING_HP = 1;
        private const int TRAINING_ELOQUENCE = 2;

        private Text hpLevelText;
        private Button hpTrainButton;
        private Text hpPriceText;
        private Text hpTimeText;

        private Text eloquenceLevelText;
        private Button eloquenceTrainButton;
        private Text eloquencePriceText;
        private Text eloquenceTimeText;

        private Text apologizeLevelText;
        private Text apologizeTitleText;

        /// <summary>
        /// Shown only while a training runs. It holds the countdown, the cat-money speed-up and the
        /// ad button.
        /// </summary>
        private GameObject trainingGroup;
        private Text trainingTimeText;
        private Button speedUpButton;
        private Text speedUpPriceText;
        private Button adsButton;

        /// <summary>
        /// Kept in a field so that Release removes the same delegate that Initialize registered.
        /// </summary>
        private Action onAdsTraining;

        public PersonalUI() { }

        public override void Initialize(GameObject canvas)
        {
            rootUI = canvas.transform.Find("PersonalUI").gameObject;
            Transform group = rootUI.transform.Find("UIGroup");

            hpLevelText = group.Find("Hp/LevelText").GetComponent<Text>();
            hpTrainButton = group.Find("Hp/TrainBtn").GetComponent<Button>();
            hpPriceText = hpTrainButton.transform.Find("Price").GetComponent<Text>();
            hpTimeText = hpTrainButton.transform.Find("Time").GetComponent<Text>();

            eloquenceLevelText = group.Find("Eloquence/LevelText").GetComponent<Text>();
            eloquenceTrainButton = group.Find("Eloquence/TrainBtn").GetComponent<Button>();
            eloquencePriceText = eloquenceTrainButton.transform.Find("Price").GetComponent<Text>();
            eloquenceTimeText = eloquenceTrainButton.transform.Find("Time").GetComponent<Text>();

            apologizeLevelText = group.Find("Apologize/LevelText").GetComponent<Text>();
            apologizeTitleText = group.Find("Apologize/TitleText").GetComponent<Text>();

            trainingGroup = group.Find("Training").gameObject;
            trainingTimeText = trainingGroup.transform.Find("TimeText").GetComponent<Text>();
            speedUpButton = trainingGroup.transform.Find("SpeedUpBtn").GetComponent<Button>();
            speedUpPriceText = speedUpButton.transform.Find("Price").GetComponent<Text>();
            adsButton = trainingGroup.transform.Find("AdsBtn").GetComponent<Button>();

            hpTrainButton.onClick.AddListener(() => StartTraining(TRAINING_HP));
            eloquenceTrainButton.onClick.AddListener(() => StartTraining(TRAINING_ELOQUENCE));
            speedUpButton.onClick.AddListener(SpeedUpTraining);
            // This only opens the training ad. The level rises later, when the reward comes back
            // through observerEvent.AdsTraining.
            adsButton.onClick.AddListener(() =>
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                MonoInstance<GameManager>.GetInstance().OpenRewardAds(AdmobManager.RewardType.Training);
            });

            // The ad's reward ends the running training at once.
            onAdsTraining = () =>
            {
                // A reward that arrives with no training running is ignored. Otherwise
                // CompleteTraining would play the completion sound and check achievements for
                // nothing.
                if (MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.IsTraining == TRAINING_NONE) return;
                CompleteTraining();
            };
            MonoInstance<MainManager>.GetInstance().observerEvent.AdsTraining.Register(onAdsTraining);

            SetBGCloseButton();

            Hide(false);
        }

        public override void Release()
        {
            MonoInstance<MainManager>.GetInstance().observerEvent.AdsTraining.Remove(onAdsTraining);
        }

        /// <summary>
        /// Redraws from the save data after the base class shows the page, so level changes made
        /// while the page was hidden appear at once.
        /// </summary>
        public override void Show(bool FadeIn = false, bool moveUp = false)
        {
            base.Show(FadeIn, moveUp);
            UpdateView();
        }

        public override void Update()
        {
            PlayerData playerData = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData;
            // With no training running there is nothing to count down, and the page keeps what
            // UpdateView last drew.
            if (playerData.IsTraining == TRAINING_NONE) return;

            // The end time is checked even while the page is hidden, so a training finishes on
            // time on any screen.
            TimeSpan remain = GetRemainTime();
            // An end time already past also lands here, so a training that ended while the game
            // was closed completes on the first frame. For example, an end at 10:00 with the game
            // opened at 10:05 gives a remain of minus five minutes.
            if (remain.Ticks <= 0)
            {
                CompleteTraining();
                return;
            }

            // Only the countdown texts depend on visibility. The end check above must stay before
            // this return.
            if (!IsVisible()) return;

            trainingTimeText.text = FormatTime(remain);
            speedUpPriceText.text = GetSpeedUpCost(remain).ToString();
            // Checked every frame, so the ad button turns on as soon as an ad has loaded.
            adsButton.interactable = MonoInstance<GameManager>.GetInstance().GetAdsIsLoaded();
        }

        /// <summary>
        /// Rewrites every field of the page from playerData. It runs on Show, after a training
        /// starts and after one completes.
        /// </summary>
        private void UpdateView()
        {
            PlayerData playerData = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData;

            hpLevelText.text = string.Format(ConstData.LEVEL_TEXT, playerData.HPLevel.ToString());
            eloquenceLevelText.text = string.Format(ConstData.LEVEL_TEXT, playerData.EloquenceLevel.ToString());

            apologizeLevelText.text = string.Format(ConstData.LEVEL_TEXT, playerData.ApologizeLevel.ToString());
            // The apology title uses the row of the current level, while the train buttons use the
            // next level's row.
            ApologizePreset apologizePreset = Preset<ApologizePreset>.Find(playerData.ApologizeLevel);
            apologizeTitleText.text = apologizePreset.title;

            // While any training runs, both train buttons stay visible but cannot be pressed, so
            // only one training can run at a time.
            bool training = playerData.IsTraining != TRAINING_NONE;
            UpdateTrainButton(TRAINING_HP, hpTrainButton, hpPriceText, hpTimeText, training);
            UpdateTrainButton(TRAINING_ELOQUENCE, eloquenceTrainButton, eloquencePriceText, eloquenceTimeText, training);

            trainingGroup.SetActive(training);
            if (training)
            {
                TimeSpan remain = GetRemainTime();
                trainingTimeText.text = FormatTime(remain);
                speedUpPriceText.text = GetSpeedUpCost(remain).ToString();
                adsButton.interactable = MonoInstance<GameManager>.GetInstance().GetAdsIsLoaded();
            }
        }

        private void UpdateTrainButton(int type, Button button, Text priceText, Text timeText, bool training)
        {
            int money, time;
            // At the last level there is no next row, so the button goes away.
            if (!GetNextTraining(type, out money, out time))
            {
                button.gameObject.SetActive(false);
                return;
            }
            button.gameObject.SetActive(true);
            button.interactable = !training;
            priceText.text = "$" + money.ToString();
            // The preset time is in seconds, so 5400 shows as 01 : 30 : 00.
            timeText.text = FormatTime(TimeSpan.FromSeconds(time));
        }

        /// <summary>
        /// The price and time of the next level's row; false when the level is the last one.
        /// </summary>
        private bool GetNextTraining(int type, out int money, out int time)
        {
            PlayerData playerData = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData;
            money = 0;
            time = 0;
            // An unknown type leaves money and time at zero and returns false, the same result as
            // the last level.
            switch (type)
            {
                case TRAINING_HP:
                    // Uses level + 1, the row of the level the training reaches. For example,
                    // HPLevel 3 reads the price and time of HPPreset 4.
                    HPPreset hpPreset = Preset<HPPreset>.Find(playerData.HPLevel + 1);
                    if (hpPreset == null) return false;
                    money = hpPreset.money;
                    time = hpPreset.time;
                    return true;
                case TRAINING_ELOQUENCE:
                    EloquencePreset eloquencePreset = Preset<EloquencePreset>.Find(playerData.EloquenceLevel + 1);
                    if (eloquencePreset == null) return false;
                    money = eloquencePreset.money;
                    time = eloquencePreset.time;
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Checks the money first, then asks for confirmation. Only the confirm callback spends
        /// money and writes the training state.
        /// </summary>
        private void StartTraining(int type)
        {
            Singleton<AudioController>.Instance.PlayOneShot("SE12");

            SaveSystem saveSystem = MonoInstance<GameManager>.GetInstance().SaveSystem;

            int money, time;
            GetNextTraining(type, out money, out time);

            // With too little money, SystemPreset 5 is shown in a one-button dialog and no
            // training starts.
            if (saveSystem.playerData.Money < money)
            {
                MonoInstance<GameManager>.GetInstance().OpenDialog1Button(Preset<SystemPreset>.Find(5).text, () =>
                {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");
                });
                return;
            }

            // The confirmation is SystemPreset 28 with the price filled in. SpeedUpTraining reuses
            // this text with a cat-money text in its place.
            string text = string.Format(Preset<SystemPreset>.Find(28).text, money.ToString());
            MonoInstance<GameManager>.GetInstance().OpenDialog2Button(text, () =>
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                // The money, the training type and the end time are each saved as soon as they are
                // set, so the training persists when the game closes.
                saveSystem.AddMoney(-money);
                saveSystem.playerData.SaveMoney();

                saveSystem.playerData.IsTraining = type;
                saveSystem.playerData.SaveIsTraining();
                // The end is a wall-clock time based on DateTime.Now, so time spent with the game
                // closed counts toward it.
                saveSystem.TrainingCompleteTimeData.CompleteTime = DateTime.Now.AddSeconds(time);
                saveSystem.TrainingCompleteTimeData.Save();

                UpdateView();
            }, () =>
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE12");
            });
        }

        /// <summary>
        /// The price for the remaining time is taken when the button is pressed. The cat money is
        /// checked and spent only in the confirm callback.
        /// </summary>
        private void SpeedUpTraining()
        {
            Singleton<AudioController>.Instance.PlayOneShot("SE12");

            SaveSystem saveSystem = MonoInstance<GameManager>.GetInstance().SaveSystem;

            int cost = GetSpeedUpCost(GetRemainTime());
            // SystemPreset 56 turns the cost into a cat-money text, which is then placed in
            // confirmation text 28.
            string catMoneyText = string.Format(Preset<SystemPreset>.Find(56).text, cost.ToString());
            string text = string.Format(Preset<SystemPreset>.Find(28).text, catMoneyText);
            MonoInstance<GameManager>.GetInstance().OpenDialog2Button(text, () =>
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                // The training may have ended while the dialog was open.
                if (saveSystem.playerData.IsTraining == TRAINING_NONE) return;
                // With too little cat money, SystemPreset 63 is shown and the training keeps
                // running.
                if (saveSystem.itemData.CatMoney < cost)
                {
                    MonoInstance<GameManager>.GetInstance().OpenDialog1Button(Preset<SystemPreset>.Find(63).text, () =>
                    {
                        Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    });
                    return;
                }
                saveSystem.AddCatMoney(-cost);
                CompleteTraining();
            }, () =>
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE12");
            });
        }

        /// <summary>
        /// The shared end of every training: the end-time check in Update, the cat-money speed-up
        /// and the ad reward all finish here.
        /// </summary>
        private void CompleteTraining()
        {
            PlayerData playerData = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData;
            switch (playerData.IsTraining)
            {
                case TRAINING_HP:
                    playerData.HPLevel += 1;
                    playerData.SaveHpLevel();
                    CatCafeAnalytics.TrainingHpEvent(playerData.HPLevel);
                    break;
                case TRAINING_ELOQUENCE:
                    playerData.EloquenceLevel += 1;
                    playerData.SaveEloquenceLevel();
                    CatCafeAnalytics.TrainingIntEvent(playerData.EloquenceLevel);
                    break;
            }
            // Reset after the level rises, so Update stops checking the end time and the train
            // buttons become usable again.
            playerData.IsTraining = TRAINING_NONE;
            playerData.SaveIsTraining();

            Singleton<AudioController>.Instance.PlayOneShot("SE06");
            // Strength and eloquence levels are achievement tasks.
            Core.GetUI<AchievementUI>().CheckAchievementItemAllReceived();
            // Redraws even while the page is hidden. The train buttons return with the next
            // level's price, or stay hidden at the last level.
            UpdateView();
        }

        private TimeSpan GetRemainTime()
        {
            // The result is negative once the end time has passed. Update treats that as finished,
            // and GetSpeedUpCost treats it as zero.
            return MonoInstance<GameManager>.GetInstance().SaveSystem.TrainingCompleteTimeData.CompleteTime - DateTime.Now;
        }

        /// <summary>
        /// Cat money to finish now: the seconds left at TRAINING_SPEEDUP_MONEY_PERCENTAGE percent,
        /// rounded up.
        /// </summary>
        private int GetSpeedUpCost(TimeSpan remain)
        {
            // Clamped at zero, so a time already past costs nothing. With a percentage of 10, for
            // example, 3601 seconds gives 360.1, which rounds up to 361.
            float seconds = (float)Math.Max(0.0, remain.TotalSeconds);
            return Mathf.CeilToInt(seconds * ConstData.TRAINING_SPEEDUP_MONEY_PERCENTAGE / 100f);
        }

        private string FormatTime(TimeSpan time)
        {
            // Uses TotalHours rather than Hours, so times of a day or more are not cut short. For
            // example, 26 hours 5 minutes shows as 26 : 05 : 00.
            return string.Format("{0} : {1} : {2}", ((int)time.TotalHours).ToString("00"), time.Minutes.ToString("00"), time.Seconds.ToString("00"));
        }
    }
}
