/*
 * Runs the settings window, a SettingUI with one button per option. Start sets up the slide-in
 * window, finds each option button by its child name under the scroll content and wires its click
 * handler. Init needs Start to have run: it opens the window, refreshes every row from PlayerData
 * and slides it in. Toggle handlers flip a PlayerData flag, store it and redraw that row. The
 * other buttons open the language popup, the store page, the tutorial, the credits or an
 * ad-removal purchase.
 */
using UnityEngine;
using UnityEngine.UI;

public class Setting : SettingUI
{
    public static Setting Instance;
    Transform btnParent;
    Button btnSound;
    Button btnMusic;
    Button btnRemoveADS;
    Button btnLanguage;
    Button btnRateUs;
    Button btnHelp;
    Button btnCredit;
    Button btnAutoPlay;
    /// <summary>
    /// Shown as the credit row's description text.
    /// </summary>
    string version = "V1.0";

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    void Start()
    {
        SettingWindow();
        // Buttons are found by these child names, so renaming a row in the scene breaks the
        // lookup.
        btnParent = window.Find("2.ScrollObj").Find("Viewport").Find("Content");
        //btnSound
        btnSound = btnParent.Find("0.Sound").gameObject.GetComponent<Button>();
        //btnMusic
        btnMusic = btnParent.Find("1.Music").gameObject.GetComponent<Button>();
        //btnRemoveADS
        btnRemoveADS = btnParent.Find("2.RemoveADS").gameObject.GetComponent<Button>();
        //btnLanguage
        btnLanguage = btnParent.Find("3.Language").gameObject.GetComponent<Button>();
        //btnRateUs
        btnRateUs = btnParent.Find("4.RateUs").gameObject.GetComponent<Button>();
        //btnHelp
        btnHelp = btnParent.Find("5.Help").gameObject.GetComponent<Button>();
        //btnCredit
        btnCredit = btnParent.Find("6.Credit").gameObject.GetComponent<Button>();
        //btnAutoPlay
        btnAutoPlay = btnParent.Find("7.AutoPlay").gameObject.GetComponent<Button>();

        btnSound.onClick.AddListener(BtnSound_Click);
        btnMusic.onClick.AddListener(BtnMusic_Click);
        btnRemoveADS.onClick.AddListener(BtnRemoveADS_Click);
        btnLanguage.onClick.AddListener(BtnLanguage_Click);
        btnRateUs.onClick.AddListener(BtnRateUs_Click);
        btnHelp.onClick.AddListener(BtnHelp_Click);
        btnCredit.onClick.AddListener(BtnCredit_Click);
        btnAutoPlay.onClick.AddListener(BtnAutoPlay_Click);
    }

    public void Init()
    {
        window.gameObject.SetActive(true);
        LoadSoundSetting();
        LoadMusicSetting();
        LoadADSSetting();
        LoadLanguageSetting();
        LoadAutoPlaySetting();
        btnCredit.transform.Find("2.description").gameObject.GetComponent<Text>().text = version;
        ShowUI();
    }

    private void BtnSound_Click()
    {
        // AudioPlayer.Play checks this stored flag, so turning it off silences new effects without
        // stopping ones already playing.
        bool isSoundOn = !PlayerData.Instance.isSoundOn;
        PlayerData.Instance.SetSoundOn(isSoundOn);
        LoadSoundSetting();
    }

    private void BtnMusic_Click()
    {
        bool isMusicOn = !PlayerData.Instance.isMusicOn;

        // The music volume is applied to the SDK at once, and the choice is then saved.
        if (isMusicOn)
        {
            SuperpoweredSDK.Instance.SetVolume(1);
        }
        else
        {
            SuperpoweredSDK.Instance.SetVolume(0);
        }

        PlayerData.Instance.SetMusicOn(isMusicOn);
        LoadMusicSetting();
    }

    private void BtnRemoveADS_Click()
    {
        // A purchase is only offered while ads are still on; LoadADSSetting is public so the row
        // can be redrawn after ads are removed.
        if (PlayerData.Instance.isAdsOn)
        {
            InAppPurchaser.instance.BuyRemoveAds();
        }
    }

    private void BtnLanguage_Click()
    {
        // The settings window slides out before the language popup opens, with 0.5f passed to
        // ShowPopup.
        BtnClose_Click();
        UISupport.Instance.ShowPopup("MultiLanguage", 0.5f);
    }

    private void BtnRateUs_Click()
    {
        // Opens the app's own store page through the market: scheme, built from the application
        // identifier.
        Application.OpenURL("market://details?id=" + Application.identifier);
    }

    private void BtnHelp_Click()
    {
        Tutorial.Instance.Init();
    }

    private void BtnCredit_Click()
    {
        Credit.Instance.Init();
    }

    private void BtnAutoPlay_Click()
    {
        bool isAutoPlayOn = !PlayerData.Instance.isAutoPlayOn;
        PlayerData.Instance.SetAutoPlayOn(isAutoPlayOn);
        LoadAutoPlaySetting();
    }

    //Load data
    private void LoadSoundSetting()
    {
        // Each Load method paints its row with the enabled or disabled sprite and writes On or Off
        // into the row's "2.description" text.
        if (PlayerData.Instance.isSoundOn)
        {
            btnSound.gameObject.GetComponent<Image>().sprite =
                UISupport.Instance.uiAtlas.GetSprite("button_setting_enable");
            btnSound.transform.Find("2.description").gameObject.GetComponent<Text>().text = "On";
        }
        else
        {
            btnSound.gameObject.GetComponent<Image>().sprite =
                UISupport.Instance.uiAtlas.GetSprite("button_setting_disable");
            btnSound.transform.Find("2.description").gameObject.GetComponent<Text>().text = "Off";
        }
    }

    private void LoadMusicSetting()
    {
        if (PlayerData.Instance.isMusicOn)
        {
            btnMusic.gameObject.GetComponent<Image>().sprite =
                UISupport.Instance.uiAtlas.GetSprite("button_setting_enable");
            btnMusic.transform.Find("2.description").gameObject.GetComponent<Text>().text = "On";
        }
        else
        {
            btnMusic.gameObject.GetComponent<Image>().sprite =
                UISupport.Instance.uiAtlas.GetSprite("button_setting_disable");
            btnMusic.transform.Find("2.description").gameObject.GetComponent<Text>().text = "Off";
        }
    }

    /// <summary>
    /// The ad row changes only its sprite and writes no text.
    /// </summary>
    public void LoadADSSetting()
    {
        if (PlayerData.Instance.isAdsOn)
        {
            btnRemoveADS.gameObject.GetComponent<Image>().sprite =
                UISupport.Instance.uiAtlas.GetSprite("button_setting_enable");
        }
        else
        {
            btnRemoveADS.gameObject.GetComponent<Image>().sprite =
                UISupport.Instance.uiAtlas.GetSprite("button_setting_disable");
        }
    }

    private void LoadAutoPlaySetting()
    {
        if (PlayerData.Instance.isAutoPlayOn)
        {
            btnAutoPlay.gameObject.GetComponent<Image>().sprite =
                UISupport.Instance.uiAtlas.GetSprite("button_setting_enable");
            btnAutoPlay.transform.Find("2.description").gameObject.GetComponent<Text>().text = "On";
        }
        else
        {
            btnAutoPlay.gameObject.GetComponent<Image>().sprite =
                UISupport.Instance.uiAtlas.GetSprite("button_setting_disable");
            btnAutoPlay.transform.Find("2.description").gameObject.GetComponent<Text>().text = "Off";
        }
    }

    public void LoadLanguageSetting()
    {
        Text lb = btnLanguage.transform.Find("2.description").gameObject.GetComponent<Text>();
        // The two Chinese variants get spaced names; every other language shows its enum name.
        if (PlayerData.Instance.Language == GEnum.Language.ChineseSimplified)
        {
            lb.text = "Chinese Simplified";
        }
        else if (PlayerData.Instance.Language == GEnum.Language.ChineseTraditional)
        {
            lb.text = "Chinese Traditional";
        }
        else
        {
            lb.text = PlayerData.Instance.Language.ToString();
        }
    }
}
