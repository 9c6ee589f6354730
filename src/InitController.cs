using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
#if GOOGLE_ANALYTICS
using UnityEngine.Analytics;
#endif

public class InitController : MonoBehaviour
{
    public static InitController Instance;
    public bool loadedSongData = false;
    public bool loadedShopData = false;
    public bool loadedGiftData = false;
    public bool loadedFreeData = false;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }
    void Start()
    {
        GSetting.Init();
        SongData.Instance.LoadData();
        ShopData.Instance.LoadData();
        GiftData.Instance.LoadData();
        FreeItemData.Instance.LoadData();
    }

    // Update is called once per frame
    void Update()
    {
        if (loadedSongData && loadedShopData && loadedGiftData && loadedFreeData)
        {
            loadedSongData = false;
            FileDownloader.Instance.GetOnlineConfigFile();
            RemoteFilesData.Instance.UpdateLanguage();
            Debug.Log("Start Home!");
            StartCoroutine(StartGame());
        }
    }

    IEnumerator StartGame()
    {
        yield return true;
        SceneManager.LoadScene("Home");
    }
}
