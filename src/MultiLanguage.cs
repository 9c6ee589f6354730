/*
 * Lets the player pick one of twelve languages from a popup of flag buttons, and keeps the
 * highlighted border, title and large flag in step with the saved choice. Init finds the UI under
 * the inherited window, binds every flag to one shared handler, draws the current
 * PlayerData.Language, and opens the popup. The handler derives the language from the pressed
 * object's name, saves it, redraws through LoadLanguage, and reloads the localization dictionary.
 */
using System;
using Stores;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class MultiLanguage : PopupUI {
	public static MultiLanguage instance;

	//--Buttons
	private Button btnEnglish;			// English
	private Button btnSpanish;			// Spanish
	private Button btnFrench;			// French
	private Button btnGerman;			// German
	private Button btnKorean;			// Korean
	private Button btnRussia;			// Russia
	private Button btnJapanese;			// Japanese
	private Button btnPortuguese;		// Portuguese
	private Button btnVietnamese;		// Vietnamese
	private Button btnIndonesian;		// Indonesian
	private Button btnChineseSimplified;// Chinese Simplified
	private Button btnChineseTraditional;// Chinese Traditional

	//--Objects
	private Text title;
	private Image showFlag;
	private Transform flags;

	/// <summary>
	/// Init this instance.
	/// </summary>
	public void Init() {
		// Sets the static instance here rather than in Awake, so it stays null until Init runs,
		// and the first popup to run Init keeps it.
		if (instance == null) {
			instance = this;
		}

		//--Get UIs
		title = window.Find("1.Title").gameObject.GetComponent<Text>();
		showFlag = window.Find("2.ShowFlag").Find("0.Flag").gameObject.GetComponent<Image>();
		flags = window.Find("3.Flag");

		//--Get Buttons
		btnEnglish = window.Find("3.Flag").GetChild(0).gameObject.GetComponent<Button>();
		btnSpanish = window.Find("3.Flag").GetChild(1).gameObject.GetComponent<Button>();
		btnFrench = window.Find("3.Flag").GetChild(2).gameObject.GetComponent<Button>();
		btnGerman = window.Find("3.Flag").GetChild(3).gameObject.GetComponent<Button>();
		btnKorean = window.Find("3.Flag").GetChild(4).gameObject.GetComponent<Button>();
		btnRussia = window.Find("3.Flag").GetChild(5).gameObject.GetComponent<Button>();
		btnJapanese = window.Find("3.Flag").GetChild(6).gameObject.GetComponent<Button>();
		btnPortuguese = window.Find("3.Flag").GetChild(7).gameObject.GetComponent<Button>();
		btnVietnamese = window.Find("3.Flag").GetChild(8).gameObject.GetComponent<Button>();
		btnIndonesian = window.Find("3.Flag").GetChild(9).gameObject.GetComponent<Button>();
		btnChineseSimplified = window.Find("3.Flag").GetChild(10).gameObject.GetComponent<Button>();
		btnChineseTraditional = window.Find("3.Flag").GetChild(11).gameObject.GetComponent<Button>();
		//--Add Listener
		btnEnglish.onClick.AddListener(Btn_Click);
		btnSpanish.onClick.AddListener(Btn_Click);
		btnFrench.onClick.AddListener(Btn_Click);
		btnGerman.onClick.AddListener(Btn_Click);
		btnKorean.onClick.AddListener(Btn_Click);
		btnRussia.onClick.AddListener(Btn_Click);
		btnJapanese.onClick.AddListener(Btn_Click);
		btnPortuguese.onClick.AddListener(Btn_Click);
		btnVietnamese.onClick.AddListener(Btn_Click);
		btnIndonesian.onClick.AddListener(Btn_Click);
		btnChineseSimplified.onClick.AddListener(Btn_Click);
		btnChineseTraditional.onClick.AddListener(Btn_Click);

		//--
		LoadLanguage(PlayerData.Instance.Language);

		ShowPopup();
	}

	/// <summary>
	/// Btns the click.
	/// </summary>
	private void Btn_Click() {
		// Reads the pressed button from the EventSystem's current selection. Every name other than
		// 0.BtnClose must be the integer value of a GEnum.Language member, since Int32.Parse
		// throws on any other text.
		GameObject btn = EventSystem.current.currentSelectedGameObject;
		if (btn.name != "0.BtnClose") {
			int id = Int32.Parse (btn.name);
			GEnum.Language language = (GEnum.Language)Enum.ToObject (typeof(GEnum.Language), id);
			// Saves the choice to PlayerData first, then refreshes the popup's highlight and
			// title, then rebuilds the localization dictionary from
			// RemoteFilesData.LoadLanguageData with an empty second argument.
			PlayerData.Instance.SetLanguage (language);
			LoadLanguage (language);
			LocalizationManager.instance.GetDictionary (RemoteFilesData.LoadLanguageData (), string.Empty);
		}
	}

	/// <summary>
	/// Loads the language.
	/// </summary>
	/// <param name="language">Language.</param>
	private void LoadLanguage(GEnum.Language language) {
		//--Reset Color
		foreach (Transform tranFlag in flags) {
			// Gives border_1 to the flag whose name equals the language's integer value, and
			// border_0 to every other child of 3.Flag. For a value of 3, only the child named 3 is
			// highlighted.
			if (tranFlag.name != ((int)language).ToString()) {
				tranFlag.Find ("Border").gameObject.GetComponent<Image> ().sprite = UISupport.Instance.uiAtlas.GetSprite ("border_0");
			} else {
				tranFlag.Find ("Border").gameObject.GetComponent<Image> ().sprite = UISupport.Instance.uiAtlas.GetSprite ("border_1");
			}
		}
			
		//--
		switch (language) {
		case GEnum.Language.English:
			title.text = "English";
			showFlag.sprite = UISupport.Instance.uiAtlas.GetSprite ("English_1");
			break;

		case GEnum.Language.Spanish:
			title.text = "Spanish";
			showFlag.sprite = UISupport.Instance.uiAtlas.GetSprite ("Spanish_1");
			break;

		case GEnum.Language.French:
			title.text = "French";
			showFlag.sprite = UISupport.Instance.uiAtlas.GetSprite ("French_1");
			break;

		case GEnum.Language.German:
			title.text = "German";
			showFlag.sprite = UISupport.Instance.uiAtlas.GetSprite ("German_1");
			break;

		case GEnum.Language.Korean:
			title.text = "Korean";
			showFlag.sprite = UISupport.Instance.uiAtlas.GetSprite ("Korean_1");
			break;

		case GEnum.Language.Russia:
			title.text = "Russia";
			showFlag.sprite = UISupport.Instance.uiAtlas.GetSprite ("Russia_1");
			break;

		case GEnum.Language.Japanese:
			title.text = "Japanese";
			showFlag.sprite = UISupport.Instance.uiAtlas.GetSprite ("Japanese_1");
			break;

		case GEnum.Language.Portuguese:
			title.text = "Portuguese";
			showFlag.sprite = UISupport.Instance.uiAtlas.GetSprite ("Portuguese_1");
			break;

		case GEnum.Language.Vietnamese:
			title.text = "Vietnamese";
			showFlag.sprite = UISupport.Instance.uiAtlas.GetSprite ("Vietnamese_1");
			break;

		case GEnum.Language.Indonesian:
			title.text = "Indonesian";
			showFlag.sprite = UISupport.Instance.uiAtlas.GetSprite ("Indonesian_1");
			break;

		// Both Chinese variants share the Chinese_1 flag and differ only in title. A language with
		// no case here leaves the title and large flag as they were.
		case GEnum.Language.ChineseSimplified:
			title.text = "Chinese Simplified";
			showFlag.sprite = UISupport.Instance.uiAtlas.GetSprite ("Chinese_1");
			break;

		case GEnum.Language.ChineseTraditional:
			title.text = "Chinese Traditional";
			showFlag.sprite = UISupport.Instance.uiAtlas.GetSprite ("Chinese_1");
			break;
		}
	}
}
