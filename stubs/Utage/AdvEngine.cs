// Plain stand-in for Utage (the story engine), written for this project.
// Every scenario label is known; a jumped-to scenario is logged and runs for one second of frames, then ends.
// Parameters are a dictionary. Nothing is shown.
using System.Collections.Generic;
using UnityEngine;

namespace Utage {
    public class AdvEngine : MonoBehaviour {
        private const float ScenarioSeconds = 1f;

        private AdvGraphicManager graphicManager;
        private readonly AdvMessageWindowManager messageWindowManager = new AdvMessageWindowManager();
        private readonly AdvConfig config = new AdvConfig();
        private readonly AdvDataManager dataManager = new AdvDataManager();
        private readonly SoundManager soundManager = new SoundManager();
        private readonly AdvParamManager param = new AdvParamManager();

        private bool isEndScenario = true;
        private float scenarioLeft;
        private bool hooked;

        /// <summary>The component on the "GraphicManager" child the scene builds.</summary>
        public AdvGraphicManager GraphicManager {
            get {
                if (graphicManager == null) graphicManager = transform.Find("GraphicManager").GetComponent<AdvGraphicManager>();
                return graphicManager;
            }
        }

        public AdvMessageWindowManager MessageWindowManager {
            get { return messageWindowManager; }
        }

        public AdvConfig Config {
            get { return config; }
        }

        public AdvDataManager DataManager {
            get { return dataManager; }
        }

        public SoundManager SoundManager {
            get { return soundManager; }
        }

        public AdvParamManager Param {
            get { return param; }
        }

        /// <summary>True when no scenario is running (before the first jump, and once a jumped-to scenario has ended).</summary>
        public bool IsEndScenario {
            get { return isEndScenario; }
        }

        public void JumpScenario(string label) {
            Stubs.Engine.Write("story: " + label);
            isEndScenario = false;
            scenarioLeft = ScenarioSeconds;
            if (!hooked) {
                Stubs.Engine.Frame += OnFrame;
                hooked = true;
            }
        }

        private void OnFrame(float dt) {
            scenarioLeft -= dt;
            if (scenarioLeft <= 1e-5f) {
                isEndScenario = true;
                Stubs.Engine.Frame -= OnFrame;
                hooked = false;
            }
        }
    }

    public class AdvGraphicManager : MonoBehaviour {
    }

    public class AdvMessageWindowManager {
        /// <summary>Nothing is shown, so there is no window to switch.</summary>
        public void ChangeCurrentWindow(string name) {
        }
    }

    public class AdvConfig {
        /// <summary>Every scenario runs its one second, so this changes nothing.</summary>
        public bool IsSkipUnread {
            set { }
        }

        public bool IsSkip { get; set; }
    }

    public class AdvDataManager {
        /// <summary>Every label is known.</summary>
        public bool IsLoadEndScenarioLabel(string label) {
            return true;
        }
    }

    public class SoundManager {
        /// <summary>No sound is played, so this changes nothing.</summary>
        public float BgmVolume {
            set { }
        }

        public void StopBgm() {
        }
    }

    public class AdvParamManager {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>The stored value; a key never set reads as false (the game only reads flags such as CG unlocks).</summary>
        public object GetParameter(string key) {
            object value;
            return values.TryGetValue(key, out value) ? value : false;
        }

        public bool TrySetParameter(string key, object value) {
            values[key] = value;
            return true;
        }
    }

    public class UguiNovelText : UnityEngine.UI.Text {
    }
}
