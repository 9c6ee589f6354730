/*
 * Fetches song assets and the song, shop, free-item and gift configs from RemoteVariables.DataPath
 * into GSetting and the app's persistent storage. GetOnlineConfigFile resets the four Online lists
 * and starts one coroutine per config; each one fills its Online list and merges it into the
 * matching local list. PrepareData later uses ListSongOnline to decide whether a level's mp3, csv
 * and midi files must be fetched again. When they must, DownloadData clears them and runs
 * _DownloadData, which fetches the three in turn through the shared www field and reports to
 * UISupport when done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class FileDownloader : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; later instances leave it unchanged.
    /// </summary>
    public static FileDownloader Instance;

    public const string csvExt = ".csv";
    public const string midiExt = ".mid";
    public const string mp3Ext = ".mp3";
    /// <summary>
    /// Holds the current request of _DownloadData and is read by GetProgress; the config coroutines
    /// use their own local requests, so their progress is not tracked here.
    /// </summary>
    private WWW www;

    public void GetOnlineConfigFile()
    {
        // The Online lists are emptied first, so until a config arrives its count reads as zero
        // and PrepareData skips its version check. The four coroutines run side by side and may
        // finish in any order.
        GSetting.ListSongOnline = new List<Song>();
        GSetting.ListShopItemOnline = new List<ShopItem>();
        GSetting.ListFreeItemOnline = new List<FreeItem>();
        GSetting.ListGiftOnline = new List<Gift>();
        StartCoroutine(GetListSongOnline());
        StartCoroutine(GetListShopOnline());
        StartCoroutine(GetListFreeItemOnline());
        StartCoroutine(GetListGiftOnline());
    }

    void Awake()
    {
        if (Instance == null)
            Instance = this;
    }

    /// <summary>
    /// Reports 0 to 1 for the current file only, so during a level download the value climbs and
    /// drops back once per file, three times in all.
    /// </summary>
    public float GetProgress()
    {
        if (www != null)
        {
            return www.progress;
        }

        return 0;
    }

    public void PrepareData(int level)
    {
        // A level counts as usable only when all three files exist; if any one is missing, the
        // whole set is fetched again.
        if (!File.Exists(LocalPath(level.ToString(), mp3Ext)) ||
            !File.Exists(LocalPath(level.ToString(), csvExt)) ||
            !File.Exists(LocalPath(level.ToString(), midiExt)))
        {
            DownloadData(level);
        }
        else
        {
            // Count >= level + 1 makes sure index level exists; for example, level 2 needs a Count
            // of 3. When the online list is empty or shorter, the local files are used as they
            // are.
            if(GSetting.ListSongOnline.Count>= level + 1)
            {
                // An online Version higher than the local one forces a fresh download even though
                // every file is present.
                if (GSetting.ListSongOnline[level].Version > GSetting.ListSong[level].Version)
                {
                    DownloadData(level);
                }  
                else if (Application.loadedLevelName == "Home" || Application.loadedLevelName == "Game")
                {
                    // Completion is signalled only in the Home and Game scenes; in any other scene
                    // nothing is reported.
                    UISupport.Instance.LoadResourceDone();
                }
            }
            else if (Application.loadedLevelName == "Home" || Application.loadedLevelName == "Game")
            {
               UISupport.Instance.LoadResourceDone();
            }
        }
    }

    void DownloadData(int level)
    {
        // All three files are removed before downloading. A file that then fails to download stays
        // missing, so the next PrepareData call sees the gap and fetches the set again.
        if (File.Exists(LocalPath(level.ToString(), mp3Ext)))
            File.Delete(LocalPath(level.ToString(), mp3Ext));

        if (File.Exists(LocalPath(level.ToString(), csvExt)))
            File.Delete(LocalPath(level.ToString(), csvExt));

        if (File.Exists(LocalPath(level.ToString(), midiExt)))
            File.Delete(LocalPath(level.ToString(), midiExt));

        StartCoroutine(_DownloadData(level));
    }

    /// <summary>
    /// Files are fetched one after another. An error is logged and that file is skipped without
    /// stopping the rest; the level then stays where it is, its version not recorded.
    /// </summary>
    IEnumerator _DownloadData(int level)
    {
        bool isDownloaded = true;
        Debug.Log(FileDownloader.RemotePath(level, FileDownloader.mp3Ext));
        // Each file reuses the www field, so GetProgress follows whichever of the three downloads
        // is in flight.
        www = new WWW(FileDownloader.RemotePath(level, FileDownloader.mp3Ext));
        yield return www;
        if (www.error != null)
        {
            Debug.Log(www.error);
            isDownloaded = false;
        }
        else
        {
            File.WriteAllBytes(FileDownloader.LocalPath(level.ToString(), FileDownloader.mp3Ext), www.bytes);
        }

        www = new WWW(FileDownloader.RemotePath(level, FileDownloader.csvExt));
        yield return www;
        if (www.error != null)
        {
            Debug.Log(www.error);
            isDownloaded = false;
        }
        else
        {
            File.WriteAllBytes(FileDownloader.LocalPath(level.ToString(), FileDownloader.csvExt), www.bytes);
        }

        www = new WWW(FileDownloader.RemotePath(level, FileDownloader.midiExt));
        yield return www;
        if (www.error != null)
        {
            Debug.Log(www.error);
            isDownloaded = false;
        }
        else
        {
            File.WriteAllBytes(FileDownloader.LocalPath(level.ToString(), FileDownloader.midiExt), www.bytes);
        }

        // The version is recorded after all three attempts, only when each one succeeded.
        if(isDownloaded && GSetting.ListSongOnline.Count >= level + 1)
        {
            // GetListSongOnline leaves Version untouched, so this is the one place where the local
            // version catches up with the server.
            GSetting.ListSong[level].Version = GSetting.ListSongOnline[level].Version;
            SongData.Instance.SaveData();
        }

        if (!isDownloaded)
        {
            // A failure reports LoadLevelDone in any scene, while success reports LoadResourceDone
            // only in Home or Game.
            UISupport.Instance.LoadLevelDone();
        }
        else if (Application.loadedLevelName == "Home" || Application.loadedLevelName == "Game")
        {
            UISupport.Instance.LoadResourceDone();
        }
    }

    void SaveFileBinary(byte[] data, string fileName, string ext)
    {
        // Writes data to LocalPath(fileName, ext) through a stream opened for writing; closing the
        // writer closes that stream.
        FileInfo fileInfo = new FileInfo(FileDownloader.LocalPath(fileName, ext));
        BinaryWriter writer = new BinaryWriter(fileInfo.OpenWrite());
        writer.Write(data);
        writer.Close();
    }

    /// <summary>
    /// Maps a level and one of the three extensions to DataPath + "Songs/" + level + ext; for
    /// example, level 5 with .mid gives DataPath + "Songs/5.mid". Any other type, including the
    /// default empty string, returns an empty string.
    /// </summary>
    public static string RemotePath(int level = 0, string type = "")
    {
        string remotePath = string.Empty;

        switch (type)
        {
            case mp3Ext:
                remotePath = RemoteVariables.DataPath + "Songs/" + level.ToString() + mp3Ext;
                break;
            case csvExt:
                remotePath = RemoteVariables.DataPath + "Songs/" + level.ToString() + csvExt;
                break;
            case midiExt:
                remotePath = RemoteVariables.DataPath + "Songs/" + level.ToString() + midiExt;
                break;
        }

        return remotePath;
    }

    public static string LocalPath(string fileName, string ext)
    {
        // For example, ("5", ".csv") gives persistentDataPath + "/Data/5.csv".
        string localPath = Application.persistentDataPath + "/Data/" + fileName + ext;

        return localPath;
    }

    IEnumerator GetListSongOnline()
    {
        var configPath = RemoteVariables.DataPath + GSetting.SONG_CONFIG_FILE;
        var dl = new WWW(configPath);
        yield return dl;

        // On a network error nothing changes, and ListSongOnline keeps whatever it held before.
        if (dl.error == null)
        {
            JSONObject data = new JSONObject(dl.text);

            GSetting.ListSongOnline = SongData.Instance.LoadDataFromJson(data);

            // Merging is done by index and only when both lists have the same length. On a size
            // mismatch the local songs are left untouched, but the online list is still kept for
            // PrepareData.
            if (GSetting.ListSongOnline.Count == GSetting.ListSong.Count)
            {
                for (int i = 0; i < GSetting.ListSong.Count; i++)
                {
                    // Name, StarPass, PriceType and Price come from the server; Star, Level and
                    // Version stay local.
                    GSetting.ListSong[i].Name = GSetting.ListSongOnline[i].Name;
                    GSetting.ListSong[i].StarPass = GSetting.ListSongOnline[i].StarPass;
                    GSetting.ListSong[i].PriceType = GSetting.ListSongOnline[i].PriceType;
                    GSetting.ListSong[i].Price = GSetting.ListSongOnline[i].Price;
                }
                SongData.Instance.SaveData();
            }

            Debug.Log("Load List Song Online Done!");
        }
    }

    IEnumerator GetListShopOnline()
    {
        var configPath = RemoteVariables.DataPath + GSetting.SHOP_CONFIG_FILE;
        var dl = new WWW(configPath);
        yield return dl;

        if (dl.error == null)
        {
            JSONObject data = new JSONObject(dl.text);

            GSetting.ListShopItemOnline = ShopData.Instance.LoadDataFromJson(data);
            
            // An empty online list keeps the current local items. Otherwise the local list is
            // rebuilt from the same ShopItem objects, so both lists share instances, and no save
            // call follows as it does for songs.
            if(GSetting.ListShopItemOnline.Count >= 1)
            {
                GSetting.ListShopItem.Clear();
                for (int i = 0; i < GSetting.ListShopItemOnline.Count; i++)
                {
                    GSetting.ListShopItem.Add(GSetting.ListShopItemOnline[i]);
                }
            }

            Debug.Log("Load List Shop Online Done!");
        }
    }

    IEnumerator GetListFreeItemOnline()
    {
        var configPath = RemoteVariables.DataPath + GSetting.FREE_CONFIG_FILE;
        var dl = new WWW(configPath);
        yield return dl;

        if (dl.error == null)
        {
            JSONObject data = new JSONObject(dl.text);

            GSetting.ListFreeItemOnline = FreeItemData.Instance.LoadDataFromJson(data);

            // Uses the same merge as the shop list: it is skipped when nothing arrived, and
            // otherwise the local entries are replaced with the online objects.
            if (GSetting.ListFreeItemOnline.Count >= 1)
            {
                GSetting.ListFreeItem.Clear();
                for (int i = 0; i < GSetting.ListFreeItemOnline.Count; i++)
                {
                    GSetting.ListFreeItem.Add(GSetting.ListFreeItemOnline[i]);
                }
            }

            Debug.Log("Load List Free Item Online Done!");
        }
    }

    IEnumerator GetListGiftOnline()
    {
        var configPath = RemoteVariables.DataPath + GSetting.GIFT_CONFIG_FILE;
        var dl = new WWW(configPath);
        yield return dl;

        if (dl.error == null)
        {
            JSONObject data = new JSONObject(dl.text);

            GSetting.ListGiftOnline = GiftData.Instance.LoadDataFromJson(data);

            // Gifts are merged the same way, so an empty download leaves the local gifts in place.
            if (GSetting.ListGiftOnline.Count >= 1)
            {
                GSetting.ListGift.Clear();
                for (int i = 0; i < GSetting.ListGiftOnline.Count; i++)
                {
                    GSetting.ListGift.Add(GSetting.ListGiftOnline[i]);
                }
            }

            Debug.Log("Load List Gift Online Done!");
        }
    }
}
