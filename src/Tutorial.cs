/*
 * Help window that only opens: Init activates it and runs SettingUI's slide-in, and the inherited
 * close button hides it again.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Tutorial : SettingUI
{
    public static Tutorial Instance;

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
        ShowUI();
    }
}
