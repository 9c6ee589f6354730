/*
 * Starts a level when its button is clicked. The level number comes from the button's GameObject
 * name, so a button named "Level_7" selects level 7. Only levels below RemoteVariables.MaxLevel
 * that the player has unlocked can be started; otherwise a notice message is shown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LevelSelection : MonoBehaviour
{
	private Button levelButton;

	// Use this for initialization
	void Start ()
	{
		levelButton = gameObject.GetComponent<Button>();
		levelButton.onClick.AddListener(ButtonClick);
	}
	
	void ButtonClick ()
	{
		// Int32.Parse throws if the name minus "Level_" is not a plain integer, so every button
		// using this script must follow that naming.
		int level = Int32.Parse(gameObject.name.Replace("Level_", String.Empty));
		if (level < RemoteVariables.MaxLevel)
		{
			if (PlayerData.Instance.UnlockedLevel.Contains(level))
			{
				GSetting.SelectedLevel = level;
				Debug.Log("Selected Level: " + level);
				// Background and road style are reset to 1 each time, before UISupport starts
				// play.
				GSetting.BackgroundId = 1;
				GSetting.RoadStyleId = 1;
				UISupport.Instance.Play();
			}
			else
				UISupport.Instance.ShowNoticeMessage(NoticeMessageId.MUST_UNLOCK);
		}
		else
			UISupport.Instance.ShowNoticeMessage(NoticeMessageId.NOT_AVAIABLE);
	}
}
