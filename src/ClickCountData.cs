/*
 * Stores one click counter for the cat given by the constructor ID. Load reads it with a default
 * of 0, and Save writes it back under the same key.
 */
using UnityEngine;

/// <summary>
/// 貓咪點擊次數
/// </summary>
public class ClickCountData : ISaveData
{
    #region 靜態變數區
    private const string hash = "ClickCountData_";
    #endregion

    private int ID = 1;

    #region ES3 存檔變數
    #endregion

    public ClickCountData(int id)
    {
        this.ID = id;
    }

    #region get set 區
    public int ClickCount { get; set; }
    #endregion

    public void Load()
    {
        if (isLoading)
        {
            return;
        }
        isLoading = true;
        // ID 4 maps to the key ClickCountData_4Count.
        ClickCount = Load(hash + ID.ToString() + "Count", 0);
        isLoading = false;
    }

    public void Save()
    {
        if (isSaveing)
        {
            return;
        }
        isSaveing = true;
        ES3.Save(hash + ID.ToString() + "Count", ClickCount);
        isSaveing = false;
    }
}
