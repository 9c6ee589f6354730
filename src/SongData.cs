/*
 * Keeps a song catalog in a JSON file under the persistent path and mirrors it in
 * GSetting.ListSong. LoadData reads and parses that file into Song objects. If the file is missing
 * or fails to load, it is re-seeded from the streaming path and LoadData runs again half a second
 * later through a coroutine. On success it sets InitController's loadedSongData flag. SaveData
 * writes the list back in the same layout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class SongData : MonoBehaviour
{
    public static SongData Instance;

    public SongData()
    {
    }

    /// <summary>
    /// The first instance becomes Instance; later ones return early without replacing it, and they
    /// are not destroyed.
    /// </summary>
    private void Awake()
    {
        if (Instance != null)
        {
            return;
        }

        Instance = this;
    }

    public void LoadData()
    {
        // A missing persistent copy is seeded from the streaming path, and the read is retried
        // later rather than done right away.
        bool flag = !File.Exists(SuperpoweredSDK.GetPersistentPath() + "song_config.json");
        if (flag)
        {
            SuperpoweredSDK.Instance.CopyFile(SuperpoweredSDK.GetStreamingPath() + "song_config.json", SuperpoweredSDK.GetPersistentPath() + "song_config.json");
            this.StartCoroutine(this._LoadData());
        }
        else
        {
            try
            {
                string text = File.ReadAllText(SuperpoweredSDK.GetPersistentPath() + "song_config.json");
                // The catch below covers reading, parsing and field conversion, so a bad
                // price_type also leads to the file being deleted and re-seeded.
                JSONObject data = new JSONObject(text, -2, false, false);
                GSetting.ListSong = this.LoadDataFromJson(data);
                Debug.Log("Loaded " + GSetting.ListSong.Count.ToString() + " songs");

                // The flag is set only after a successful parse and is skipped when no
                // InitController exists.
                if (InitController.Instance != null)
                {
                    InitController.Instance.loadedSongData = true;
                }
            }
            catch (Exception)
            {
                File.Delete(SuperpoweredSDK.GetPersistentPath() + "song_config.json");
                SuperpoweredSDK.Instance.CopyFile(SuperpoweredSDK.GetStreamingPath() + "song_config.json", SuperpoweredSDK.GetPersistentPath() + "song_config.json");
                this.StartCoroutine(this._LoadData());
            }
        }
    }

    /// <summary>
    /// The data is taken as an array of objects; numeric fields are floats truncated by the int
    /// cast, so 2.9 becomes 2.
    /// </summary>
    public List<Song> LoadDataFromJson(JSONObject data)
    {
        List<Song> list = new List<Song>();
        for (int i = 0; i < data.Count; i++)
        {
            Song song = new Song();
            song.Level = data[i].GetField("level").str;
            song.Name = data[i].GetField("name").str;
            song.StarPass = (int)data[i].GetField("star_pass").f;
            song.Star = (int)data[i].GetField("star").f;
            // Enum.Parse is case-sensitive and throws for any name not defined in GEnum.Currency.
            song.PriceType = (GEnum.Currency)Enum.Parse(typeof(GEnum.Currency), data[i].GetField("price_type").str);
            song.Price = (int)data[i].GetField("price").f;
            song.Version = (int)data[i].GetField("version").f;
            list.Add(song);
        }
        return list;
    }

    private IEnumerator _LoadData()
    {
        yield return new WaitForSeconds(0.5f);
        this.LoadData();
        yield break;
    }

    public void SaveData()
    {
        // An empty list writes nothing, so an existing file is kept.
        bool flag = GSetting.ListSong.Count == 0;
        if (!flag)
        {
            bool flag2 = File.Exists(SuperpoweredSDK.GetPersistentPath() + "song_config.json");
            if (flag2)
            {
                File.Delete(SuperpoweredSDK.GetPersistentPath() + "song_config.json");
            }
            // The keys match those LoadDataFromJson reads, and PriceType is written as its enum
            // name, so the file can be read back.
            string text = string.Empty;
            text += "[\n";
            for (int i = 0; i < GSetting.ListSong.Count; i++)
            {
                text += "  {\n";
                text = text + "    \"level\" : \"" + GSetting.ListSong[i].Level + "\",\n";
                text = text + "    \"name\" : \"" + GSetting.ListSong[i].Name + "\",\n";
                text = text + "    \"star_pass\" : " + GSetting.ListSong[i].StarPass + ",\n";
                text = text + "    \"star\" : " + GSetting.ListSong[i].Star + ",\n";
                text = text + "    \"price_type\" : \"" + GSetting.ListSong[i].PriceType + "\",\n";
                text = text + "    \"price\" : " + GSetting.ListSong[i].Price + ",\n";
                text = text + "    \"version\" : " + GSetting.ListSong[i].Version + "\n";
                // Every object except the last gets a trailing comma; with three songs, indices 0
                // and 1 end in "},".
                bool flag3 = i != GSetting.ListSong.Count - 1;
                if (flag3)
                {
                    text += "  },\n";
                }
                else
                {
                    text += "  }\n";
                }
            }
            text += "]\n";
            File.WriteAllText(SuperpoweredSDK.GetPersistentPath() + "song_config.json", text);
        }
    }
}
