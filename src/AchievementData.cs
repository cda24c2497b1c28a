/*
 * Persists whether one achievement's reward has been received, keyed by the ID given to the
 * constructor. Load reads the flag through the shared ISaveData.Load helper, and Save writes it
 * back under the same key.
 */
using UnityEngine;

/// <summary>
/// 成就資料
/// </summary>
public class AchievementData : ISaveData
{
    #region 靜態變數區
    private const string hash = "AchievementData";
    #endregion

    private int ID = 1;

    #region ES3 存檔變數
    #endregion

    public AchievementData(int id)
    {
        this.ID = id;
    }

    #region get set 區
    public bool IsReceived { get; set; }
    #endregion

    public void Load()
    {
        if (isLoading)
        {
            return;
        }
        isLoading = true;
        // The key has no separator, so ID 3 gives AchievementData3IsReceived. An absent key reads
        // as false, so the reward counts as not received.
        IsReceived = Load(hash + ID.ToString() + "IsReceived", false);
        isLoading = false;
    }

    public void Save()
    {
        if (isSaveing)
        {
            return;
        }
        isSaveing = true;
        ES3.Save(hash + ID.ToString() + "IsReceived", IsReceived);
        isSaveing = false;
    }
}
