using System.Collections;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.SceneManagement;

/// <summary>
/// One per Home and Game scene: the sprite atlases, the scene's popups, the loading cover, scene
/// changes, pause and resume of the run, and sharing a screenshot.
/// </summary>
public class UISupport : MonoBehaviour {
	/// <summary>
	/// Set in Awake, so it is always the current scene's UISupport.
	/// </summary>
	public static UISupport Instance;

	//--Atlases
	public SpriteAtlas uiAtlas;			// Sprites of the UI
	public SpriteAtlas objectAtlas;		// Sprites of roads, items and backgrounds
	public SpriteAtlas characterAtlas;	// Sprites of the runner

	//--Objects
	public Transform popupParent;		// Parent of the "Background" and of the popups, each named as its class
	public GameObject loadingCover;		// Shown while a scene or a level's files load

	//--Window positions, off-screen, where SettingUI parks a window before it slides in
	public static Vector3 topPos = new Vector3 (0f, 1500f, 0f);
	public static Vector3 bottomPos = new Vector3 (0f, -1500f, 0f);
	public static Vector3 leftPos = new Vector3 (-1000f, 0f, 0f);
	public static Vector3 rightPos = new Vector3 (1000f, 0f, 0f);

	private const string screenShotName = "ScreenShot.png";

	private bool isPaused;
	private float pauseTime;

	void Awake () {
		Instance = this;
	}

	/// <summary>
	/// Makes a color from 0-255 channels, e.g. (255, 255, 255, 255) is opaque white.
	/// </summary>
	public Color GetRGBColor (float r, float g, float b, float a) {
		return new Color (r / 255f, g / 255f, b / 255f, a / 255f);
	}

	/// <summary>
	/// Destroys every object with the tag.
	/// </summary>
	public void DestroyGOByTag (string tag) {
		GameObject[] gos = GameObject.FindGameObjectsWithTag (tag);
		for (int i = 0; i < gos.Length; i++) {
			Destroy (gos [i]);
		}
	}

	/// <summary>
	/// After delay seconds, shows the popup named name and calls its Init.
	/// </summary>
	public void ShowPopup (string name, float delay) {
		StartCoroutine (_ShowPopup (name, delay));
	}

	IEnumerator _ShowPopup (string name, float delay) {
		// With no delay the popup opens at once, within the caller's frame.
		if (delay > 0) {
			yield return new WaitForSeconds (delay);
		}

		InitPopup (name);
	}

	/// <summary>
	/// Activates the popup first, so its OnEnable finds the Window before Init uses it.
	/// </summary>
	private GameObject InitPopup (string name) {
		GameObject popup = popupParent.Find (name).gameObject;
		popup.SetActive (true);

		switch (name) {
		case "DailyGift":
			popup.GetComponent<DailyGift> ().Init ();
			break;
		case "MultiLanguage":
			popup.GetComponent<MultiLanguage> ().Init ();
			break;
		case "CheckPoint":
			popup.GetComponent<CheckPoint> ().Init ();
			break;
		case "NoticeMessage":
			popup.GetComponent<NoticeMessage> ().Init ();
			break;
		case "PauseGame":
			popup.GetComponent<PauseGame> ().Init ();
			break;
		}

		return popup;
	}

	/// <summary>
	/// Shows the NoticeMessage popup with the text of messageId.
	/// </summary>
	public void ShowNoticeMessage (NoticeMessageId messageId) {
		InitPopup ("NoticeMessage").GetComponent<NoticeMessage> ().ShowMessage (messageId);
	}

	/// <summary>
	/// Prepares the files of the selected level; FileDownloader calls LoadResourceDone when they
	/// are ready.
	/// </summary>
	public void Play () {
		loadingCover.SetActive (true);
		FileDownloader.Instance.PrepareData (GSetting.SelectedLevel);
	}

	/// <summary>
	/// The level's files are ready, so the Game scene loads.
	/// </summary>
	public void LoadResourceDone () {
		LoadLevel ("Game");
	}

	/// <summary>
	/// Covers the screen and loads the scene. The next scene hides its own cover with
	/// LoadLevelDone.
	/// </summary>
	public void LoadLevel (string name) {
		loadingCover.SetActive (true);
		SceneManager.LoadScene (name);
	}

	/// <summary>
	/// Hides the loading cover.
	/// </summary>
	public void LoadLevelDone () {
		loadingCover.SetActive (false);
	}

	/// <summary>
	/// Stops the run and its music, then shows the PauseGame popup. Only a running game is
	/// stopped, so Resume never starts a run that was not playing.
	/// </summary>
	public void Pause () {
		if (GameController.Instance != null && GameController.Instance.isPlaying) {
			// The runners stand still while isPlaying is false.
			GameController.Instance.isPlaying = false;
			SuperpoweredSDK.Instance.PauseMusic ();
			pauseTime = Time.time;
			isPaused = true;
		}

		InitPopup ("PauseGame");
	}

	/// <summary>
	/// Continues the run and its music where Pause stopped them.
	/// </summary>
	public void Resume () {
		if (isPaused) {
			isPaused = false;
			// The run's clock skips the paused time, keeping the checkpoint time on the same clock.
			float pausedTime = Time.time - pauseTime;
			GameController.Instance.startTime += pausedTime;
			GameController.Instance.lastDoneRoadGameTime += pausedTime;
			GameController.Instance.isPlaying = true;
			SuperpoweredSDK.Instance.PlayMusic ();
		}
	}

	/// <summary>
	/// Saves a screenshot in the save folder and hands it to the phone's share sheet.
	/// </summary>
	public void ShareScreenShot () {
		// On the phone a relative name lands in the save folder.
		ScreenCapture.CaptureScreenshot (screenShotName);
		string path = Application.persistentDataPath + "/" + screenShotName;

		AndroidJavaClass unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
		AndroidJavaObject intent = new AndroidJavaObject ("android.content.Intent");
		intent.Call<AndroidJavaObject> ("setAction", "android.intent.action.SEND");
		intent.Call<AndroidJavaObject> ("setType", "image/png");
		intent.Call<AndroidJavaObject> ("putExtra", "android.intent.extra.STREAM", path);
		currentActivity.Call ("startActivity", intent);
	}
}
