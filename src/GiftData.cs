/*
 * Loads the gift config from persistent storage into GSetting.ListGift, falling back to the
 * bundled streaming copy when the file is missing or fails to parse. Each fallback copies the file
 * and retries LoadData half a second later through _LoadData. On success, the loadedGiftData flag
 * is set when an InitController exists.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System;

/// <summary>
/// A gift grants an amount of one currency and, unlike shop and free items, has no price.
/// </summary>
public class Gift
{
    public int  Id;
    public string Name;
    public GEnum.Currency EarnType;
    public float Earn;

    public Gift()
    {
        Id = 0;
        Name = string.Empty;
        EarnType = GEnum.Currency.NONE;
        Earn = 0;
    }
}

public class GiftData : MonoBehaviour
{
    public static GiftData Instance;

    void Awake()
    {
        if (Instance == null)
            Instance = this;
    }

    public void LoadData()
    {
        string file = SuperpoweredSDK.GetPersistentPath() + "gift_config.json";
        string configPath = SuperpoweredSDK.GetStreamingPath() + "gift_config.json";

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

                GSetting.ListGift = LoadDataFromJson(obj);

                Debug.Log("Loaded " + GSetting.ListGift.Count + " gift");

                if (InitController.Instance != null)
                {
                    InitController.Instance.loadedGiftData = true;
                }
            }
            catch (System.Exception ex)
            {
                Debug.Log(ex.Message);
                // The bad file is deleted before the bundled one is copied in its place, and the
                // retry reads the fresh copy.
                File.Delete(file);
                SuperpoweredSDK.Instance.CopyFile(configPath, file);
                this.StartCoroutine(_LoadData());
            }
        }
    }

    public List<Gift> LoadDataFromJson(JSONObject data)
    {
        var info = new List<Gift>();

        for (int i = 0; i < data.Count; i++)
        {
            var item = new Gift();
            // Reads id, name, earn_type and earn for each element; the id is truncated from a
            // float, and earn_type must name a Currency member.
            item.Id = (int)data[i].GetField("id").f;
            item.Name = data[i].GetField("name").str;
            item.EarnType = (GEnum.Currency)Enum.Parse(typeof(GEnum.Currency), data[i].GetField("earn_type").str);
            item.Earn = data[i].GetField("earn").f;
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
