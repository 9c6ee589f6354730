/*
 * Fills a scroll view with one row per entry of GSetting.ListFreeItem, and adds an entry's reward
 * to the player's lives or diamonds when its purchase completes. Init activates the window,
 * rebuilds the rows in LoadContent, then calls the inherited ShowUI. CompletePurchase takes a list
 * index and writes the new total through PlayerData. Awake keeps the first instance as Instance.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Stores;

public class FreeItemShop : SettingUI {
	public static FreeItemShop Instance;	//Instance

    //--Object
    private RectTransform contentParent;    // Item in content

    //--Value
    private const float startY = 430;
    private const float stepY = 130;

	/// <summary>
	/// PRocess running
	/// </summary>
	public int processId = -1;

    void Awake () {
		if (Instance == null) {
			Instance = this;
		}
    }

    void Start () {
        SettingWindow ();
    }

	/// <summary>
	/// Init UI information.
	/// </summary>
	public void Init () {
		window.gameObject.SetActive (true);

		LoadContent ();

		ShowUI ();
	}

    /// <summary>
    /// Load the content of this reward.
    /// </summary>
    private void LoadContent() {
		// Asks UISupport to destroy objects tagged ShopItem, the tag each new row gets below, so a
		// repeated Init replaces the old rows instead of adding to them.
		UISupport.Instance.DestroyGOByTag ("ShopItem");
		
		contentParent = window.Find ("2.ScrollShop").Find ("Viewport").Find ("Content").gameObject.GetComponent<RectTransform>();
		if (GSetting.ListFreeItem != null) {
			Vector3 target = new Vector3 (0, 0, 0);
			// Reserves one step beyond the rows, with a floor of 1040. For 10 items the height is
			// 11*130 = 1430; for fewer than 8 items, (Count+1)*130 is at most 1040, so the height
			// stays 1040.
			float height = (GSetting.ListFreeItem.Count + 1) * stepY;
			if (GSetting.ListFreeItem.Count < 8) {
				height = 1040;
			}

			// Shifts the content down by half its excess over 970: a height of 1430 gives y =
			// -230, and 1040 gives y = -35.
			target.y = -(height-970)/2;
			contentParent.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, height);
			contentParent.transform.localPosition = target;

			for (int i = 0; i < GSetting.ListFreeItem.Count; i++) {
				GameObject prefab = Instantiate (Resources.Load ("Prefabs/ShopItem"), Vector3.zero, Quaternion.identity) as GameObject;
				prefab.name = "free_" + i.ToString ();
				prefab.tag = "ShopItem";
				prefab.transform.SetParent (contentParent);
				prefab.transform.localScale = Vector3.one;
				// Stacks rows top-down from half a step below the top edge. With height 1430, row
				// 0 sits at 650 and row 9 at -520.
				prefab.transform.localPosition = new Vector3 (0, (height-stepY)/2-i*stepY, 0);

				Image background = prefab.GetComponent<Image> ();
				Image item = prefab.transform.GetChild (0).gameObject.GetComponent<Image> ();
				// Reads the children by index 0 to 3, so the prefab's child order must match. An
				// EarnType other than LIVE or DIAMON keeps the prefab's own icon.
				if (GSetting.ListFreeItem [i].EarnType == GEnum.Currency.LIVE) {
					item.sprite = UISupport.Instance.uiAtlas.GetSprite ("icon_life");
				} else if (GSetting.ListFreeItem [i].EarnType == GEnum.Currency.DIAMON) {
					item.sprite = UISupport.Instance.uiAtlas.GetSprite ("icon_diamon");
				}

				Text itemName = prefab.transform.GetChild (1).gameObject.GetComponent<Text> ();
				itemName.text = GSetting.ListFreeItem [i].Name.ToUpper();

				Image priceType = prefab.transform.GetChild (2).gameObject.GetComponent<Image> ();
				Text priceValue = prefab.transform.GetChild (3).gameObject.GetComponent<Text> ();
				// Ad-priced rows show the video icon, and USD rows show the price as text. Any
				// other PriceType leaves the background and both price children unchanged.
				if (GSetting.ListFreeItem [i].PriceType == GEnum.Currency.ADS) {
					background.sprite = UISupport.Instance.uiAtlas.GetSprite ("shop_item_1");
					priceType.gameObject.SetActive (true);
					priceValue.gameObject.SetActive (false);
					priceType.sprite = UISupport.Instance.uiAtlas.GetSprite ("icon_video");
				} else if (GSetting.ListFreeItem [i].PriceType == GEnum.Currency.USD) {
					background.sprite = UISupport.Instance.uiAtlas.GetSprite ("shop_item_2");
					priceType.gameObject.SetActive (false);
					priceValue.gameObject.SetActive (true);
					priceValue.text = "$" + GSetting.ListFreeItem [i].Price.ToString ();
				}
			}
		}
	}

	/// <summary>
	/// Complete transaction request.
	/// </summary>
	/// <param name="id">Identifier.</param>
	public void CompletePurchase(int id) {
		FreeItem item = GSetting.ListFreeItem [id];
		Debug.Log (id + " - " + item.EarnType);
		// Adds Earn, cut to an int, to the current Live or Diamon value and stores the sum under
		// its PlayerData key. Other earn types change nothing.
		switch (item.EarnType) {
		case GEnum.Currency.LIVE:
			PlayerData.Instance.SetIntValue ("PlayerLive", (PlayerData.Instance.Live + (int)item.Earn));
			break;
		case GEnum.Currency.DIAMON:
			PlayerData.Instance.SetIntValue ("PlayerDiamon", (PlayerData.Instance.Diamon + (int)item.Earn));
			break;
		}
	}
}
