using UnityEngine;

namespace SolroVio {
    /// <summary>
    /// Plays the music (one looping track at a time) and the sound effects, reached through
    /// Singleton&lt;AudioController&gt;.Instance. Clips load from Resources under ConstData.BGM_PATH and
    /// ConstData.SE_PATH. There is no sound device here, so playing a clip writes a log line,
    /// and nothing is written while its channel is muted. The mutes are the player's settings:
    /// they are kept in SaveSystem.BgmMute and SoundMute and saved at once.
    /// </summary>
    public class AudioController {

        /// <summary>
        /// The looping track now set; it stays set while the music is muted.
        /// </summary>
        private AudioClip currentBGM;

        private bool BgmMute {
            get {
                var saveSystem = GetSaveSystem();
                return saveSystem != null && saveSystem.BgmMute;
            }
        }

        private bool SoundMute {
            get {
                var saveSystem = GetSaveSystem();
                return saveSystem != null && saveSystem.SoundMute;
            }
        }

        /// <summary>
        /// 播放音效 (a name under ConstData.SE_PATH, e.g. "SE12")
        /// </summary>
        public void PlayOneShot(string seName) {
            PlayOneShot(Resources.Load<AudioClip>(ConstData.SE_PATH + seName));
        }

        /// <summary>
        /// 播放音效 (a clip such as a clerk's voice; null plays nothing)
        /// </summary>
        public void PlayOneShot(AudioClip clip) {
            if (clip == null || SoundMute) return;

            Debug.Log("SE: " + clip.name);
        }

        /// <summary>
        /// 切換背景音樂. Names starting with "SE" (the signboard rush's SE15) are under SE_PATH, the
        /// others under BGM_PATH.
        /// </summary>
        public void OnPlayClip(string clipName) {
            string path = clipName.StartsWith("SE") ? ConstData.SE_PATH : ConstData.BGM_PATH;
            OnPlayClip(Resources.Load<AudioClip>(path + clipName));
        }

        /// <summary>
        /// 切換背景音樂. The track already playing (by name) is not restarted, and null (a scene
        /// without its own music) keeps the current one.
        /// </summary>
        public void OnPlayClip(AudioClip clip) {
            if (clip == null) return;
            if (currentBGM != null && currentBGM.name == clip.name) return;

            currentBGM = clip;
            if (!BgmMute) {
                Debug.Log("BGM: " + clip.name);
            }
        }

        public void StopBGM() {
            if (currentBGM == null) return;

            currentBGM = null;
            Debug.Log("BGM: stop");
        }

        /// <summary>
        /// Sets and saves the music mute; the story engine's music follows it.
        /// </summary>
        public void MuteBGM(bool mute) {
            var saveSystem = GetSaveSystem();

            bool wasMuted = saveSystem.BgmMute;
            saveSystem.BgmMute = mute;
            saveSystem.SaveBgmMute();
            MonoInstance<GameManager>.GetInstance().SetUtageAudioMute();

            // Unmuting lets the current track be heard again.
            if (wasMuted && !mute && currentBGM != null) {
                Debug.Log("BGM: " + currentBGM.name);
            }
        }

        /// <summary>
        /// Sets and saves the sound-effect mute.
        /// </summary>
        public void MuteSound(bool mute) {
            var saveSystem = GetSaveSystem();

            saveSystem.SoundMute = mute;
            saveSystem.SaveSoundMute();
        }

        /// <summary>
        /// Null until GameManager.InitData has loaded the save.
        /// </summary>
        private SaveSystem GetSaveSystem() {
            if (!MonoInstance<GameManager>.isValid() || !MonoInstance<GameManager>.GetInstance().initData) {
                return null;
            }
            return MonoInstance<GameManager>.GetInstance().SaveSystem;
        }
    }
}
