/*
 * Builds a runtime clerk from its ClerkPreset. It copies the basic fields into a ClerkData and
 * loads each sprite and voice clip by path through Resources.Load. Dialogue arrays hold two slots
 * indexed by outfit. Slot 0 is always filled, while slot 1 of the start-talk, sprite and voice
 * arrays is filled only when the preset marks ClothesChange. Finally, the skill type text is
 * converted to a ClerkSkillType, and Factory builds the Skill from it and skillArgs.
 */
using UnityEngine;

namespace SolroVio
{
    public class Clerk
    {
        public ClerkData Data { get; private set; }

        public string[] StartTalk { get; private set; }
        public AudioClip[] StartTalkVoice { get; private set; }

        public string[][] TimeTalks { get; private set; }
        public Sprite[][] TimeTalkSprites { get; private set; }
        public AudioClip[][] TimeTalkVoices { get; private set; }

        public string[][] Talks { get; private set; }
        public Sprite[][] TalkSprites { get; private set; }
        public AudioClip[][] TalkVoices { get; private set; }

        public Skill Skill { get; private set; }

        public Clerk(ClerkPreset preset)
        {
            Data = new ClerkData()
            {
                ID = preset.ID,
                Name = preset.name,
                Title = preset.title,
                Introduction = preset.introduction,
                ClothesChange = preset.clothesChange.ToBool(),
            };
            // One sprite is loaded per image path. Resources.Load returns null for a path with no
            // asset rather than throwing, so a bad path leaves a null entry.
            Data.Sprites = new Sprite[preset.imagePathes.Length];
            for (int i = 0; i < Data.Sprites.Length; i++)
            {
                string path = string.Format("TalkScenario/Texture/Character/Clerk/{0}", preset.imagePathes[i]);
                Data.Sprites[i] = Resources.Load<Sprite>(path);
            }

            // Both start-talk arrays have length 2 so index 1 can hold the second outfit; without
            // ClothesChange, index 1 stays null.
            StartTalk = new string[2];
            StartTalk[0] = preset.startTalk;
            StartTalkVoice = new AudioClip[2];
            string audioPath = string.Format("Audio/Voice/{0}", preset.startTalkSe);
            StartTalkVoice[0] = Resources.Load<AudioClip>(audioPath);

            // Unlike the sprite and voice arrays, both text sets are taken from the preset whether
            // or not ClothesChange is set.
            Talks = new string[][] { preset.talk, preset.talk_2 };
            TalkSprites = new Sprite[2][];
            TalkSprites[0] = new Sprite[preset.talkImage.Length];
            for (int i = 0; i < TalkSprites[0].Length; i++)
            {
                string path = string.Format("TalkScenario/Texture/Character/Clerk/{0}", preset.talkImage[i]);
                TalkSprites[0][i] = Resources.Load<Sprite>(path);
            }
            TalkVoices = new AudioClip[2][];
            // The voice array is sized by talkImage rather than talkSe, so each line's voice index
            // lines up with its sprite index. The skip below leaves unmatched slots null: 4 images
            // and 3 voices leave index 3 null.
            TalkVoices[0] = new AudioClip[preset.talkImage.Length];
            for (int i = 0; i < TalkVoices[0].Length; i++)
            {
                if (i >= preset.talkSe.Length)
                    continue;

                string path = string.Format("Audio/Voice/{0}", preset.talkSe[i]);
                TalkVoices[0][i] = Resources.Load<AudioClip>(path);
            }

            TimeTalks = new string[][] { preset.timeTalk, preset.timeTalk_2 };
            TimeTalkSprites = new Sprite[2][];
            TimeTalkSprites[0] = new Sprite[preset.timeTalkImage.Length];
            for (int i = 0; i < TimeTalkSprites[0].Length; i++)
            {
                string path = string.Format("TalkScenario/Texture/Character/Clerk/{0}", preset.timeTalkImage[i]);
                TimeTalkSprites[0][i] = Resources.Load<Sprite>(path);
            }
            TimeTalkVoices = new AudioClip[2][];
            // Time-talk voices instead follow timeTalkSe's length, with no check against
            // timeTalkImage, so these sprite and voice arrays can differ in length.
            TimeTalkVoices[0] = new AudioClip[preset.timeTalkSe.Length];
            for (int i = 0; i < TimeTalkVoices[0].Length; i++)
            {
                string path = string.Format("Audio/Voice/{0}", preset.timeTalkSe[i]);
                TimeTalkVoices[0][i] = Resources.Load<AudioClip>(path);
            }

            // Second-outfit sprites, voices and start talk are loaded only here, using the same
            // path rules as slot 0.
            if (Data.ClothesChange)
            {
                StartTalk[1] = preset.startTalk_2;
                audioPath = string.Format("Audio/Voice/{0}", preset.startTalkSe_2);
                StartTalkVoice[1] = Resources.Load<AudioClip>(audioPath);

                TalkSprites[1] = new Sprite[preset.talkImage_2.Length];
                for (int i = 0; i < TalkSprites[1].Length; i++)
                {
                    string path = string.Format("TalkScenario/Texture/Character/Clerk/{0}", preset.talkImage_2[i]);
                    TalkSprites[1][i] = Resources.Load<Sprite>(path);
                }
                TalkVoices[1] = new AudioClip[preset.talkImage_2.Length];
                for (int i = 0; i < TalkVoices[1].Length; i++)
                {
                    if (i >= preset.talkSe_2.Length)
                        continue;

                    string path = string.Format("Audio/Voice/{0}", preset.talkSe_2[i]);
                    TalkVoices[1][i] = Resources.Load<AudioClip>(path);
                }

                TimeTalkSprites[1] = new Sprite[preset.timeTalkImage_2.Length];
                for (int i = 0; i < TimeTalkSprites[1].Length; i++)
                {
                    string path = string.Format("TalkScenario/Texture/Character/Clerk/{0}", preset.timeTalkImage_2[i]);
                    TimeTalkSprites[1][i] = Resources.Load<Sprite>(path);
                }
                TimeTalkVoices[1] = new AudioClip[preset.timeTalkSe_2.Length];
                for (int i = 0; i < TimeTalkVoices[1].Length; i++)
                {
                    string path = string.Format("Audio/Voice/{0}", preset.timeTalkSe_2[i]);
                    TimeTalkVoices[1][i] = Resources.Load<AudioClip>(path);
                }
            }

            // Any text that Enum.Parse rejects falls back to ClerkSkillType.Null before Factory is
            // called.
            ClerkSkillType type = preset.skillType.ToEnum(ClerkSkillType.Null);
            Skill = new Factory().GetClerkSkill(type, preset.skillArgs);
        }
    }
}
