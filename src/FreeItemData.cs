/*
 * Loads the free-item config from persistent storage into GSetting.ListFreeItem, seeding it from
 * the bundled streaming copy when it is absent or unreadable. LoadData and _LoadData form a retry
 * loop: each failure copies the bundled file and calls LoadData again half a second later, until a
 * read succeeds and InitController is flagged.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System;

/// <summary>
/// One free-item entry: which currency and amount it grants and what it costs. Defaults are zero,
/// empty and NONE.
/// </summary>
public class FreeItem
{
    public int  Id;
    public string Name;
    public GEnum.Currency EarnType;
    public float Earn;
    public GEnum.Currency PriceType;
    public float Price;

    public FreeItem()
    {
        Id = 0;
        Name = string.Empty;
        EarnType = GEnum.Currency.NONE;
        Earn = 0;
        PriceType = GEnum.Currency.NONE;
        Price = 0;
    }
}

public class FreeItemData : MonoBehaviour
{
    public static FreeItemData Instance;

    void Awake()
    {
        if (Instance == null)
            Instance = this;
    }

    public void LoadData()
    {
        string file = SuperpoweredSDK.GetPersistentPath() + "free_config.json";
        string configPath = SuperpoweredSDK.GetStreamingPath() + "free_config.json";

        // A missing file is copied in and then read on the next pass rather than straight away.
        if (!File.Exists(file))
        {
            SuperpoweredSDK.Instance.CopyFile(configPath, file);
            this.StartCoroutine(_LoadData());
        }
        else
        {
            try
            {
                string text = File.ReadAllText(file);

                JSONObject obj = new JSONObject(text);

                GSetting.ListFreeItem = LoadDataFromJson(obj);

                Debug.Log("Loaded " + GSetting.ListFreeItem.Count + " free item");

                if (InitController.Instance != null)
                {
                    InitController.Instance.loadedFreeData = true;
                }
            }
            catch (System.Exception ex)
            {
                Debug.Log(ex.Message);
                // A corrupt file is deleted and replaced with the bundled one; if that copy also
                // fails to parse, the loop repeats every half second.
                File.Delete(file);
                SuperpoweredSDK.Instance.CopyFile(configPath, file);
                this.StartCoroutine(_LoadData());
            }
        }
    }

    public List<FreeItem> LoadDataFromJson(JSONObject data)
    {
        var info = new List<FreeItem>();

        for (int i = 0; i < data.Count; i++)
        {
            var item = new FreeItem();
            // Expects an array of objects. The id arrives as a float and is truncated, so 3.9
            // becomes 3.
            item.Id = (int)data[i].GetField("id").f;
            item.Name = data[i].GetField("name").str;
            // earn_type and price_type must match Currency member names exactly; otherwise
            // Enum.Parse throws, and LoadData handles that as a corrupt file.
            item.EarnType = (GEnum.Currency)Enum.Parse(typeof(GEnum.Currency), data[i].GetField("earn_type").str);
            item.Earn = data[i].GetField("earn").f;
            item.PriceType = (GEnum.Currency)Enum.Parse(typeof(GEnum.Currency), data[i].GetField("price_type").str);
            item.Price = data[i].GetField("price").f;

            info.Add(item);
        }

        return info;
    }

    IEnumerator _LoadData()
    {
        yield return new WaitForSeconds(0.5f);
        LoadData();
    }
}
