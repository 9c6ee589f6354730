/*
 * Loads the shop config into GSetting.ListShopItem with the same missing-or-corrupt fallback as
 * the gift and free-item loaders: it copies the bundled streaming file to persistent storage and
 * calls LoadData again after half a second. FileDownloader may later replace the list's contents
 * with the server's items.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System;

public class ShopData : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake.
    /// </summary>
    public static ShopData Instance;

    void Awake()
    {
        if (Instance == null)
            Instance = this;
    }

    public void LoadData()
    {
        string file = SuperpoweredSDK.GetPersistentPath() + "shop_config.json";
        string configPath = SuperpoweredSDK.GetStreamingPath() + "shop_config.json";

        if (!File.Exists(file))
        {
            SuperpoweredSDK.Instance.CopyFile(configPath, file);
            // Reading waits for the next pass, half a second later, rather than running right
            // after the copy.
            this.StartCoroutine(_LoadData());
        }
        else
        {
            try {
                string text = File.ReadAllText(file);

                JSONObject obj = new JSONObject(text);

                GSetting.ListShopItem = LoadDataFromJson(obj);

                Debug.Log("Loaded " + GSetting.ListShopItem.Count + " shop item");

                if (InitController.Instance != null)
                {
                    InitController.Instance.loadedShopData = true;
                }
            }
            catch(Exception ex)
            {
                Debug.Log(ex.Message);
                File.Delete(file);
                SuperpoweredSDK.Instance.CopyFile(configPath, file);
                this.StartCoroutine(_LoadData());
            }
        }
    }

    public List<ShopItem> LoadDataFromJson(JSONObject data)
    {
        var info = new List<ShopItem>();

        for (int i = 0; i < data.Count; i++)
        {
            var item = new ShopItem();
            // Each element needs id, name, earn_type, earn, price_type and price. An unknown
            // currency name makes Enum.Parse throw, which sends LoadData into its recopy path.
            item.Id = (int)data[i].GetField("id").f;
            item.Name = data[i].GetField("name").str;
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
