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

        /// <summary>The "GraphicManager" child object (made on first use when the scene has none).</summary>
        public AdvGraphicManager GraphicManager {
            get {
                if (graphicManager == null) {
                    Transform child = transform.Find("GraphicManager");
                    GameObject go;
                    if (child == null) {
                        go = new GameObject("GraphicManager");
                        go.transform.SetParent(transform);
                    } else {
                        go = child.gameObject;
                    }
                    graphicManager = go.GetComponent<AdvGraphicManager>();
                    if (graphicManager == null) graphicManager = go.AddComponent<AdvGraphicManager>();
                }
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
            if (this == null) {
                // The engine object was destroyed: nothing runs any more.
                Stubs.Engine.Frame -= OnFrame;
                hooked = false;
                return;
            }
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
        public string CurrentWindowName { get; private set; }

        public void ChangeCurrentWindow(string name) {
            CurrentWindowName = name;
        }
    }

    public class AdvConfig {
        public bool IsSkipUnread { get; set; }
        public bool IsSkip { get; set; }
    }

    public class AdvDataManager {
        /// <summary>Every label is known.</summary>
        public bool IsLoadEndScenarioLabel(string label) {
            return true;
        }
    }

    public class SoundManager {
        public float BgmVolume { get; set; } = 1f;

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
