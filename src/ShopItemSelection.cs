/*
 * Handles clicks on shop and free-item buttons, using the number in the GameObject name, such as
 * "shop_3" or "free_2", as the item index. USD-priced shop items go to InAppPurchaser.BuyItem.
 * Ad-priced items first record their ID on PurchaseShop or FreeItemShop and then show a rewarded
 * video matching the reward type.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShopItemSelection : MonoBehaviour
{
	private Button purchaseButton;

	// Use this for initialization
	void Start ()
	{
		purchaseButton = gameObject.GetComponent<Button>();
		purchaseButton.onClick.AddListener(ButtonClick);
	}

	void ButtonClick ()
	{
		// The "shop_" check runs first, so a name containing both prefixes is handled as a shop
		// item.
		if (gameObject.name.Contains("shop_"))
		{
			// The ID indexes GSetting.ListShopItem and is also passed to BuyItem as the package
			// number.
			int id = Int32.Parse(gameObject.name.Replace("shop_", string.Empty));
			ShopItem shopItem = GSetting.ListShopItem[id];
			if (shopItem.PriceType == GEnum.Currency.USD)
				InAppPurchaser.instance.BuyItem(id);
			else if (shopItem.PriceType == GEnum.Currency.ADS)
			{
				// The ID is stored before the ad is shown, so the ad reward can find out which
				// item was chosen.
				PurchaseShop.Instance.processId = id;
				if (shopItem.EarnType == GEnum.Currency.DIAMON)
					AdsManager.instance.ShowRewardAds(AdsManager.VIDEO_TYPE.GET_DIAMOND);
				else if (shopItem.EarnType == GEnum.Currency.LIVE)
					AdsManager.instance.ShowRewardAds(AdsManager.VIDEO_TYPE.GET_LIFE);
			}
		}
		else if (gameObject.name.Contains("free_"))
		{
			int id = Int32.Parse(gameObject.name.Replace("free_", string.Empty));
			FreeItem freeItem = GSetting.ListFreeItem[id];
			// Free items with any price type other than ADS do nothing on click.
			if (freeItem.PriceType == GEnum.Currency.ADS)
			{
				FreeItemShop.Instance.processId = id;
				if (freeItem.EarnType == GEnum.Currency.DIAMON)
					AdsManager.instance.ShowRewardAds(AdsManager.VIDEO_TYPE.GET_DIAMOND);
				else if (freeItem.EarnType == GEnum.Currency.LIVE)
					AdsManager.instance.ShowRewardAds(AdsManager.VIDEO_TYPE.GET_LIFE);
			}
		}
	}
}
