/*
 * Tracks three saved values for one defeatable character: the defeat count, a blacklist flag and
 * whether it has appeared. Each value has its own Load/Save pair and key. Load and Save touch only
 * the count, so callers must use the Blacklist and HasAppeared variants for the other two. All
 * three loaders share isLoading, and all three savers share isSaveing.
 */
using UnityEngine;

/// <summary>
/// 被打倒次數
/// </summary>
public class DefeatCountData : ISaveData
{
    #region 靜態變數區
    private const string hash = "DefeatCountData_";
    #endregion

    private int ID = 1;

    #region ES3 存檔變數
    #endregion

    public DefeatCountData(int id)
    {
        this.ID = id;
    }

    #region get set 區
    public int DefeatCount { get; set; }

    public bool IsBlacklist { get; set; }

    public bool HasAppeared { get; set; }
    #endregion

    public void Load()
    {
        if (isLoading)
        {
            return;
        }
        isLoading = true;
        // The keys for ID 5 are DefeatCountData_5Count, DefeatCountData_5IsBlacklist and
        // DefeatCountData_5HasAppeared.
        DefeatCount = Load(hash + ID.ToString() + "Count", 0);
        isLoading = false;
    }

    /// <summary>
    /// Because this method shares the isLoading flag with Load, a call made while another load is
    /// running on the same object returns without reading.
    /// </summary>
    public void LoadBlacklist()
    {
        if (isLoading)
        {
            return;
        }
        isLoading = true;
        IsBlacklist = Load(hash + ID.ToString() + "IsBlacklist", false);
        isLoading = false;
    }

    public void LoadHasAppeared()
    {
        if (isLoading)
        {
            return;
        }
        isLoading = true;
        HasAppeared = Load(hash + ID.ToString() + "HasAppeared", false);
        isLoading = false;
    }

    public void Save()
    {
        if (isSaveing)
        {
            return;
        }
        isSaveing = true;
        ES3.Save(hash + ID.ToString() + "Count", DefeatCount);
        isSaveing = false;
    }

    public void SaveBlacklist()
    {
        if (isSaveing)
        {
            return;
        }
        isSaveing = true;
        ES3.Save(hash + ID.ToString() + "IsBlacklist", IsBlacklist);
        isSaveing = false;
    }

    public void SaveHasAppeared()
    {
        if (isSaveing)
        {
            return;
        }
        isSaveing = true;
        ES3.Save(hash + ID.ToString() + "HasAppeared", HasAppeared);
        isSaveing = false;
    }
}
