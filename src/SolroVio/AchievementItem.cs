using UnityEngine;
using UnityEngine.UI;

namespace SolroVio
{
    /// <summary>
    /// One row of the achievement list, made by AchievementUI from Prefab/AchElement. It shows the
    /// achievement's name, note and reward; its button claims the reward once the task is done,
    /// and only once.
    /// </summary>
    public class AchievementItem
    {
        public Transform Transform { get; private set; }
        public AchievementPreset Preset { get; private set; }

        /// <summary>
        /// Saved per achievement: ID 1 is AchievementData[0].
        /// </summary>
        public bool IsReceived
        {
            get { return Data.IsReceived; }
        }

        private AchievementData Data
        {
            get { return MonoInstance<GameManager>.GetInstance().SaveSystem.AchievementData[Preset.ID - 1]; }
        }

        private readonly RewardType reward;
        private readonly TaskCheck taskCheck;

        private Text nameText;
        private Text noteText;
        private Image rewardImage;
        private Text rewardText;
        private Button receiveButton;
        private GameObject receivedMark;

        public AchievementItem(Transform element, AchievementPreset preset)
        {
            Transform = element;
            Preset = preset;

            reward = preset.reward.ToEnum(RewardType.Null);
            // The check reads save data each time it runs, so it is made once here.
            AchievementTask task = preset.task.ToEnum(AchievementTask.Null);
            taskCheck = MonoInstance<MainManager>.GetInstance().Factory.GetTaskCheck(task, preset.taskArg);

            nameText = element.Find("NameText").GetComponent<Text>();
            noteText = element.Find("NoteText").GetComponent<Text>();
            rewardImage = element.Find("Reward/Image").GetComponent<Image>();
            rewardText = element.Find("Reward/Text").GetComponent<Text>();
            receiveButton = element.Find("ReceiveBtn").GetComponent<Button>();
            receivedMark = element.Find("ReceivedMark").gameObject;

            nameText.text = preset.name;
            noteText.text = preset.note;
            rewardImage.sprite = MonoInstance<MainManager>.GetInstance().Factory.GetRewardSprite(reward, rewardImage);
            rewardText.text = MonoInstance<MainManager>.GetInstance().Factory.GetRewardName(reward);

            receiveButton.onClick.AddListener(Receive);

            Update();
        }

        /// <summary>
        /// The task is done when its check holds; an unknown task never is.
        /// </summary>
        public bool CheckComplete()
        {
            return taskCheck();
        }

        /// <summary>
        /// Shows the button until the reward is claimed (usable only when the task is done), and
        /// the received mark after.
        /// </summary>
        public void Update()
        {
            bool received = IsReceived;
            receiveButton.gameObject.SetActive(!received);
            receiveButton.interactable = !received && CheckComplete();
            receivedMark.SetActive(received);
        }

        private void Receive()
        {
            // Marked and saved before the reward is given, so it can be claimed only once. No
            // dialog of its own: an exp reward may open the level-up dialog, which must not be
            // replaced.
            Data.IsReceived = true;
            Data.Save();

            MonoInstance<MainManager>.GetInstance().GetReward(reward, Preset.rewardArg);
            Singleton<AudioController>.Instance.PlayOneShot("SE06");

            Update();
            AchievementUI achievementUI = Core.GetUI<AchievementUI>();
            achievementUI.CheckAchievementItemAllReceived();
            achievementUI.Sort();
        }
    }
}
