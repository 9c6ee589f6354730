using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

/// <summary>
/// Base for animated popups. It expects a child "Window" holding an Image and a "0.BtnClose"
/// button, and a sibling "Background" under the parent.
/// </summary>
public class PopupUI : MonoBehaviour {
	public PopUpAnimate animate;	// Animation of popup

	//-----
	public Transform window;		// Window of popup
	public Image bg;				// Background button of popup
	public Button btnClose;			// Button close of popup
	//-----

	public bool destroyOnClose;

	private GameObject blackBackground;
	private float moveY = 820f;	// A offset value when using move animation

	/// <summary>
	/// Lookups run on every enable. The Close listener is removed before it is added, so a popup
	/// that is disabled and re-enabled keeps one.
	/// </summary>
	void OnEnable() {
		window = transform.Find ("Window");
		bg = window.gameObject.GetComponent<Image> ();

		btnClose = window.Find ("0.BtnClose").gameObject.GetComponent<Button> ();
		btnClose.onClick.RemoveListener (Close);
		btnClose.onClick.AddListener (Close);
	}

	/// <summary>
	/// Shows the popup.
	/// </summary>
	public void ShowPopup() {
		// Find returns null when no "Background" sibling exists, and then .gameObject throws
		// before the check below is reached.
		blackBackground = transform.parent.Find ("Background").gameObject;
		if (blackBackground) {
			blackBackground.SetActive (true);
		}

		StartCoroutine (_ShowPopup ());
	}

	/// <summary>
	/// _s the show popup.
	/// </summary>
	/// <returns>The show popup.</returns>
	IEnumerator _ShowPopup() {
		Transform window = transform.Find ("Window");
		if (animate == PopUpAnimate.MoveToX) {
			if (window != null) {
				// Alpha is forced to 0 first so the cross-fade always starts from transparent. The
				// other branch fades from whatever alpha is left.
				bg.canvasRenderer.SetAlpha (0);
				bg.CrossFadeAlpha (1, 0.3f, false);

				Vector3 tempPos = window.transform.localPosition;
				// The window starts moveY (820) units above its rest position and eases down to
				// local y 0 over 0.3 s.
				tempPos.y = moveY;
				window.transform.localPosition = tempPos;
				iTween.MoveTo (window.gameObject, iTween.Hash ("y", 0, "time", 0.3f, "delay", 0f, "easetype", "easeOutExpo", "islocal", true));
			} else {
				Vector3 tempPos = gameObject.transform.localPosition;
				tempPos.y = moveY;
				gameObject.transform.localPosition = tempPos;
				iTween.MoveTo(gameObject, iTween.Hash("y", 0, "time", 0.3f, "delay", 0f, "easetype", "easeOutExpo", "islocal", true));
			}
		} else{
			if (window != null) {
				window.gameObject.SetActive (true);
			}
			bg.CrossFadeAlpha (1, 0.3f, false);

			yield return new WaitForSeconds (0.3f);
		}

		yield return null;
	}

	/// <summary>
	/// Close this instance.
	/// </summary>
	public void Close() {
		SoundManager.instance.PlayImpactExtend ();
		StartCoroutine (HidePopup ());

		// The background is hidden at once, while the popup itself disappears only after the 0.3 s
		// hide coroutine.
		if (blackBackground) {
			blackBackground.SetActive (false);
		}
	}

	/// <summary>
	/// _s the hide popup.
	/// </summary>
	/// <returns>The hide popup.</returns>
	public IEnumerator HidePopup() {
		Transform window = transform.Find ("Window");
		if (animate == PopUpAnimate.MoveToX) {
			if (window != null) {
				bg.CrossFadeAlpha (0, 0.3f, false);
				iTween.MoveTo (window.gameObject, iTween.Hash ("y", moveY, "time", 0.3f, "delay", 0f, "easetype", "easeInExpo", "islocal", true));

				yield return new WaitForSeconds (0.3f);
			} else {
				iTween.MoveTo (gameObject, iTween.Hash ("y", moveY, "time", 0.3f, "delay", 0f, "easetype", "easeInExpo", "islocal", true));

				yield return new WaitForSeconds (0.3f);
			}

		} else {
			if (window != null) {
				// In the non-move mode the window vanishes instantly, and only the background
				// image fades. Showing the popup again activates the window.
				window.gameObject.SetActive (false);
			}
			bg.CrossFadeAlpha (0, 0.3f, false);

			yield return new WaitForSeconds (0.3f);
		}

		// Either destroyed or just deactivated. Deactivation keeps the object and its listeners
		// for reuse.
		if (destroyOnClose) {
			Destroy (gameObject);
		} else {
			gameObject.SetActive (false);
		}
	}
}
