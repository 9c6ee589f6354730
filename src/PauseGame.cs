using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PauseGame : PopupUI {
	public static PauseGame instance;

	//--Buttons
	private Button btnResume;
	private Button btnExit;

	/// <summary>
	/// Init this instance.
	/// </summary>
	public void Init() {
		if (instance == null) {
			instance = this;
		}

		//--Get Buttons
		btnResume = window.Find ("1.BtnResume").gameObject.GetComponent<Button> ();
		btnExit = window.Find ("2.BtnExit").gameObject.GetComponent<Button> ();

		//--Add Listener
		btnResume.onClick.RemoveListener (BtnResume_Click);
		btnExit.onClick.RemoveListener (BtnExit_Click);
		btnResume.onClick.AddListener (BtnResume_Click);
		btnExit.onClick.AddListener (BtnExit_Click);

		ShowPopup ();
	}

	/// <summary>
	/// Btns the resume click.
	/// </summary>
	private void BtnResume_Click() {
		// Close starts the hide coroutine on this object before Resume runs, so the popup animates
		// out while play resumes.
		Close ();
		UISupport.Instance.Resume ();
	}

	/// <summary>
	/// Btns the exit click.
	/// </summary>
	private void BtnExit_Click() {
		Close ();
		// The scene load is requested right after Close, so the hide animation may not finish
		// before the scene changes.
		UISupport.Instance.LoadLevel ("Home");
	}
}
