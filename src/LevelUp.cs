/*
 * Shows the level-complete screen. It merges this run's score and stars into the saved song
 * record, fills the labels, animates three stars, and offers home, next and share buttons. Start
 * looks up the UI under window after the inherited SettingWindow and wires the buttons, so Init
 * depends on Start having run. Next moves on only to an unlocked level, and only with a life or
 * before Infinite24hLive.
 */
using Stores;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LevelUp : SettingUI {
	public static LevelUp Instance;

	//--Text
	private Text songName;
	private Text score;
	private Text bestScore;

	//--Images
	private Transform stars;

	//--Buttons
	private Button btnHome;
	private Button btnNext;
	private Button btnShare;

	void Awake () {
		if (Instance == null) {
			Instance = this;
		}
	}

	// Use this for initialization
	void Start () {
		//--
		SettingWindow ();

		//--Get UIs
		songName = window.Find ("1.SongName").gameObject.GetComponent<Text> ();
		stars = window.Find ("2.Stars");
		score = window.Find ("3.Score").gameObject.GetComponent<Text> ();
		bestScore = window.Find ("4.BestScore").Find ("Value").gameObject.GetComponent<Text> ();

		btnHome = window.Find ("6.Button").Find ("0.BtnHome").gameObject.GetComponent<Button> ();
		btnNext = window.Find ("6.Button").Find ("1.BtnNext").gameObject.GetComponent<Button> ();
		btnShare = window.Find ("6.Button").Find ("2.BtnShare").gameObject.GetComponent<Button> ();

		//--Add Listener
		btnHome.onClick.AddListener (BtnHome_Click);
		btnNext.onClick.AddListener (BtnNext_Click);
		btnShare.onClick.AddListener (BtnShare_Click);
	}

	/// <summary>
	/// Init this instance.
	/// </summary>
	public void Init() {
		window.gameObject.SetActive (true);

		// Keeps the higher of saved and current values for score and stars on their own, then
		// saves both. The label below reads the stored best back after this save.
		int best = PlayerData.Instance.GetSongBestScore (GSetting.SelectedLevel);
		int beststar = PlayerData.Instance.GetSongStar (GSetting.SelectedLevel);

		if (GameController.Instance.scores > best) {
			best = GameController.Instance.scores;
		}

		if (GameController.Instance.stars > beststar) {
			beststar = GameController.Instance.stars;
		}

		PlayerData.Instance.SetSongScore (GSetting.SelectedLevel, beststar, best);

		songName.text = GSetting.ListSong [GSetting.SelectedLevel].Name;
		score.text = GameController.Instance.scores.ToString ();
		bestScore.text = "Best : " + PlayerData.Instance.GetSongBestScore (GSetting.SelectedLevel).ToString ();

		SetStar(GameController.Instance.stars);

		ShowUI ();
	}

	/// <summary>
	/// Btns the menu click.
	/// </summary>
	private void BtnHome_Click() {
		UISupport.Instance.LoadLevel ("Home");
	}

	/// <summary>
	/// Btns the next click.
	/// </summary>
	private void BtnNext_Click() {
		// The next level is the index after SelectedLevel and must be listed in UnlockedLevel;
		// otherwise the MUST_UNLOCK notice is shown and nothing else changes.
		int temp = GSetting.SelectedLevel + 1;
		if (PlayerData.Instance.UnlockedLevel.Contains (temp)) {
			double currTime = PlayerData.DTimeToUTime (System.DateTime.Now);
			// Passes with at least one life, or while the current time is before Infinite24hLive.
			// A life is taken only when that time is already past.
			if (PlayerData.Instance.Live >= 1 || currTime < PlayerData.Instance.Infinite24hLive) {
				if (currTime > PlayerData.Instance.Infinite24hLive) {
					PlayerData.Instance.SetIntValue ("PlayerLive", (PlayerData.Instance.Live - 1));
				}
				
				// Writes the new level and resets the background and road style ids to 1 in
				// GSetting before UISupport.Play is called.
				GSetting.SelectedLevel = temp;
				GSetting.BackgroundId = 1;
				GSetting.RoadStyleId = 1;
				UISupport.Instance.Play ();
			} else {
				UISupport.Instance.ShowNoticeMessage (NoticeMessageId.NOT_ENOUGH_LIFE);
			}
		} else {
			UISupport.Instance.ShowNoticeMessage (NoticeMessageId.MUST_UNLOCK);
		}
	}

	/// <summary>
	/// Btns the share click.
	/// </summary>
	private void BtnShare_Click() {
		UISupport.Instance.ShareScreenShot ();
	}

	/// <summary>
	/// Sets the star.
	/// </summary>
	/// <param name="starNumber">Star number.</param>
	private void SetStar(int starNumber) {
		// Grows the three stars after delays of 1, 1.5 and 2 seconds, to scale 1 for the first and
		// 0.7 for the others. Stars below starNumber show their back and the star_bg_levelup
		// sprite; the rest use star_bg_empty.
		for (int i = 0; i < 3; i++) {
			Transform star = stars.GetChild (i);
			float maxScale = 1;
			if (i != 0) {
				maxScale = 0.7f;
			}

			StartCoroutine (_ScaleStar (1 + i * 0.5f, 0.5f, star, maxScale));

			GameObject back = star.GetChild (0).gameObject;
			Image backImage = star.GetChild (1).gameObject.GetComponent<Image> ();

			if (i < starNumber) {
				back.SetActive (true);
				backImage.sprite = UISupport.Instance.uiAtlas.GetSprite ("star_bg_levelup");
			} else {
				back.SetActive (false);
				backImage.sprite = UISupport.Instance.uiAtlas.GetSprite ("star_bg_empty");
			}
		}
	}

	IEnumerator _ScaleStar(float delay, float timer, Transform star, float maxScale) {
		star.localScale = Vector3.zero;

		yield return new WaitForSeconds (delay);

		if (timer > 0) {
			float t = 0;
			// Fixes the per-frame step once, so a 0.5 s timer at about 0.0167 s per frame takes
			// around 30 frames. The closing assignment sets exactly maxScale.
			float delta = Time.smoothDeltaTime/timer;
			while (t < 1) {
				t += delta;
				float scale = Mathf.Lerp (0, maxScale, t);
				star.localScale = new Vector3 (scale, scale, scale);
				yield return null;
			}
		}
		star.localScale = new Vector3 (maxScale, maxScale, maxScale);
	}
}
