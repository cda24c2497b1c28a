/*
 * Base for the save-data classes. It gives them reentrancy flags and a Load helper that reads a
 * key from CatCafePlusData0.es3 and falls back to the given default.
 */
using SolroVio;
using UnityEngine;

public class ISaveData
{
    protected bool isSaveing = false;
    protected bool isLoading = false;

    protected T Load<T>(string key, T defaultValue)
    {
        // Once GameManager's flag is false, every call returns the default without reading,
        // because only the success path below sets the flag back to true.
        if (!GameManager.GetInstance().isLoadDataSuccessful)
        {
            GameManager.GetInstance().isLoadDataSuccessful = false;
            return defaultValue;
        }

        T temp;
        try
        {
            if (ES3.FileExists(new ES3Settings("CatCafePlusData0.es3"))) // If the file exists.
            {
                temp = ES3.Load<T>(key, "CatCafePlusData0.es3", defaultValue);//载入数据
            }
            else if (ES3.RestoreBackup("CatCafePlusData0.es3"))
            {
                temp = ES3.Load<T>(key, "CatCafePlusData0.es3", defaultValue);
            }
            else
            {
                temp = defaultValue;
            }
        }
        catch
        {
            // Any read exception triggers a backup restore, and the default is returned either
            // way. The flag is cleared only when the restore succeeds.
            if (ES3.RestoreBackup("CatCafePlusData0.es3"))
            {
                GameManager.GetInstance().isLoadDataSuccessful = false;
                temp = defaultValue;
                return temp;
            }
            temp = defaultValue;
            return temp;
        }
        GameManager.GetInstance().isLoadDataSuccessful = true;
        return temp;
    }

}
