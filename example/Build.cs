// The engine host's part: Unity would load the scenes from its editor files; here they are built
// as code. These helpers make the objects and components the scripts look up.
using System;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

static class Build
{
    public static GameObject Obj(string name, Transform parent, params Type[] types)
    {
        GameObject go = new GameObject(name, types);
        if (parent != null)
            go.transform.SetParent(parent, false);
        return go;
    }

    public static GameObject UI(string name, Transform parent, params Type[] types)
    {
        GameObject go = Obj(name, parent, typeof(RectTransform));
        foreach (Type t in types)
            go.AddComponent(t);
        return go;
    }

    public static T Add<T>(string name, Transform parent) where T : Component
    {
        return Obj(name, parent).AddComponent<T>();
    }

    public static Text Label(string name, Transform parent, string text = "")
    {
        Text label = UI(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    public static Image Img(string name, Transform parent)
    {
        return UI(name, parent).AddComponent<Image>();
    }

    public static Button Btn(string name, Transform parent)
    {
        GameObject go = UI(name, parent, typeof(Image));
        return go.AddComponent<Button>();
    }

    public static GameObject Off(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    // UISupport with its atlases and loading cover, and the popups' parent with their Background.
    public static UISupport Support()
    {
        UISupport support = Obj("UISupport", null).AddComponent<UISupport>();
        support.uiAtlas = new SpriteAtlas();
        support.objectAtlas = new SpriteAtlas();
        support.characterAtlas = new SpriteAtlas();
        support.loadingCover = UI("LoadingCover", support.transform, typeof(Image));
        Loc("Label", support.loadingCover.transform, "LOADING");
        support.popupParent = Obj("Popups", null).transform;
        Off(Img("Background", support.popupParent).gameObject);
        return support;
    }

    // A PopupUI popup, named as its class: hidden until UISupport shows it. Returns its Window.
    public static Transform Popup<T>(Transform parent, string titleKey) where T : Component
    {
        GameObject popup = Off(UI(typeof(T).Name, parent, typeof(T)));
        Transform window = Img("Window", popup.transform).transform;
        Btn("0.BtnClose", window);
        if (titleKey != null)
            Loc("1.Title", window, titleKey);
        return window;
    }

    // A label LocalizedText fills with the text of key in the player's language.
    public static Text Loc(string name, Transform parent, string key)
    {
        Text label = Label(name, parent);
        label.gameObject.AddComponent<LocalizedText>().key = key;
        return label;
    }
}
