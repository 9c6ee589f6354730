using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Stores;

public class NoticeMessage : PopupUI {
	public static NoticeMessage instance;

	//--Objects
	private Text lbMessage;

	/// <summary>
	/// Init this instance.
	/// </summary>
	public void Init() {
		// Assigned unconditionally, unlike the other popups, so the most recently initialised
		// notice becomes the instance.
		instance = this;

		//--Get UIs
		lbMessage = window.Find ("2.Message").gameObject.GetComponent<Text> ();
		lbMessage.text = string.Empty;

		//--
		ShowPopup ();
	}

	/// <summary>
	/// Shows the message.
	/// </summary>
	/// <param name="messageId">Message identifier.</param>
	public void ShowMessage(NoticeMessageId messageId) {
		// The enum member's name is used as the localization key, so renaming a NoticeMessageId
		// member changes which text is looked up.
		lbMessage.text = LocalizationManager.instance.GetLocalizedValue (messageId.ToString());
	}
}
