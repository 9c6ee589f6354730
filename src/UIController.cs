/*
 * Shows the player's diamond and life totals in the gameplay top bar. Start finds the two labels
 * under "TopUI" and fills them, and UpdatePlayerData can be called again to refresh them from
 * PlayerData.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIController : MonoBehaviour
{
    public static UIController Instance;

    public Transform gameplayUI;
    private Transform topUI;
    Text lbDiamon;
    Text lbLife;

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
        topUI = gameplayUI.Find("TopUI");
        lbDiamon = topUI.Find("0.DiamonBar").Find("Value").gameObject.GetComponent<Text>();
        lbLife = topUI.Find("1.LifeBar").Find("Value").gameObject.GetComponent<Text>();
        UpdatePlayerData();
    }

    public void UpdatePlayerData()
    {
        // The null checks let UpdatePlayerData run before Start has found the labels; it then
        // changes nothing.
        if (lbDiamon != null)
        {
            lbDiamon.text = PlayerData.Instance.Diamon.ToString();
        }

        if (lbLife != null)
        {
            lbLife.text = PlayerData.Instance.Live.ToString();
        }
    }
}
