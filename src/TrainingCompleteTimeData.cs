/*
 * Saves one training completion timestamp under a fixed key with no ID suffix, so every instance
 * reads and writes the same entry.
 */
using UnityEngine;
using System;
/// <summary>
/// 訓練完成時間存檔資料
/// </summary>
public class TrainingCompleteTimeData : ISaveData
{
    #region 靜態變數區
    private const string hash = "TrainingCompleteTimeData";
    #endregion

    #region get set 區
    public DateTime CompleteTime { get; set; }
    #endregion

    public void Load()
    {
        if (isLoading)
        {
            return;
        }
        isLoading = true;
        // A missing key yields DateTime.Now, so an unset completion time reads as the moment of
        // loading.
        CompleteTime = Load(hash, DateTime.Now);
        isLoading = false;
    }

    public void Save()
    {
        if (isSaveing)
        {
            return;
        }
        isSaveing = true;
        ES3.Save(hash, CompleteTime);
        isSaveing = false;
    }
}
