/*
 * Holds the player's core progress and saves it with Easy Save. It covers money, level and
 * experience, training stats, the current clerk, outfit and decoration, the offline timestamp, and
 * purchase or event flags. Load reads every key through ISaveData.Load with a default for each
 * field, and Save writes all of them. The Save-prefixed methods each write one field or pair, so
 * callers can save a single change. In this class, some flags, such as IsHasAds and
 * FirstHiredTalk, are written only by the full Save.
 */
using UnityEngine;
using System;

/// <summary>
/// 玩家資料
/// </summary>
public class PlayerData : ISaveData
{
    #region ES3 存檔變數
    private int money;
    /// <summary>
    /// Level, HPLevel, EloquenceLevel, NowClerkID and NowDecorationID start at 1, which matches
    /// their Load defaults.
    /// </summary>
    private int level = 1;
    private int levelExp;

    private int hPLevel = 1;
    private int eloquenceLevel = 1;
    private int apologizeCount;

    /// <summary>
    /// Stored as an int rather than a bool; Load defaults it to 0.
    /// </summary>
    private int isTraining;

    private int nowClerkID = 1;
    /// <summary>
    /// A public field with no property. LoadClerkClothIndex reads its key, and Save and
    /// SaveClerkClothIndex write it.
    /// </summary>
    public int NowClerkClothIndex;
    private int nowDecorationID = 1;
    #endregion

    #region get set 區
    public int Money
    {
        get { return money; }
        set { this.money = value; }
    }

    public int Level
    {
        get { return level; }
        set { this.level = value; }
    }

    public int LevelExp
    {
        get { return levelExp; }
        set { this.levelExp = value; }
    }

    public int HPLevel
    {
        get { return hPLevel; }
        set { this.hPLevel = value; }
    }

    public int EloquenceLevel
    {
        get { return eloquenceLevel; }
        set { this.eloquenceLevel = value; }
    }

    public int ApologizeLevel { get; set; }

    /// <summary>
    /// Saved under the key ApologizeExp, not ApologizeCount.
    /// </summary>
    public int ApologizeCount
    {
        get { return apologizeCount; }
        set { this.apologizeCount = value; }
    }

    public int IsTraining
    {
        get { return isTraining; }
        set { this.isTraining = value; }
    }
    public int NowClerkID
    {
        get { return nowClerkID; }
        set { this.nowClerkID = value; }
    }

    public int NowDecorationID
    {
        get { return nowDecorationID; }
        set { this.nowDecorationID = value; }
    }

    public DateTime OffLineDateTime { get; set; }

    public bool FirstHiredTalk { get; set; }

    public bool IsHasAds { get; set; }
    public bool IsHasCatCafeSet1 { get; set; }
    public bool IsHasNoBoss { get; set; }
    public bool IsHasAddTap { get; set; }

    public bool IsExploredEasterEgg { get; set; }

    public bool IsCaredForUs { get; set; }
    #endregion


    public void Load()
    {
        if (isLoading)
        {
            return;
        }
        isLoading = true;
        // Some lines assign backing fields and others assign properties. Since the setters only
        // store the value, both reach the same state.
        money = Load("Money", 0);
        level = Load("Level", 1);
        levelExp = Load("LevelExp", 0);
        hPLevel = Load("HPLevel", 1);
        eloquenceLevel = Load("EloquenceLevel", 1);
        ApologizeLevel = Load("ApologizeLevel", 1);
        apologizeCount = Load("ApologizeExp", 0);
        isTraining = Load("IsTraining", 0);
        NowClerkID = Load("NowClerkID", 1);
        // LoadClerkClothIndex has no isLoading check, so it runs normally inside this guarded
        // Load.
        LoadClerkClothIndex();
        NowDecorationID = Load("NowDecorationID", 1);
        // With no stored timestamp, the offline time becomes the moment of loading.
        OffLineDateTime = Load("OffLineDateTime", DateTime.Now);
        FirstHiredTalk = Load("FirstHiredTalk", false);

        // This key is spelled in lowercase as isHasAds and defaults to true, unlike the other
        // purchase flags, which default to false.
        IsHasAds = Load("isHasAds", true);
        IsHasCatCafeSet1 = Load("IsHasCatCafeSet1", false);
        IsHasNoBoss = Load("IsHasNoBoss", false);
        IsHasAddTap = Load("IsHasAddTap", false);
        IsExploredEasterEgg = Load("IsExploredEasterEgg", false);

        IsCaredForUs = Load("IsCaredForUs", false);

        isLoading = false;
    }

    public void Save()
    {
        if (isSaveing)
        {
            return;
        }
        isSaveing = true;
        ES3.Save<int>("Money", money);
        ES3.Save<int>("Level", level);
        ES3.Save<int>("LevelExp", levelExp);

        ES3.Save<int>("HPLevel", hPLevel);
        ES3.Save<int>("EloquenceLevel", eloquenceLevel);
        ES3.Save<int>("ApologizeLevel", ApologizeLevel);
        ES3.Save<int>("ApologizeExp", apologizeCount);

        ES3.Save<int>("IsTraining", isTraining);

        ES3.Save<int>("NowClerkID", nowClerkID);
        ES3.Save<int>("NowClerkClothIndex", NowClerkClothIndex);
        ES3.Save<int>("NowDecorationID", nowDecorationID);
        // Writes OffLineDateTime as it is held in memory; only SaveOffLineDateTime stamps the
        // current time.
        ES3.Save<DateTime>("OffLineDateTime", OffLineDateTime);

        ES3.Save<bool>("FirstHiredTalk", FirstHiredTalk);

        ES3.Save<bool>("isHasAds", IsHasAds);
        ES3.Save<bool>("IsHasCatCafeSet1", IsHasCatCafeSet1);
        ES3.Save<bool>("IsHasNoBoss", IsHasNoBoss);
        ES3.Save<bool>("IsHasAddTap", IsHasAddTap);
        ES3.Save<bool>("IsExploredEasterEgg", IsExploredEasterEgg);

        ES3.Save<bool>("IsCaredForUs", IsCaredForUs);

        isSaveing = false;
    }

    /// <summary>
    /// Like every saver in this class, it returns without writing when isSaveing is already set on
    /// this object.
    /// </summary>
    public void SaveMoney()
    {
        if (isSaveing)
        {
            return;
        }
        isSaveing = true;
        ES3.Save<int>("Money", money);
        isSaveing = false;
    }

    public void SaveExp()
    {
        if (isSaveing)
        {
            return;
        }
        isSaveing = true;
        // Saves LevelExp only; SaveLevel writes Level separately.
        ES3.Save("LevelExp", levelExp);
        isSaveing = false;
    }

    public void SaveLevel()
    {
        if (isSaveing)
        {
            return;
        }
        isSaveing = true;
        ES3.Save("Level", level);
        isSaveing = false;
    }

    public void SaveNowClerkID()
    {
        if (isSaveing)
        {
            return;
        }
        isSaveing = true;
        ES3.Save<int>("NowClerkID", nowClerkID);
        isSaveing = false;
    }

    /// <summary>
    /// An unguarded reader that Load uses and that can also be called alone to refresh the outfit
    /// index. A missing key gives 0.
    /// </summary>
    public void LoadClerkClothIndex()
    {
        NowClerkClothIndex = Load("NowClerkClothIndex", 0);
    }
    public void SaveClerkClothIndex()
    {
        if (isSaveing)
        {
            return;
        }
        isSaveing = true;
        ES3.Save<int>("NowClerkClothIndex", NowClerkClothIndex);
        isSaveing = false;
    }
    public void SaveIsTraining()
    {
        if (isSaveing)
        {
            return;
        }
        isSaveing = true;
        ES3.Save<int>("IsTraining", isTraining);
        isSaveing = false;
    }

    public void SaveHpLevel()
    {
        if (isSaveing)
        {
            return;
        }
        isSaveing = true;
        ES3.Save<int>("HPLevel", hPLevel);
        isSaveing = false;
    }

    public void SaveEloquenceLevel()
    {
        if (isSaveing)
        {
            return;
        }
        isSaveing = true;
        ES3.Save<int>("EloquenceLevel", eloquenceLevel);
        isSaveing = false;
    }

    /// <summary>
    /// Writes both apologize values: first the count under ApologizeExp, then the level.
    /// </summary>
    public void SaveApologizeLevel()
    {
        if (isSaveing)
        {
            return;
        }
        isSaveing = true;
        ES3.Save<int>("ApologizeExp", apologizeCount);
        ES3.Save<int>("ApologizeLevel", ApologizeLevel);
        isSaveing = false;
    }

    public void SaveIsCaredForUs()
    {
        if (isSaveing)
        {
            return;
        }
        isSaveing = true;
        ES3.Save<bool>("IsCaredForUs", IsCaredForUs);
        isSaveing = false;
    }

    public void SaveIsExploredEasterEgg()
    {
        if (isSaveing)
        {
            return;
        }
        isSaveing = true;
        ES3.Save<bool>("IsExploredEasterEgg", IsExploredEasterEgg);
        isSaveing = false;
    }

    /// <summary>
    /// Overwrites OffLineDateTime with DateTime.Now before writing, so any value assigned to the
    /// property beforehand is discarded.
    /// </summary>
    public void SaveOffLineDateTime()
    {
        if (isSaveing)
        {
            return;
        }
        isSaveing = true;
        OffLineDateTime = DateTime.Now;
        ES3.Save<DateTime>("OffLineDateTime", OffLineDateTime);
        isSaveing = false;
    }
}
