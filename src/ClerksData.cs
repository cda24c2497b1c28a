/*
 * Holds the saved state of one clerk: whether the player has the clerk, two-slot affection level
 * and experience arrays, and a new-outfit flag. Every key starts with the clerk number. Load fills
 * every property from the save file, and Save writes all four back.
 */
using UnityEngine;

/// <summary>
/// 店員資料
/// </summary>
public class ClerksData : ISaveData
{
    #region 靜態變數區
    private const string hash = "ClerkData_";
    #endregion

    private int ID = 1; //第幾位店員，用於存檔使用

    #region ES3 存檔變數
    private bool hasClerk;
    #endregion

    public ClerksData(int setId)
    {
        ID = setId;
    }

    #region get set 區
    public bool HasClerk
    {
        get { return hasClerk; }
        set { this.hasClerk = value; }
    }

    public int[] LoveLevels { get; set; }

    public int[] LoveExps { get; set; }

    public bool HasNewCloth { get; set; }
    #endregion

    public void Load()
    {
        if (isLoading)
        {
            return;
        }
        isLoading = true;
        HasClerk = Load(hash + ID.ToString() + "HasClerk", false);
        // A missing key yields new two-element arrays: levels {1, 1} and experience {0, 0}.
        // Nothing here checks the length of a stored array.
        LoveLevels = Load(hash + ID.ToString() + "LoveLevels", new int[2] { 1, 1 });
        LoveExps = Load(hash + ID.ToString() + "LoveExps", new int[2]);

        HasNewCloth = Load(hash + ID.ToString() + "HasNewCloth", false);

        isLoading = false;
    }

    public void Save()
    {
        if (isSaveing)
        {
            return;
        }
        isSaveing = true;
        ES3.Save(hash + ID.ToString() + "HasClerk", HasClerk);

        // Until Load or a setter assigns them, these array properties are null, and Save writes
        // whatever they hold.
        ES3.Save(hash + ID.ToString() + "LoveLevels", LoveLevels);
        ES3.Save(hash + ID.ToString() + "LoveExps", LoveExps);

        ES3.Save<bool>(hash + ID.ToString() + "HasNewCloth", HasNewCloth);

        isSaveing = false;
    }
}
