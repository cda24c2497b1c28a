/*
 * Keeps the player's four item counts (cat money, kanban, cake and coffee beans) in memory and
 * saves them with Easy Save. Load reads all four with a default of 0, and Save writes all four.
 * Each Save-prefixed single-field method writes just one key, so a caller that changes one count
 * can save it alone. The keys are spelled out in full and match the hash prefix plus the field
 * name.
 */
using UnityEngine;

/// <summary>
/// 道具資料
/// </summary>
public class ItemData : ISaveData
{
    #region 靜態變數區
    private const string hash = "ItemData_";
    #endregion

    #region ES3 存檔變數
    /// <summary>
    /// Save and the single-field savers read these fields directly. Load goes through the
    /// properties, which set the same fields.
    /// </summary>
    private int catMoney;
    private int kanban;
    private int cake;
    private int coffeeBeans;
    #endregion

    #region get set 區
    public int CatMoney { get { return catMoney; } set { this.catMoney = value; } }
    public int Kanban { get { return kanban; } set { this.kanban = value; } }
    public int Cake { get { return cake; } set { this.cake = value; } }
    public int CoffeeBeans { get { return coffeeBeans; } set { this.coffeeBeans = value; } }
    #endregion

    public void Load()
    {
        if (isLoading)
        {
            return;
        }
        isLoading = true;
        CatMoney = Load("ItemData_CatMoney", 0);
        Kanban = Load("ItemData_Kanban", 0);
        Cake = Load("ItemData_Cake", 0);
        CoffeeBeans = Load("ItemData_CoffeeBeans", 0);
        isLoading = false;
    }

    public void Save()
    {
        if (isSaveing)
        {
            return;
        }
        isSaveing = true;
        ES3.Save<int>("ItemData_CatMoney", catMoney);
        ES3.Save<int>("ItemData_Kanban", kanban);
        ES3.Save<int>("ItemData_Cake", cake);
        ES3.Save<int>("ItemData_CoffeeBeans", coffeeBeans);
        isSaveing = false;
    }

    /// <summary>
    /// Shares isSaveing with Save and the other single-field savers. A call made while any of them
    /// is running on this object returns without writing.
    /// </summary>
    public void SaveCatMoney()
    {
        if (isSaveing)
        {
            return;
        }
        isSaveing = true;
        ES3.Save<int>("ItemData_CatMoney", catMoney);
        isSaveing = false;
    }

    public void SaveKanban()
    {
        if (isSaveing)
        {
            return;
        }
        isSaveing = true;
        ES3.Save<int>("ItemData_Kanban", kanban);
        isSaveing = false;
    }

    public void SaveCake()
    {
        if (isSaveing)
        {
            return;
        }
        isSaveing = true;
        ES3.Save<int>("ItemData_Cake", cake);
        isSaveing = false;
    }

    public void SaveCoffeeBeans()
    {
        if (isSaveing)
        {
            return;
        }
        isSaveing = true;
        ES3.Save<int>("ItemData_CoffeeBeans", coffeeBeans);
        isSaveing = false;
    }
}
