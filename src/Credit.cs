using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Credit tools.
/// </summary>
public class Credit : SettingUI {
	public static Credit Instance;	//Instance

	void Awake () {
		if (Instance == null) {
			Instance = this;
		}
	}

	void Start () {
		SettingWindow ();
	}

	/// <summary>
	/// Init UI information.
	/// </summary>
	public void Init () {
		// The window is activated before ShowUI so it is visible when the show transition runs.
		window.gameObject.SetActive (true);

		ShowUI ();
	}
}
