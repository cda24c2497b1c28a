using System.Collections;

using UnityEngine;
using UnityEngine.SceneManagement;
using Utage;
using UnityEngine.Events;
using System;

namespace SolroVio {

    public class GameManager : MonoInstance<GameManager> {

        [SerializeField] private LoadUI loadUI;
        public LoadUI LoadUI {
            get { return loadUI; }
        }
        [SerializeField] private SystemUI systemUI;

        [SerializeField] private GameObject eventSystemPrefab;

        [SerializeField] private GameObject talkSystem;

        public SaveSystem SaveSystem { get; private set; }

        public bool initData { get; private set; }
        public bool isLoadDataSuccessful { get; set; }

        private AdmobManager admobMgr;
        public bool admobIsPlay { get { return admobMgr.isAdmobing; } }

        private AdvEngine advEngine;
        private GameObject advTalkBG;

        #region Preset資料

        [Space(15f)]
        [Header("------ Json檔案名稱 ------")]
        [SerializeField] private string customerJsonFileName = "Customer";
        [SerializeField] private string bossJsonFileName = "BossCustomers";
        [SerializeField] private string clerkJsonFileName = "Clerk";
        [SerializeField] private string apologizeJsonFileName = "Apologize";
        [SerializeField] private string eloquenceJsonFileName = "Eloquence";
        [SerializeField] private string hpJsonFileName = "Hp";
        [SerializeField] private string layoutJsonFileName = "Layout";
        [SerializeField] private string levelJsonFileName = "Level";
        [SerializeField] private string rewardJsonFileName = "BossReward";
        [SerializeField] private string systemJsonFileName = "System";
        [SerializeField] private string shopJsonFileName = "Shop";
        [SerializeField] private string achievementFileName = "Achievement";
        [SerializeField] private string cooperationFileName = "Cooperation";
        [SerializeField] private string itemFileName = "Item";
        [SerializeField] private string tutorialFileName = "Tutorial";
        [SerializeField] private string storyFileName = "Story";
        [SerializeField] private string appreciationFileName = "Appreciation";

        #endregion

        #region Utage Parameters

        private const string CG_TBLNAME = "CGParamTbl[{0}].Get";

        #endregion

        public bool IsAddedOffLineCustomers { get; set; }

        public void InitData() {
            isLoadDataSuccessful = true;
            if (initData)
                return;
            LoadPreset();
            SaveSystem = new SaveSystem();
            SaveSystem.LoadSaveData();
            Instantiate(eventSystemPrefab);
            advEngine = talkSystem.transform.Find("AdvEngine").GetComponent<AdvEngine>();
            advEngine.GraphicManager.gameObject.SetActive(false);
            advTalkBG = talkSystem.transform.Find("AdvEngine/UI/MessageWindowManager/TalkBG").gameObject;
            admobMgr = gameObject.AddComponent<AdmobManager>();
            // IAP系統
            MonoInstance<GameManager>.GetInstance().gameObject.AddComponent<IAPManager>();
            initData = true;
        }

        #region ES3存檔複製備份相關
        private bool isPlayerLoadBackup;
        public void PlayerSaveCreateBackup() {

            ES3Settings settings = new ES3Settings();

            ES3Settings backupSettings = new ES3Settings("PlayerSave.es3" + ES3.backupFileSuffix, settings);

            ES3.CopyFile(settings, backupSettings);
        }

        public void PlayerLoadBackup() {
            isPlayerLoadBackup = true;

            ES3Settings settings = new ES3Settings();

            ES3Settings backupSettings = new ES3Settings("PlayerSave.es3" + ES3.backupFileSuffix, settings);

            if(ES3.FileExists(backupSettings)) {

                ES3.RenameFile(backupSettings, settings);
                OpenDialog1Button(Preset<SystemPreset>.Find(88).text, () => {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");

                    Application.Quit();
                });

                return;
            }
            OpenDialog1Button(Preset<SystemPreset>.Find(89).text, () => {
                Singleton<AudioController>.Instance.PlayOneShot("SE12");
            });
        }
        #endregion



        protected void Awake() {
            DontDestroyOnLoad(this.gameObject);
            SetMonoInstance(this);
            Application.targetFrameRate = 60;
            IsAddedOffLineCustomers = false;
        }
        // Use this for initialization
        protected void Start() {
        }

        // Update is called once per frame
        protected void Update() {
            if(Input.GetKeyDown(KeyCode.Escape)) {
                OpenDialog2Button("是否離開遊戲", Application.Quit, () => { });
                return;
            }
        }

        protected void OnDestroy() {
            RemoveInstance();
        }

        /// <summary>
        /// 強制退出
        /// </summary>
        protected void OnApplicationQuit() {
            Singleton<AudioController>.Instance.StopBGM();
            if (!initData) return;
            SaveExitData();
        }

        /// <summary>
        /// OnApplicationPause為暫停
        /// </summary>
        /// <param name="pauseStatus"></param>
        protected void OnApplicationPause(bool pauseStatus) {
            if (!initData) return;
            if (pauseStatus)
            {
                SaveExitData();
                IsAddedOffLineCustomers = false;
            }
            else
            {
                if(SceneManager.GetActiveScene().name.Equals("MainScene"))
                {
                    var system = Core.GetSystem<TimeSystem>();
                    if (!IsAddedOffLineCustomers && system != null)
                    {
                        system.AddOffLineAccumulatingCustomers();
                        
                        IsAddedOffLineCustomers = true;
                    }
                }
            }

            SaveSystem.playerData.SaveOffLineDateTime();
        }

        /// <summary>
        /// 如果不是讀存檔備份，存目前顧客資料
        /// </summary>
        protected void SaveExitData()
        {
            if (isPlayerLoadBackup) return;

            SaveSystem.NowCustomerIDsData.Save();
        }

        /// <summary>
        /// 開啟網址
        /// </summary>
        public void OpenWebURL(string url) {
            Application.OpenURL(url);
        }

        /// <summary>
        /// 開啟評論
        /// </summary>
        public void OpenCommentURL() {
            var url = string.Empty;


#if UNITY_ANDROID && !UNITY_EDITOR
		url = "https://play.google.com/store/apps/details?id=com.dralanex.catcafeplus";
#endif

            OpenWebURL(url);
        }

        public void LoadScene(string sceneName) {
            if (loadUI) {
                loadUI.LoadScene(sceneName);
            }
        }

        public void OpenDialog1Button(string text, UnityAction callbackOnClickButton1) {
            systemUI.OpenDialog1Button(text, callbackOnClickButton1);
        }
        public void OpenDialog2Button(string text, UnityAction callbackOnClickButton1, UnityAction callbackOnClickButton2) {
            systemUI.OpenDialog2Button(text, callbackOnClickButton1, callbackOnClickButton2);
        }
        public void OpenDialog3Button(string text, UnityAction callbackOnClickButton, string otherText = "") {
            systemUI.OpenDialog3Button(text, callbackOnClickButton, otherText);
        }

        #region Utage AVG Scene



        /// <summary>
        /// 觸發劇情
        /// </summary>
        /// <param name="scenarioLabel"></param>
        public void MainTalkEvent_Gallery(string scenarioLabel) {
            Singleton<AudioController>.Instance.PlayOneShot("SE12");

            LoadAvgScene(scenarioLabel);
        }


        /// <summary>
        /// 觸發對話CallTalkSystem，第二個為CallBack
        /// </summary>
        /// <param name="eventLevel"></param>
        public void MainTalkEvent(int eventLevel) {
            Singleton<AudioController>.Instance.PlayOneShot("SE12");
            var scenarioLabel = string.Format("LvEvent{0}", eventLevel);

            switch (scenarioLabel) {

                case "LvEvent10":
                    LoadLvEvent10AvgScene(scenarioLabel);
                    break;

                case "LvEvent2":
                    LoadLvEvent2AvgScene(scenarioLabel);
                    break;

                default:
                    LoadAvgScene(scenarioLabel);
                    break;
            }
        }
        /// <summary>
        /// 觸發顧客對話
        /// </summary>
        /// <param name="BossID"></param>
        public void CustomersEvent(int BossID) {
            var scenarioLabel = string.Format("CustomerT_{0}", BossID);
            LoadAvgScene(scenarioLabel);
        }

        /// <summary>
        /// 開始對話系統
        /// </summary>
        /// <param name="scenarioLabel"></param>
        /// <param name="callbackTalkOver"></param>
        public void CallTalkSystem(string scenarioLabel, UnityAction callbackTalkOver = null, int messageStyle = 0) {
            switch (messageStyle) {
                case 1:
                    advTalkBG.SetActive(false);
                    advEngine.MessageWindowManager.ChangeCurrentWindow("MessageWindowBattle");
                    StartCoroutine(CallTalk (scenarioLabel, callbackTalkOver));
                    break;
                default:
                    advTalkBG.SetActive(true);
                    advEngine.MessageWindowManager.ChangeCurrentWindow("MessageWindow");
                    advEngine.Config.IsSkipUnread = false;
                    StartCoroutine(CallTalk(scenarioLabel, callbackTalkOver , 1f));
                    break;
            }
            
        }

        private IEnumerator CallTalk(string scenarioLabel, UnityAction callbackTalkOver = null , float delayMsgSec = 0f) {
            advEngine.GraphicManager.gameObject.SetActive(true);

            //確認該場景是否有
            bool findScenarioLabel = advEngine.DataManager.IsLoadEndScenarioLabel(scenarioLabel);

            if (findScenarioLabel) {
                if(delayMsgSec > 0f) {
                    yield return new WaitForSeconds(delayMsgSec);
                }
                
                advEngine.JumpScenario(scenarioLabel);
                while (!advEngine.IsEndScenario) {
                    yield return 0;
                }
            }

            if (advEngine.Config.IsSkip) {
                OnTapSkip(false);
            }

            advEngine.SoundManager.StopBgm();
            advEngine.GraphicManager.gameObject.SetActive(false);

            DeleteLayerChildGameObject();
            if (callbackTalkOver != null) callbackTalkOver();
        }

        private void DeleteLayerChildGameObject() {
            var trans = advEngine.GraphicManager.transform;
            for (int i = 0; i < trans.childCount; i++) {
                var layerTrans = trans.GetChild(i);
                RemoveAllChildGameObject(layerTrans);
            }
        }


        private void RemoveAllChildGameObject(Transform gameobjectTransform) {
            foreach (Transform child in gameobjectTransform) {
                Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// 讀取對話場景
        /// </summary>
        public void LoadAvgScene(string scenarioLabel) {
            advEngine.GraphicManager.gameObject.SetActive(true);

            var find = CheckTalkScenarioLabel(scenarioLabel);
            if (!find) return;

            switch (scenarioLabel) {
                case "LvEvent10":
                    GiveClerkNo2();
                    break;
            }

            LoadScene("AvgScene");
            CallTalkSystem(scenarioLabel, () => {
                LoadScene("MainScene");
            });
        }

        public void LoadAvgScene(string scenarioLabel, UnityAction callback) {
            advEngine.GraphicManager.gameObject.SetActive(true);

            //確認該場景是否有
            var find = CheckTalkScenarioLabel(scenarioLabel);
            if (!find) return;

            LoadScene("AvgScene");
            CallTalkSystem(scenarioLabel, callback);
        }

        public void LoadLvEvent10AvgScene(string scenarioLabel) {
            advEngine.GraphicManager.gameObject.SetActive(true);

            var find = CheckTalkScenarioLabel(scenarioLabel);
            if (!find) return;

            GiveClerkNo2();

            LoadScene("AvgScene");
            CallTalkSystem(scenarioLabel, () => {
                LoadScene("MainScene");
            });
        }

        private void GiveClerkNo2() {

            if (!SaveSystem.clerksData[1].HasClerk) {
                SaveSystem.clerksData[1].HasClerk = true;
                SaveSystem.SaveClerkData();
            }
        }

        public void LoadLvEvent2AvgScene(string scenarioLabel) {
            advEngine.GraphicManager.gameObject.SetActive(true);
            var find = CheckTalkScenarioLabel(scenarioLabel);
            if (!find) return;

            LoadScene("AvgScene");
            CallTalkSystem(scenarioLabel, () => {
                LoadScene("TutorialScene");
            });
        }

        public void LoadStartAvgScene() {
            advEngine.GraphicManager.gameObject.SetActive(true);

            CallTalkSystem("StartStory", () => {
                LoadScene("TutorialScene");
            });
        }

        /// <summary>
        /// 確認劇情ID是否正確
        /// </summary>
        /// <param name="scenarioLabel"></param>
        /// <returns></returns>
        public bool CheckTalkScenarioLabel(string scenarioLabel) {

            return advEngine.DataManager.IsLoadEndScenarioLabel(scenarioLabel);
        }

        /// <summary>
        /// 取得CG是否解鎖
        /// </summary>
        /// <param name="cgID"></param>
        /// <returns></returns>
        public bool GetCGUnlock(int cgID) {
            var tblName = string.Format(CG_TBLNAME, cgID);
            return (bool)GetUtageParameter(tblName);
        }

        /// <summary>
        /// 觸發 省略功能
        /// </summary>
        /// <param name="isOn"></param>
        public void OnTapSkip(bool isOn) {
            advEngine.Config.IsSkip = isOn;
        }

        public void SetUtageAudioMute() {
            float volume = SaveSystem.BgmMute ? 0 : 1;
            advEngine.SoundManager.BgmVolume = volume;
        }
        #endregion

        public bool IsLoading() {
            if (loadUI) {
                return loadUI.IsLoad;
            }
            return false;
        }

        public bool IsSystemUIOpen() {

            return systemUI.IsSystemUIOpen();
        }


        #region Utage Method

        public object GetUtageParameter(string key) {
            return advEngine.Param.GetParameter(key);
        }

        public bool SetUtageParameter(string key, object SetObject) {
            return advEngine.Param.TrySetParameter(key, SetObject);
        }

        public void SetUtageTrainingLevel() {
            SetUtageParameter("HPLevel", SaveSystem.playerData.HPLevel);
            SetUtageParameter("EloquenceLevel", SaveSystem.playerData.EloquenceLevel);
        }
        #endregion




        /// <summary>
        /// 開啟Reward影片
        /// </summary>
        /// <param name="selectType"></param>
        public void OpenRewardAds(AdmobManager.RewardType selectType) {

            if(admobMgr == null) {
                return;
            }

            var text = GetAdmobTipText(selectType);
            switch (selectType) {
                case AdmobManager.RewardType.ClickCusAdd:
                    OpenDialog2Button(text, () => {
                        admobMgr.ShowAds(selectType);
                    }, () => {
                    });
                    break;
                case AdmobManager.RewardType.CatMoney:
                    OpenDialog2Button(text, () => {
                        MonoInstance<MainManager>.GetInstance().OpenUI(UIState.eCharacterUI);
                        admobMgr.ShowAds(selectType);
                    }, () => {
                        MonoInstance<MainManager>.GetInstance().OpenUI(UIState.eCharacterUI);
                    });
                    break;
                case AdmobManager.RewardType.Training:
                    admobMgr.ShowAds(selectType);
                    break;

            }
        }

        private string GetAdmobTipText(AdmobManager.RewardType selectType) {
            var text = string.Empty;

            switch (selectType) {
                case AdmobManager.RewardType.ClickCusAdd:
                    text = Preset<SystemPreset>.Find(74).text;
                    break;

                case AdmobManager.RewardType.CatMoney:
                    text = Preset<SystemPreset>.Find(77).text;
                    break;

                case AdmobManager.RewardType.Training:
                    break;
            }
            return text;
        }

        /// <summary>
        /// 影片是否讀取完成
        /// </summary>
        /// <returns></returns>
        public bool GetAdsIsLoaded() {
            return admobMgr.GetAdsIsLoaded();
        }

        private void LoadPreset() {
            var customer = string.Format("{0}{1}", "JSON/", customerJsonFileName);
            var boss = string.Format("{0}{1}", "JSON/", bossJsonFileName);
            var clerk = string.Format("{0}{1}", "JSON/", clerkJsonFileName);
            var apologize = string.Format("{0}{1}", "JSON/", apologizeJsonFileName);
            var eloquence = string.Format("{0}{1}", "JSON/", eloquenceJsonFileName);
            var hp = string.Format("{0}{1}", "JSON/", hpJsonFileName);
            var layout = string.Format("{0}{1}", "JSON/", layoutJsonFileName);
            var level = string.Format("{0}{1}", "JSON/", levelJsonFileName);
            var reward = string.Format("{0}{1}", "JSON/", rewardJsonFileName);
            var system = string.Format("{0}{1}", "JSON/", systemJsonFileName);
            var shop = string.Format("{0}{1}", "JSON/", shopJsonFileName);
            var achievement = string.Format("{0}{1}", "JSON/", achievementFileName);
            var cooperation = string.Format("{0}{1}", "JSON/", cooperationFileName);
            var item = string.Format("{0}{1}", "JSON/", itemFileName);
            var tutorial = string.Format("{0}{1}", "JSON/", tutorialFileName);
            var story = string.Format("{0}{1}", "JSON/", storyFileName);
            var appreciation = string.Format("{0}{1}", "JSON/", appreciationFileName);

            Preset<CustomerPreset>.Load(customer);
            Preset<BossCustomersPreset>.Load(boss);
            Preset<ClerkPreset>.Load(clerk);
            Preset<ApologizePreset>.Load(apologize);
            Preset<EloquencePreset>.Load(eloquence);
            Preset<HPPreset>.Load(hp);
            Preset<LayoutPreset>.Load(layout);
            Preset<LevelPreset>.Load(level);
            Preset<BossRewardPreset>.Load(reward);
            Preset<SystemPreset>.Load(system);
            Preset<ShopPreset>.Load(shop);
            Preset<AchievementPreset>.Load(achievement);
            Preset<CooperationPreset>.Load(cooperation);
            Preset<ItemPreset>.Load(item);
            Preset<TutorialPreset>.Load(tutorial);
            Preset<StoryPreset>.Load(story);
            Preset<AppreciationPreset>.Load(appreciation);
        }

    }
}
