// The engine host's part: Unity would load the scenes from its editor files; here they are built
// as code. These helpers make the objects and components the scripts look up.
using System;
using UnityEngine;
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
}
