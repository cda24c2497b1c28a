/*
 * Persists the game's save state as Easy Save 3 key-value pairs. Small ISaveData classes each own
 * a few keys and expose matching Load and Save calls. SaveSystem builds one container per preset
 * row, fills them in LoadSaveData, and writes them back in SaveAllData or through single-value
 * save methods. Its Add methods change player values, clamp them, save, and notify the observers
 * of MainScene or TutorialScene. Reads in SaveSystem go through its private Load, which falls back
 * to defaults and backup restore. SaveAllData does nothing until LoadSaveData has run once.
 */
using ES3Internal;
using SolroVio;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps a list of customer IDs as one comma-joined string in Data, which is the only value stored
/// under its key.
/// </summary>
public class NowCustomerIDsData : ISaveData
{
    private const string hash = "NowCustomerIDsData";

    public string Data { get; set; }

    /// <summary>
    /// Built fresh on every read by splitting Data on commas and converting each piece with ToInt,
    /// so editing the returned list does not change Data.
    /// </summary>
    public System.Collections.Generic.List<int> IDs
    {
        get
        {
            string[] array = Data.Split(',');
            var result = new System.Collections.Generic.List<int>();
            for (var i = 0; i < array.Length; i++)
            {
                result.Add(array[i].ToInt());
            }

            return result;
        }
    }

    public void Load()
    {
        // The flag makes a nested call to Load return at once instead of re-entering; Save uses
        // isSaveing the same way.
        if (isLoading) return;


        isLoading = true;
        Data = Load(hash, string.Empty);
        isLoading = false;
    }

    public void Save()
    {
        if (isSaveing) return;
        isSaveing = true;
        ES3.Save(hash, Data);
        isSaveing = false;
    }

    public void Add(int id)
    {
        // Appends a comma and the ID, so "3,7" becomes "3,7,9" after Add(9). Duplicates are kept.
        Data = $"{Data},{id}";
    }

    public void Remove(int id)
    {
        // Zero is ignored. Only the first piece equal to the ID's text is removed, so Remove(4) on
        // "4,7,4" gives "7,4". An ID that is not present leaves Data unchanged, because Array.Find
        // then returns null.
        if (id == 0) return;

        string[] array = Data.Split(',');

        var find = System.Array.Find(array, x => x.Equals(id.ToString()));
        if (string.IsNullOrEmpty(find))
            return;

        var index = System.Array.IndexOf(array, find);

        var list = new System.Collections.Generic.List<string>(array);
        list.RemoveAt(index);

        array = list.ToArray();


        Data = string.Join(",", array);
    }
}

/// <summary>
/// Holds a completion time and a count between 0 and 6, stored under two keys built from the hash.
/// </summary>
public class LotteryData : ISaveData
{
    private const string hash = "LotteryTimeData";
    public System.DateTime CompleteTime { get; set; }
    public int Count { get; private set; }

    #region 以下、メソッド

    public void Load()
    {
        if (isLoading) return;


        isLoading = true;

        // With nothing stored, the time defaults to now plus ConstData.LOTTERY_TICKET_TIME seconds
        // and the count to 6.
        CompleteTime = Load(hash + "CompleteTime", System.DateTime.Now.AddSeconds(ConstData.LOTTERY_TICKET_TIME));
        Count = Load(hash + "Count", 6);
        isLoading = false;
    }

    public void Save()
    {
        if (isSaveing) return;
        isSaveing = true;
        ES3.Save(hash + "CompleteTime", CompleteTime);
        ES3.Save(hash + "Count", Count);
        isSaveing = false;
    }

    public void AddCount(int count)
    {
        // Adds, then clamps into 0..6. Count 5 with AddCount(3) gives 8, which is stored as 6; a
        // negative argument can lower the count to 0 but not below.
        Count += count;
        Count = Mathf.Clamp(Count, 0, 6);
    }
    #endregion 以下は、メソッド
}



/// <summary>
/// One instance exists per cooperation preset row, and the ID set by the constructor becomes part
/// of the key.
/// </summary>
public class CooperationData : ISaveData
{
    private const string hash = "CooperationData";
    private int ID = 1;

    public CooperationData(int id)
    {
        ID = id;
    }

    public bool HomePageCakeGot { get; set; }

    public void Load()
    {
        if (isLoading) return;
        isLoading = true;
        // For ID 2 the key reads "CooperationData2HomePageCakeGot", so every instance keeps its
        // own flag, which defaults to false.
        HomePageCakeGot = Load(string.Format("{0}{1}HomePageCakeGot", hash, ID.ToString()), false);
        isLoading = false;
    }

    public void Save()
    {
        if (isSaveing) return;
        isSaveing = true;
        ES3.Save(string.Format("{0}{1}HomePageCakeGot", hash, ID.ToString()), HomePageCakeGot);
        isSaveing = false;
    }
}

public class TutorialData : ISaveData
{
    private const string hash = "TutorialData";
    public int State { get; private set; }

    /// <summary>
    /// Stores the enum as its int value and writes it at once, so a state change is saved without
    /// waiting for a general save.
    /// </summary>
    public void SetTutorialState(SolroVio.Tutorial.TutorialState state)
    {
        State = (int)state;
        Save();
    }

    public void Save()
    {
        if (isSaveing) return;
        isSaveing = true;
        ES3.Save(hash + "TutorialState", State);
        isSaveing = false;
    }

    public void Load()
    {
        if (isLoading) return;
        isLoading = true;
        // Defaults to Level_1 when nothing is stored.
        State = Load(hash + "TutorialState", (int)SolroVio.Tutorial.TutorialState.Level_1);
        isLoading = false;
    }
}


/// <summary>
/// Owns all per-player save containers, loads and saves them in bulk, and applies reward changes to
/// exp, money, love and items.
/// </summary>
public class SaveSystem
{
    private const string fileName = "CatCafePlusData0.es3";

    public DecorationData[] DecorationData { get; private set; }
    public ClickCountData[] ClickCountData { get; private set; }
    public DefeatCountData[] DefeatCountData { get; private set; }
    public AchievementData[] AchievementData { get; private set; }
    public ClerksData[] clerksData;
    public PlayerData playerData;
    public ItemData itemData;
    public TrainingCompleteTimeData TrainingCompleteTimeData { get; set; }
    public NowCustomerIDsData NowCustomerIDsData { get; set; }
    public LotteryData LotteryData { get; set; }
    public CooperationData[] CooperationData;
    public TutorialData TutorialData;
    public bool BgmMute { get; set; }
    public bool SoundMute { get; set; }
    public System.DateTime PreviousLoginTime { get; set; }
    public int CumulativeLoginDays { get; set; }
    bool isInit = false;

    /// <summary>
    /// Array sizes come from Preset&lt;T&gt;.Length, which reads each preset's loaded data, so
    /// every preset must be loaded before construction. The array slots stay null until
    /// LoadSaveData fills them.
    /// </summary>
    public SaveSystem()
    {
        playerData = new PlayerData();
        clerksData = new ClerksData[Preset<ClerkPreset>.Length];
        DecorationData = new DecorationData[Preset<LayoutPreset>.Length];
        ClickCountData = new ClickCountData[Preset<CustomerPreset>.Length];
        DefeatCountData = new DefeatCountData[Preset<BossCustomersPreset>.Length];
        itemData = new ItemData();
        AchievementData = new AchievementData[Preset<AchievementPreset>.Length];
        TrainingCompleteTimeData = new TrainingCompleteTimeData();
        NowCustomerIDsData = new NowCustomerIDsData();
        LotteryData = new LotteryData();
        CooperationData = new CooperationData[Preset<CooperationPreset>.Length];
        TutorialData = new TutorialData();
    }

    /// <summary>
    /// Exp and money are written here; love is saved inside AddNowClerkLoveExp.
    /// </summary>
    public void AddReward(Reward addReward)
    {
        AddExp(addReward.exp);
        AddMoney(addReward.money);
        AddNowClerkLoveExp(addReward.love);
        playerData.SaveExp();
        playerData.SaveMoney();
    }

    public void AddExp(int addExp)
    {
        // Zero exp changes nothing, and a level above the LevelPreset row count also stops here.
        if (addExp == 0 || playerData.Level > Preset<LevelPreset>.Length)
        {
            return;
        }

        // The current level's preset exp is the total needed to finish that level. Example: need
        // 100, LevelExp 80, add 50 gives 130 and a remainder of 30, so LevelUp(30) moves up one
        // level and feeds the 30 back in. The recursion continues while each remainder fills a
        // further level.
        var nextExp = playerData.LevelExp + addExp;
        var maxLevelExp = Preset<LevelPreset>.Find(playerData.Level).exp;
        var remainderExp = nextExp - maxLevelExp;
        if (remainderExp >= 0)
        {
            LevelUp(remainderExp);
        }
        else
        {
            if (nextExp > maxLevelExp)
            {
                nextExp = maxLevelExp;
            }

            playerData.LevelExp = nextExp;
        }

        // Only MainScene and TutorialScene get a notification; in any other scene the change is
        // silent.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "MainScene")
        {
            MonoInstance<MainManager>.GetInstance().observerEvent.PlayerExpUp.Notify();
        }
        else if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "TutorialScene")
        {
            MonoInstance<SolroVio.Tutorial.TutorialManager>.GetInstance().observerEvent.PlayerExpUp.Notify();
        }
    }

    public void LevelUp(int expDiff = 0)
    {
        int nextLevel = playerData.Level + 1;

        //最大レベルなら処理を終了
        if (nextLevel > ConstData.LEVEL_MAX)
        {
            return;
        }

        // Reaching LEVEL_MAX returns above, before these lines run, so at the cap LevelExp keeps
        // its value and the overflow passed in from AddExp is dropped.
        playerData.Level = nextLevel;
        playerData.LevelExp = 0;

        // Carries the overflow into the new level. This may call LevelUp again before this call
        // saves, so the save, analytics event and dialog below see the highest level reached.
        AddExp(expDiff);

        playerData.SaveLevel();

        CatCafeAnalytics.LevelUpEvent(playerData.Level);

        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "MainScene")
        {
            MonoInstance<MainManager>.GetInstance().observerEvent.PlayerLevelUp.Notify();
        }
        else if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "TutorialScene")
        {
            MonoInstance<SolroVio.Tutorial.TutorialManager>.GetInstance().observerEvent.PlayerLevelUp.Notify();
        }
        #region ショップメッセージを表示
        Singleton<AudioController>.Instance.PlayOneShot("SE06");
        // SystemPreset row 72 is a format string that takes the level. The dialog callback reads
        // playerData.Level when it runs, not when the dialog opens.
        string levelupstr = string.Format(Preset<SystemPreset>.Find(72).text, playerData.Level.ToString());
        MonoInstance<GameManager>.GetInstance().OpenDialog3Button(levelupstr, () =>
        {
            MonoInstance<GameManager>.GetInstance().MainTalkEvent(playerData.Level);
        });

        #endregion
    }

    /// <summary>
    /// Negative amounts subtract, and the result is clamped to 0..ConstData.MONEY_MAX. Nothing is
    /// saved here, so callers other than AddReward must save the money themselves.
    /// </summary>
    public void AddMoney(int addMoney)
    {
        if (addMoney == 0)
            return;

        var nextMoney = playerData.Money + addMoney;
        nextMoney = Mathf.Clamp(nextMoney, 0, ConstData.MONEY_MAX);

        playerData.Money = nextMoney;

        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "MainScene")
        {
            MonoInstance<MainManager>.GetInstance().observerEvent.MoneyUpdate.Notify();
        }
        else if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "TutorialScene")
        {
            MonoInstance<SolroVio.Tutorial.TutorialManager>.GetInstance().observerEvent.MoneyUpdate.Notify();
        }
    }

    public void AddNowClerkLoveExp(int exp)
    {
        if (exp == 0)
            return;

        // Clerk IDs start at 1 while the array starts at 0, matching LoadClerkData. Love exp is
        // kept per clerk and per outfit index, floored at 0 with no upper bound.
        var nowClerkID = playerData.NowClerkID;
        var index = nowClerkID - 1;
        var clothIndex = playerData.NowClerkClothIndex;

        var nextExp = clerksData[index].LoveExps[clothIndex] + exp;
        if (nextExp < 0)
            nextExp = 0;

        clerksData[index].LoveExps[clothIndex] = nextExp;

        SaveNowClerkLoveExp();
    }

    void SaveNowClerkLoveExp()
    {
        var nowClerkID = playerData.NowClerkID;
        var index = nowClerkID - 1;
        clerksData[index].Save();
    }

    /// <summary>
    /// Adds to the count, saves, then checks the count against the threshold for the current
    /// apology level.
    /// </summary>
    public void AddApologizeCount(int count = 1)
    {
        playerData.ApologizeCount += count;

        playerData.SaveApologizeLevel();

        var apolopreset = Preset<ApologizePreset>.Find(playerData.ApologizeLevel);

        if (playerData.ApologizeCount >= apolopreset.time)
        {
            // At the last level the count keeps growing and no level-up happens.
            if (playerData.ApologizeLevel >= Preset<ApologizePreset>.Length)
            {
                playerData.SaveApologizeLevel();
                return;
            }
            // Carry-over example: time 10, count 8, add 5 gives 13, so the level rises by one and
            // the count restarts at 3. Only one level is gained per call, even if the carry-over
            // passes the next threshold.
            var carryOverCount = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.ApologizeCount - apolopreset.time;
            playerData.ApologizeCount = 0;
            playerData.ApologizeLevel += 1;
            apolopreset = Preset<ApologizePreset>.Find(apolopreset.ID + 1);
            playerData.ApologizeCount += carryOverCount;
            playerData.SaveApologizeLevel();

            // Copied into a local so the dialog, which runs later, shows the level from this call.
            // Nothing is shown when no CharacterUI is found, and closing the dialog dequeues it.
            var levelUp = playerData.ApologizeLevel;

            CharacterUI characterUI = Core.GetUI<CharacterUI>();

            characterUI?.EnqueueDialogue(() =>
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE06");
                string levelupstr = string.Format(Preset<SystemPreset>.Find(9).text, levelUp.ToString());
                MonoInstance<GameManager>.GetInstance().OpenDialog1Button(levelupstr, () =>
                {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    Core.GetUI<CharacterUI>().DequeueDialogue();
                });
            });

        }
    }

    /// <summary>
    /// Uses the same clamp as AddMoney, but cat money is saved immediately and the scene's
    /// observers are notified.
    /// </summary>
    public void AddCatMoney(int addCatMoney)
    {
        if (addCatMoney == 0)
            return;

        var nextcatMoney = itemData.CatMoney + addCatMoney;
        nextcatMoney = Mathf.Clamp(nextcatMoney, 0, ConstData.MONEY_MAX);
        itemData.CatMoney = nextcatMoney;
        itemData.SaveCatMoney();

        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "MainScene")
        {
            MonoInstance<MainManager>.GetInstance().observerEvent.CatMoneyUpdate.Notify();
        }
        else if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "TutorialScene")
        {
            MonoInstance<SolroVio.Tutorial.TutorialManager>.GetInstance().observerEvent.CatMoneyUpdate.Notify();
        }
    }

    /// <summary>
    /// Item counts are clamped to 0..ConstData.ITEM_COUNT_MAX and saved at once; no observer is
    /// notified.
    /// </summary>
    public void AddKanban(int addKanban)
    {
        if (addKanban == 0)
            return;

        var nextKanban = itemData.Kanban + addKanban;
        nextKanban = Mathf.Clamp(nextKanban, 0, ConstData.ITEM_COUNT_MAX);
        itemData.Kanban = nextKanban;
        itemData.SaveKanban();
    }

    public void AddCake(int addCake)
    {
        if (addCake == 0)
            return;

        var nextCake = itemData.Cake + addCake;
        nextCake = Mathf.Clamp(nextCake, 0, ConstData.ITEM_COUNT_MAX);
        itemData.Cake = nextCake;
        itemData.SaveCake();
    }

    public void AddCoffeeBeans(int addCoffeeBeans)
    {
        if (addCoffeeBeans == 0)
            return;

        var nextCoffeebeans = itemData.CoffeeBeans + addCoffeeBeans;
        nextCoffeebeans = Mathf.Clamp(nextCoffeebeans, 0, ConstData.ITEM_COUNT_MAX);
        itemData.CoffeeBeans = nextCoffeebeans;
        itemData.SaveCoffeeBeans();
    }

    /// <summary>
    /// Must run once before SaveAllData does anything, because it creates the per-ID containers and
    /// sets isInit last. Player data is loaded first.
    /// </summary>
    public void LoadSaveData()
    {
        playerData.Load();
        LoadClerkData();
        LoadDecorationData();
        LoadClickCountData();
        LoadDefeatCountData();
        itemData.Load();
        LoadAchievementData();
        TrainingCompleteTimeData.Load();
        NowCustomerIDsData.Load();
        LotteryData.Load();
        TutorialData.Load();

        LoadBgmMute();
        LoadSoundMute();
        LoadPreviousLoginTime();
        LoadCumulativeLoginDays();
        LoadCooperationData();
        isInit = true;
    }

    /// <summary>
    /// Creates each container with ID i+1, so slot 0 holds ID 1, then loads it.
    /// </summary>
    protected void LoadClerkData()
    {
        for (var i = 0; i < clerksData.Length; i++)
        {
            int clerkID = i + 1;
            clerksData[i] = new ClerksData(clerkID);
            clerksData[i].Load();
        }
    }

    protected void LoadDecorationData()
    {
        for (var i = 0; i < DecorationData.Length; i++)
        {
            int layoutID = i + 1;
            DecorationData[i] = new DecorationData(layoutID);
            DecorationData[i].Load();
        }
    }

    protected void LoadClickCountData()
    {
        for (var i = 0; i < ClickCountData.Length; i++)
        {
            int customerID = i + 1;
            ClickCountData[i] = new ClickCountData(customerID);
            ClickCountData[i].Load();
        }

    }

    protected void LoadDefeatCountData()
    {
        for (var i = 0; i < DefeatCountData.Length; i++)
        {
            int bosscustomerID = i + 1;
            DefeatCountData[i] = new DefeatCountData(bosscustomerID);
            DefeatCountData[i].Load();
            // Boss entries load two more value sets besides the count.
            DefeatCountData[i].LoadBlacklist();
            DefeatCountData[i].LoadHasAppeared();
        }
    }

    protected void LoadAchievementData()
    {
        for (var i = 0; i < AchievementData.Length; i++)
        {
            int achievementID = i + 1;
            AchievementData[i] = new AchievementData(achievementID);
            AchievementData[i].Load();
        }
    }

    /// <summary>
    /// Returns until LoadSaveData has finished, so a save made earlier cannot write the unfilled
    /// containers. Training times, tutorial, cooperation, mute and login values are not written
    /// here; they depend on their own save calls.
    /// </summary>
    public void SaveAllData()
    {
        if (!isInit)
        {
            return;
        }
        // Stamps the current time as the offline time before writing the player data.
        playerData.OffLineDateTime = System.DateTime.Now;
        playerData.Save();
        SaveClerkData();
        SaveDecorationData();
        SaveClickCountData();
        SaveDefeatCountData();
        itemData.Save();
        SaveAchievementData();
        NowCustomerIDsData.Save();
        LotteryData.Save();
    }

    public void SaveClerkData()
    {
        for (var i = 0; i < clerksData.Length; i++)
        {
            clerksData[i].Save();
        }
    }
    public void SaveDecorationData()
    {
        // Loops to the preset length, which equals the array length set in the constructor.
        for (var i = 0; i < Preset<LayoutPreset>.Length; i++)
        {
            DecorationData[i].Save();
        }
    }
    public void SaveClickCountData()
    {
        for (var i = 0; i < ClickCountData.Length; i++)
        {
            ClickCountData[i].Save();
        }
    }
    public void SaveDefeatCountData()
    {
        for (var i = 0; i < DefeatCountData.Length; i++)
        {
            DefeatCountData[i].Save();
        }
    }
    public void SaveAchievementData()
    {
        for (var i = 0; i < AchievementData.Length; i++)
        {
            AchievementData[i].Save();
        }
    }
    public void SaveCatCafeSet1Has()
    {
        // The flag is set before RemoveAds so that its playerData.Save also stores the flag. The
        // items are then granted and saved by their Add methods.
        playerData.IsHasCatCafeSet1 = true;
        RemoveAds();
        AddKanban(5);
        AddCake(5);
        AddCatMoney(200);
    }
    public void RemoveAds()
    {
        playerData.IsHasAds = false;
        playerData.Save();
    }
    public void SaveHasNoBoss()
    {
        playerData.IsHasNoBoss = true;
        playerData.Save();
    }
    public void SaveHasAddTap()
    {
        playerData.IsHasAddTap = true;
        playerData.Save();
    }

    public void SaveBgmMute()
    {
        ES3.Save("BgmMute", BgmMute);
    }

    public void LoadBgmMute()
    {
        BgmMute = Load("BgmMute", false);
    }
    public void SaveSoundMute()
    {
        ES3.Save("SoundMute", SoundMute);
    }
    public void LoadSoundMute()
    {
        SoundMute = Load("SoundMute", false);
    }

    public void SavePreviousLoginTime()
    {
        // Overwrites PreviousLoginTime with the current time before saving, so the stored earlier
        // value is replaced.
        PreviousLoginTime = System.DateTime.Now;
        ES3.Save("PreviousLoginTime", PreviousLoginTime);
    }
    public void LoadPreviousLoginTime()
    {
        // When nothing is stored, the login time defaults to now and the day count to 1.
        PreviousLoginTime = Load("PreviousLoginTime", System.DateTime.Now);
    }
    public void SaveCumulativeLoginDays()
    {
        ES3.Save("CumulativeLoginDays", CumulativeLoginDays);
    }
    public void LoadCumulativeLoginDays()
    {
        CumulativeLoginDays = Load("CumulativeLoginDays", 1);
    }
    public void LoadCooperationData()
    {
        for (var i = 0; i < CooperationData.Length; i++)
        {
            int coopeID = i + 1;
            CooperationData[i] = new CooperationData(coopeID);
            CooperationData[i].Load();
        }
    }

    /// <summary>
    /// Reads a key from fileName and falls back to defaultValue. Reads happen only while
    /// GameManager.isLoadDataSuccessful is true, so after a failure every later call returns its
    /// default.
    /// </summary>
    T Load<T>(string key, T defaultValue)
    {
        if (!MonoInstance<GameManager>.GetInstance().isLoadDataSuccessful)
        {
            MonoInstance<GameManager>.GetInstance().isLoadDataSuccessful = false;
            return defaultValue;
        }
        T result;
        try
        {
            // A missing file is first restored from backup; if that also fails, the default is
            // used.
            if (ES3.FileExists(new ES3Settings(fileName)))
            {
                result = ES3.Load(key, fileName, defaultValue);
            }
            else if (ES3.RestoreBackup(fileName))
            {
                result = ES3.Load(key, fileName, defaultValue);
            }
            else
            {
                result = defaultValue;
            }
        }
        catch
        {
            // On a read error, a restored backup marks loading as failed, so the remaining keys
            // use their defaults. If no backup was restored, only this key gets its default and
            // the flag stays as it was.
            if (ES3.RestoreBackup(fileName))
            {
                MonoInstance<GameManager>.GetInstance().isLoadDataSuccessful = false;
                return defaultValue;
            }
            else
            {
                return defaultValue;
            }
        }
        MonoInstance<GameManager>.GetInstance().isLoadDataSuccessful = true;
        return result;
    }

}
