/*
 * Shows the in-game shop window and applies rewards for bought items. Init opens the window,
 * rebuilds the list from GSetting.ListShopItem and slides it in through the SettingUI animation.
 * LoadContent first destroys every object tagged "ShopItem", then instantiates one ShopItem prefab
 * per entry, stacked top to bottom, and picks icon, name and price or video marker from the item's
 * types. CompletePurchase takes an index into the same list and credits PlayerData with that
 * item's reward.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class PurchaseShop : SettingUI
{
    public static PurchaseShop Instance;
    RectTransform contentParent;

    private const float startY = 430;
    private const float stepY = 130;

    public int processId = -1;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        SettingWindow();
    }

    public void Init()
    {
        window.gameObject.SetActive(true);
        LoadContent();
        ShowUI();
    }

    public void LoadContent()
    {
        UISupport.Instance.DestroyGOByTag("ShopItem");
        contentParent = window.Find("2.ScrollShop").Find("Viewport").Find("Content").gameObject
            .GetComponent<RectTransform>();
        if (GSetting.ListShopItem != null)
        {
            Vector3 contentPos = Vector3.zero;
            // Content height leaves one extra row of space; lists shorter than eight items use a
            // fixed 1040, which is what the formula gives at seven items.
            float height = (GSetting.ListShopItem.Count + 1) * stepY;
            if (GSetting.ListShopItem.Count < 8)
                height = 1040;

            // Centres the content against a 970-high view: 10 items give height 1430 and an offset
            // of -230, and fewer than 8 give -35.
            contentPos.y = -(height - 970) / 2;
            contentParent.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
            contentParent.transform.localPosition = contentPos;

            for (int i = 0; i < GSetting.ListShopItem.Count; i++)
            {
                GameObject parent = GameObject.Instantiate(Resources.Load("Prefabs/ShopItem") as GameObject,
                    Vector3.zero, Quaternion.identity);
                parent.gameObject.name = "shop_" + i;
                parent.gameObject.tag = "ShopItem";
                parent.transform.SetParent(contentParent);
                parent.transform.localScale = Vector3.one;
                // Rows sit stepY apart from the top: with height 1430 the first is at 650, the
                // next at 520.
                parent.transform.localPosition = new Vector3(0, (height - stepY) / 2 - i * stepY, 0);

                Image bg = parent.GetComponent<Image>();
                //Icon
                Image icon = parent.transform.GetChild(0).gameObject.GetComponent<Image>();
                // Only lives and diamonds set an icon; other earn types keep the prefab's sprite.
                if (GSetting.ListShopItem[i].EarnType == GEnum.Currency.LIVE)
                {
                    icon.sprite = UISupport.Instance.uiAtlas.GetSprite("icon_life");
                }
                else if (GSetting.ListShopItem[i].EarnType == GEnum.Currency.DIAMON)
                {
                    icon.sprite = UISupport.Instance.uiAtlas.GetSprite("icon_diamon");
                }

                Text lbName = parent.transform.GetChild(1).gameObject.GetComponent<Text>();
                lbName.text = GSetting.ListShopItem[i].Name.ToUpper();

                //Ads
                Image ImgAds = parent.transform.GetChild(2).gameObject.GetComponent<Image>();
                //Price
                Text lbPrice = parent.transform.GetChild(3).gameObject.GetComponent<Text>();
                // Children are read by position, with 2 the video marker and 3 the price label.
                // Ad-priced items show the video marker and USD items the dollar price; other
                // price types leave the prefab as is.
                if (GSetting.ListShopItem[i].PriceType == GEnum.Currency.ADS)
                {
                    bg.sprite = UISupport.Instance.uiAtlas.GetSprite("shop_item_1");
                    ImgAds.gameObject.SetActive(true);
                    lbPrice.gameObject.SetActive(false);
                    ImgAds.sprite = UISupport.Instance.uiAtlas.GetSprite("icon_video");
                }
                else if (GSetting.ListShopItem[i].PriceType == GEnum.Currency.USD)
                {
                    bg.sprite = UISupport.Instance.uiAtlas.GetSprite("shop_item_2");
                    ImgAds.gameObject.SetActive(false);
                    lbPrice.gameObject.SetActive(true);
                    lbPrice.text = "$" + GSetting.ListShopItem[i].Price;
                }
            }
        }
    }

    public void CompletePurchase(int id)
    {
        // id must be a valid index into ListShopItem; the reward is added to the stored total, so
        // 3 lives plus an Earn of 5 saves 8.
        ShopItem item = GSetting.ListShopItem[id];
        Debug.Log($"{id} - {item.EarnType}");
        switch (item.EarnType)
        {
            case GEnum.Currency.LIVE:
                PlayerData.Instance.SetIntValue("PlayerLive",
                    PlayerData.Instance.Live + (int) item.Earn);
                break;
            case GEnum.Currency.DIAMON:
                PlayerData.Instance.SetIntValue("PlayerDiamon",
                    PlayerData.Instance.Diamon + (int) item.Earn);
                break;
            // The 24-hour item ignores Earn and grants unlimited lives through PlayerData.
            case GEnum.Currency.LIVE24h:
                PlayerData.Instance.SetInfinite24hLive();
                break;
        }
    }
}
