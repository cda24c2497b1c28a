/*
 * Displays the current clerk and lets the player tap a voice button for a random line with a
 * matching sprite and voice. Show loads the clerk and outfit from save data, plays a one-time
 * greeting after hiring, runs one buffered dialogue action and refreshes the achievement claim
 * mark. A tapped line shows a speech frame for a set time; Update counts it down and then restores
 * the outfit sprite kept in currentSprite. Other code can queue dialogue actions, which run one at
 * a time as this screen becomes current.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SolroVio
{
    public class CharacterUI : IUserInterface
    {
        private Image clerkImage;
        private Button voiceButton;
        private GameObject frame;
        private Text frameText;
        private float frameDisplayTime;
        /// <summary>
        /// Outfit sprite set by ChangeClerk; talk lines swap the image temporarily and Update
        /// restores this one.
        /// </summary>
        private Sprite currentSprite;

        public Clerk CurrentClerk { get; private set; }

        /// <summary>
        /// FIFO of pending dialogue; each dequeue runs only the oldest action.
        /// </summary>
        Queue<Action> dialogueBuffer = new Queue<Action>();

        public override void Initialize(GameObject canvas)
        {
            rootUI = canvas.transform.Find("CharacterUI").gameObject;
            clerkImage = rootUI.transform.Find("ClerkImage").GetComponent<Image>();
            voiceButton = clerkImage.transform.Find("VoiceBtn").GetComponent<Button>();
            frame = rootUI.transform.Find("Frame").gameObject;
            frameText = frame.transform.Find("Text").GetComponent<Text>();

            voiceButton.onClick.AddListener(() =>
            {
                AudioClip clip;
                Sprite sprite;
                int nowClothIndex = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowClerkClothIndex;
                // Relies on CurrentClerk, which ChangeClerk sets when Show loads player data.
                frameText.text = GetRandomTalk(nowClothIndex, CurrentClerk, out sprite, out clip);
                clerkImage.sprite = sprite;

                Singleton<AudioController>.Instance.PlayOneShot(clip);
                // Tapping again while the frame is up restarts the full display time.
                frameDisplayTime = ConstData.CHARACTER_FRAME_DISPLAY_TIME;
                frame.SetActive(true);
            });

            Hide(false);
        }

        public override void Release()
        {
        }

        public override void Update()
        {
            if (!IsVisible()) return;

            if (frame.activeSelf)
            {
                frameDisplayTime -= Time.deltaTime;
                if (frameDisplayTime < 0f)
                {
                    clerkImage.sprite = currentSprite;
                    frame.SetActive(false);
                }
            }
        }

        public override void Show(bool FadeIn = false, bool moveUp = false)
        {
            base.Show(FadeIn, moveUp);
            LoadPlayerData();
            DequeueDialogue();
            Core.GetUI<AchievementUI>().CheckAchievementItemAllReceived();
        }

        private void LoadPlayerData()
        {
            int NowClerkID = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowClerkID;
            Clerk clerk = MonoInstance<MainManager>.GetInstance().Factory.GetClerk(NowClerkID);

            int clothIndex = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowClerkClothIndex;
            int clothIndexMax = clerk.Data.Sprites.Length - 1;
            // A saved outfit index beyond the clerk's sprites, e.g. 3 with three sprites (max 2),
            // falls back to 0 and is saved.
            if (clothIndex > clothIndexMax)
            {
                clothIndex = 0;
                MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowClerkClothIndex = 0;
                MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.SaveClerkClothIndex();
            }

            ChangeClerk(clerk, clothIndex);

            if (MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.FirstHiredTalk)
            {
                // The flag is cleared first so later Shows skip the greeting.
                MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.FirstHiredTalk = false;
                Core.GetUI<CharacterUI>().PlayStartTalk();
            }
        }

        public string GetRandomTalk(int clothIndex, Clerk clerk, out Sprite sprite, out AudioClip clip)
        {
            List<string> talks = new List<string>();
            List<AudioClip> clips = new List<AudioClip>();
            List<Sprite> sprites = new List<Sprite>();

            int timeIndex = GetTimeIndex();

            // 將時間台詞加入資料庫
            string timeText = timeIndex != -1 ? clerk.TimeTalks[clothIndex][timeIndex] : "阿~~~現在到底是幾點啊~~~~~";
            // Candidate 0 is the time-of-day line; when no interval matches it is fallback text
            // with no voice and the image's current sprite.
            talks.Add(timeText);
            clips.Add(timeIndex != -1 ? clerk.TimeTalkVoices[clothIndex][timeIndex] : null);
            sprites.Add(timeIndex != -1 ? clerk.TimeTalkSprites[clothIndex][timeIndex] : clerkImage.sprite);

            // 一般台詞資料庫加入
            for (int i = 0; i < clerk.Talks[clothIndex].Length; i++)
            {
                // Talks, TalkVoices and TalkSprites are read in parallel by index, so for this
                // outfit the voice and sprite arrays need at least as many entries as Talks.
                talks.Add(clerk.Talks[clothIndex][i]);
                clips.Add(clerk.TalkVoices[clothIndex][i]);
                sprites.Add(clerk.TalkSprites[clothIndex][i]);
            }

            // 指定這次所使用的台詞
            int changeIndex = Tools.GetRandom(0, talks.Count);

            // One shared index keeps text, voice and sprite matched; e.g. four regular lines plus
            // the time line give five candidates.
            sprite = sprites[changeIndex];
            clip = clips[changeIndex];

            return talks[changeIndex];
        }

        private int GetTimeIndex()
        {
            // 判斷時間應使用哪種台詞
            for (int i = 0; i < ConstData.TIME_INTERVAL.Length; i++)
            {
                // Each TIME_INTERVAL entry is split on '~' into start and end, so it must contain
                // one; the first interval containing the current time wins, and -1 means none
                // does.
                string[] temp = ConstData.TIME_INTERVAL[i].Split('~');
                if (Tools.IsInTime(System.DateTime.Now.TimeOfDay, temp[0], temp[1]))
                {
                    return i;
                }
            }

            return -1;
        }

        private int GetLoveCount()
        {
            // Clerk IDs are 1-based while clerksData is indexed from 0.
            int index = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowClerkID - 1;
            int clothIndex = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowClerkClothIndex;
            return MonoInstance<GameManager>.GetInstance().SaveSystem.clerksData[index].LoveLevels[clothIndex];
        }

        public void ChangeClerk(Clerk clerk, int clothIndex)
        {
            if (clerk == null)
            {
                // A null clerk leaves the current clerk, image and saved outfit unchanged.
                return;
            }

            CurrentClerk = clerk;
            MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowClerkClothIndex = clothIndex;
            MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.SaveClerkClothIndex();

            clerkImage.sprite = CurrentClerk.Data.Sprites[clothIndex];
            currentSprite = clerkImage.sprite;
            // Resizes the image to the new sprite's own pixel size.
            clerkImage.SetNativeSize();
        }

        public void PlayStartTalk()
        {
            int nowClothIndex = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowClerkClothIndex;
            // Reads CurrentClerk, so ChangeClerk must have run; LoadPlayerData calls it first.
            AudioClip startVoice = CurrentClerk.StartTalkVoice[nowClothIndex];
            Singleton<AudioController>.Instance.PlayOneShot(startVoice);
        }

        public void EnqueueDialogue(Action action)
        {
            if (action != null) dialogueBuffer.Enqueue(action);
            // A null action is not queued but still dequeues an older pending one when the
            // character screen is current; otherwise actions wait for the next Show.
            if (MonoInstance<MainManager>.GetInstance().GetCurrentUIState().Equals(UIState.eCharacterUI))
            {
                DequeueDialogue();
            }
        }

        public void DequeueDialogue()
        {
            if (dialogueBuffer.Count == 0) return;
            dialogueBuffer.Dequeue()();
        }

    }
}
