// The Home scene: UISupport with its atlases and loading cover, HomeController's top and bottom
// bars and level map, and the popups beside their Background; and the prefab Prefabs/ShopItem,
// one row of the shop and free item lists.
using UnityEngine;
using UnityEngine.UI;
using static Build;

static class HomeScene
{
    public static void Build()
    {
        UISupport support = Support();

        HomeController home = Obj("Home", null).AddComponent<HomeController>();
        // HomeController finds the map at LevelUI/Map/LevelList under its LevelUI field.
        home.LevelUI = home.transform;
        Transform list = UI("LevelList", UI("Map", UI("LevelUI", home.transform).transform).transform).transform;
        Transform allPath = UI("AllPath", list).transform;
        Transform allLevel = UI("AllLevel", list).transform;
        UI("PinPoint", list);
        // The levels the game offers and one past the last, which is not available yet.
        for (int i = 0; i <= RemoteVariables.MaxLevel; i++)
        {
            Img("Path_" + i, allPath);
            Button level = Btn("Level_" + i, allLevel);
            level.gameObject.AddComponent<LevelSelection>();
            Transform stars = UI("star", level.transform).transform;
            for (int s = 0; s < 3; s++)
                Img(s.ToString(), stars);
            Label("name", UI("song", level.transform).transform);
        }

        home.HomeUI = UI("HomeUI", home.transform).transform;
        Transform top = UI("0.TopUI", home.HomeUI).transform;
        Label("Value", Btn("0.DiamonBar", top).transform);
        Label("Value", Btn("1.LifeBar", top).transform);
        Loc("Label", Btn("2.FreeItem", top).transform, "FREE");
        Transform bottom = UI("1.BottomUI", home.HomeUI).transform;
        Loc("Label", Btn("0.Help", bottom).transform, "HELP");
        Loc("Label", Btn("1.Shop", bottom).transform, "SHOP");
        Loc("Label", Btn("2.Setting", bottom).transform, "SETTING");

        Transform content = Scroll("2.ScrollObj", Window<Setting>(support.popupParent, "SETTING"));
        Row("0.Sound", content, "SOUND", true);
        Row("1.Music", content, "MUSIC", true);
        Row("2.RemoveADS", content, "REMOVE_ADS", false);
        Row("3.Language", content, "LANGUAGE", true);
        Row("4.RateUs", content, null, false);
        Row("5.Help", content, "HELP", false);
        Row("6.Credit", content, "CREDIT", true);
        Row("7.AutoPlay", content, "AUTO_PLAY", true);
        Window<Tutorial>(support.popupParent, "HELP");
        Window<Credit>(support.popupParent, "CREDIT");
        Scroll("2.ScrollShop", Window<PurchaseShop>(support.popupParent, "SHOP"));
        Scroll("2.ScrollShop", Window<FreeItemShop>(support.popupParent, "FREE"));

        Transform gift = Popup<DailyGift>(support.popupParent, "GIFT");
        Transform timer = UI("2.Timer", gift).transform;
        Label("Hour", timer);
        Label("Min", timer);
        Label("Sec", timer);
        // A slot per gift of the catalogue; DailyGift reads children 1 and 2 by index.
        Transform slots = UI("3.Gift", gift).transform;
        for (int i = 0; i < 5; i++)
        {
            Transform slot = Img("Day_" + i, slots).transform;
            Label("0.Day", slot, "Day " + (i + 1));
            Img("1.Icon", slot);
            Img("2.Tick", slot);
            Label("3.Number", slot);
        }
        Loc("Label", Btn("4.BtnClaim", gift).transform, "CLAIM");
        Btn("5.BtnCloseBox", gift);

        Transform language = Popup<MultiLanguage>(support.popupParent, null);
        Label("1.Title", language);
        Img("0.Flag", UI("2.ShowFlag", language).transform);
        // A flag per GEnum.Language, named by its number.
        Transform flags = UI("3.Flag", language).transform;
        for (int i = 0; i < 12; i++)
            Img("Border", Btn(i.ToString(), flags).transform);

        Label("2.Message", Popup<NoticeMessage>(support.popupParent, null));
    }

    public static void RegisterPrefabs()
    {
        EngineHost.Prefab("Prefabs/ShopItem", () =>
        {
            Button row = Btn("ShopItem", null);
            row.gameObject.AddComponent<ShopItemSelection>();
            Img("0.Icon", row.transform);
            Label("1.Name", row.transform);
            Img("2.Ads", row.transform);
            Label("3.Price", row.transform);
            return row.gameObject;
        });
    }

    // A SettingUI popup, named as its class: active for its Awake and Start, its Window hidden
    // until Init.
    static Transform Window<T>(Transform parent, string titleKey) where T : SettingUI
    {
        Transform window = Popup<T>(parent, titleKey);
        window.parent.gameObject.SetActive(true);
        Off(window.gameObject);
        return window;
    }

    // A scroll list in a window; returns its Content.
    static Transform Scroll(string name, Transform window)
    {
        return UI("Content", UI("Viewport", UI(name, window).transform).transform).transform;
    }

    // A settings row: a button with its localized name and, when the script writes one, its value.
    static void Row(string name, Transform parent, string key, bool description)
    {
        Button row = Btn(name, parent);
        if (key != null)
            Loc("1.Name", row.transform, key);
        if (description)
            Label("2.description", row.transform);
    }
}
