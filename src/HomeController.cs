using System.Collections;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
#if GOOGLE_ANALYTICS
using UnityEngine.Analytics;
#endif

public class HomeController : MonoBehaviour
{
    public static HomeController Instance;
    public Transform LevelUI;
    public Transform HomeUI;
    public Transform SettingUI;
    private Transform allLevel;
    private Transform allPath;
    private Transform PintPoint;
    private Transform topUI;
    private Transform centerUI;
    private Transform bottomUI;
    private Button btnSound;
    private Button btnMusic;
    private Button btnShop;
    private Button btnHelp;
    private Button btnSetting;
    private Button btnFreeItem;
    private Text lbDiamon;
    private Text lbLife;
    private bool isInitDone = false;
    private bool isLoadDataDone = false;
    private Button btnAddDiamon;
    private Button btnAddLife;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    void Start()
    {
        UISupport.Instance.LoadLevelDone();
        Debug.Log(Application.persistentDataPath);
        if (!Directory.Exists(SuperpoweredSDK.GetPersistentPath() + "Data"))
        {
            Directory.CreateDirectory(SuperpoweredSDK.GetPersistentPath() + "Data");
        }
        if (!Directory.Exists(SuperpoweredSDK.GetPersistentPath() + "SFX"))
        {
            Directory.CreateDirectory(SuperpoweredSDK.GetPersistentPath() + "SFX");
        }
        allLevel = LevelUI.Find("LevelUI/Map/LevelList/AllLevel");
        allPath = LevelUI.Find("LevelUI/Map/LevelList/AllPath");
        PintPoint = LevelUI.Find("LevelUI/Map/LevelList/PinPoint");
        topUI = HomeUI.Find("0.TopUI");
        bottomUI = HomeUI.Find("1.BottomUI");
        btnFreeItem = topUI.Find("2.FreeItem").gameObject.GetComponent<Button>();
        btnFreeItem.onClick.AddListener(BtnFreeItem_Click);
        btnHelp = bottomUI.Find("0.Help").gameObject.GetComponent<Button>();
        btnHelp.onClick.AddListener(BtnHelp_Click);
        btnShop = bottomUI.Find("1.Shop").gameObject.GetComponent<Button>();
        btnShop.onClick.AddListener(BtnShop_Click);
        btnSetting = bottomUI.Find("2.Setting").gameObject.GetComponent<Button>();
        btnSetting.onClick.AddListener(BtnSetting_Click);
        lbDiamon = topUI.Find("0.DiamonBar/Value").gameObject.GetComponent<Text>();
        lbLife = topUI.Find("1.LifeBar/Value").gameObject.GetComponent<Text>();
        btnAddLife = topUI.Find("1.LifeBar").gameObject.GetComponent<Button>();
        btnAddLife.onClick.AddListener(BtnAddLife_Click);
        btnAddDiamon = topUI.Find("0.DiamonBar").gameObject.GetComponent<Button>();
        btnAddDiamon.onClick.AddListener(BtnAddDiamon_Click);
        UpdatePlayerData();
        LoadRoadPath();
        LoadSongStarData();
        StartCoroutine(LoadDailyGift());
        Debug.Log("Diamon continue check point: " + RemoteVariables.ContinueDiamons);
        if (SuperpoweredSDK.Instance.IsPlaying())
        {
            SuperpoweredSDK.Instance.PauseMusic();
        }
        isInitDone = true;
    }

    void Update()
    {
        if (isInitDone && isLoadDataDone)
        {
            isInitDone = false;
            isLoadDataDone = false;
            LoadRoadPath();
        }
    }

    public void LoadSongStarData()
    {
        for (int i = 0; i < allLevel.childCount; i++)
        {
            if (i < GSetting.ListSong.Count)
            {
                Transform itemLevel = allLevel.GetChild(i);
                int star = PlayerData.Instance.GetSongStar(i);
                for (int s = 0; s < 3; s++)
                {
                    Image img = itemLevel.Find("star").GetChild(s).gameObject.GetComponent<Image>();
                    if (s < star)
                    {
                        img.sprite = UISupport.Instance.uiAtlas.GetSprite("star_gold");
                    }
                    else
                    {
                        img.sprite = UISupport.Instance.uiAtlas.GetSprite("star_empty");
                    }
                }
                Text lbSong = itemLevel.Find("song/name").gameObject.GetComponent<Text>();
                lbSong.text = GSetting.ListSong[i].Name;
            }
        }
    }

    IEnumerator UpDown(Vector3 startPos)
    {
        yield return null;
    }

    void TestFile()
    {
        if (!File.Exists(SuperpoweredSDK.GetPersistentPath() + "Data/0.mid"))
        {
            SuperpoweredSDK.Instance.CopyFile(SuperpoweredSDK.GetStreamingPath() + "Data/1.mid", SuperpoweredSDK.GetPersistentPath() + "Data/0.mid");
        }
        else
        {
            File.Delete(SuperpoweredSDK.GetPersistentPath() + "Data/0.mid");
            SuperpoweredSDK.Instance.CopyFile(SuperpoweredSDK.GetStreamingPath() + "Data/1.mid", SuperpoweredSDK.GetPersistentPath() + "Data/0.mid");
        }
        if (!File.Exists(SuperpoweredSDK.GetPersistentPath() + "Data/0.csv"))
        {
            SuperpoweredSDK.Instance.CopyFile(SuperpoweredSDK.GetStreamingPath() + "Data/1.csv", SuperpoweredSDK.GetPersistentPath() + "Data/0.csv");
        }
        else
        {
            File.Delete(SuperpoweredSDK.GetPersistentPath() + "Data/0.csv");
            SuperpoweredSDK.Instance.CopyFile(SuperpoweredSDK.GetStreamingPath() + "Data/1.csv", SuperpoweredSDK.GetPersistentPath() + "Data/0.csv");
        }
        if (!File.Exists(SuperpoweredSDK.GetPersistentPath() + "Data/0.mp3"))
        {
            SuperpoweredSDK.Instance.CopyFile(SuperpoweredSDK.GetStreamingPath() + "Data/1.mp3", SuperpoweredSDK.GetPersistentPath() + "Data/0.mp3");
        }
    }
    IEnumerator LoadDailyGift()
    {
        yield return new WaitForSeconds(0.5f);
        if (PlayerData.Instance.DailyGiftReceived < PlayerData.Instance.DailyGiftUnlocked)
        {
            UISupport.Instance.ShowPopup("DailyGift", 0f);
        }

    }

    public void LoadPlayerDataDone()
    {
        isLoadDataDone = true;
    }

    public void UpdatePlayerData()
    {
        if (lbDiamon)
        {
            lbDiamon.text = PlayerData.Instance.Diamon.ToString();
        }
        if (lbLife)
        {
            lbLife.text = PlayerData.Instance.Live.ToString();
        }
    }

    void LoadRoadPath()
    {
        for (int i = 0; i < PlayerData.Instance.UnlockedLevel.Count; i++)
        {
            if (PlayerData.Instance.UnlockedLevel[i] < allPath.childCount)
            {
                Image[] imgs = allPath.GetChild(PlayerData.Instance.UnlockedLevel[i]).gameObject.GetComponentsInChildren<Image>();
                if (imgs.Length > 0)
                {
                    for (int s = 0; s < imgs.Length; s++)
                    {
                        imgs[s].sprite = UISupport.Instance.uiAtlas.GetSprite("path_2");
                    }
                }
            }
        }
        for (int i = 0; i < allLevel.childCount; i++)
        {
            int lv = int.Parse(allLevel.GetChild(i).name.Replace("Level_", string.Empty));
            Image img = allLevel.GetChild(i).gameObject.GetComponent<Image>();
            if (PlayerData.Instance.UnlockedLevel.Contains(lv))
            {
                img.color = UISupport.Instance.GetRGBColor(255, 255, 255, 255);
            }
            else
            {
                img.color = UISupport.Instance.GetRGBColor(168, 168, 168, 255);
            }
        }
    }

    private void BtnFreeItem_Click()
    {
        FreeItemShop.Instance.Init();
    }

    private void BtnShop_Click()
    {
        PurchaseShop.Instance.Init();
    }

    private void BtnHelp_Click()
    {
        Debug.Log("BtnHelp_Click");
        Tutorial.Instance.Init();
    }

    private void BtnSetting_Click()
    {
        Setting.Instance.Init();
    }

    private void BtnAddLife_Click()
    {
        PurchaseShop.Instance.Init();
    }

    private void BtnAddDiamon_Click()
    {
        PurchaseShop.Instance.Init();
    }
}
