/*
 * Records whether the player owns one decoration, keyed by the decoration ID. Load and Save move
 * this single flag between isHas and the save file.
 */
using UnityEngine;

/// <summary>
/// 物件資料
/// </summary>
public class DecorationData : ISaveData
{
    #region 靜態變數區
    private const string hash = "DecorationData_";
    #endregion

    private int ID = 1;

    #region ES3 存檔變數
    private bool isHas;
    #endregion

    public DecorationData(int setId)
    {
        ID = setId;
    }

    #region get set 區
    public bool IsHas
    {
        get { return isHas; }
        set { this.isHas = value; }
    }
    #endregion

    public void Load()
    {
        if (isLoading)
        {
            return;
        }
        isLoading = true;
        // ID 2 reads DecorationData_2IsHas. With no stored value, the decoration counts as not
        // owned.
        IsHas = Load(hash + ID.ToString() + "IsHas", false);
        isLoading = false;
    }

    public void Save()
    {
        if (isSaveing)
        {
            return;
        }
        isSaveing = true;
        ES3.Save(hash + ID.ToString() + "IsHas", IsHas);
        isSaveing = false;
    }
}
