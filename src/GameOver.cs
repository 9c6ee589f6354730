/*
 * Shows the end-of-run screen. It merges this run's score and stars from GameController into the
 * saved song record, fills the labels, animates three stars, and offers home, replay and share
 * buttons. Start looks up the UI under window after the inherited SettingWindow and wires the
 * buttons, so Init relies on Start having run. Replay spends a life unless the current time is
 * still before PlayerData.Infinite24hLive.
 */
using Stores;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameOver : SettingUI {
	public static GameOver Instance;

	//--Text
	private Text songName;
	private Text score;
	private Text bestScore;

	//--Images
	private Transform stars;

	//--Buttons
	private Button btnHome;
	private Button btnReplay;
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
		btnReplay = window.Find ("6.Button").Find ("1.BtnReplay").gameObject.GetComponent<Button> ();
		btnShare = window.Find ("6.Button").Find ("2.BtnShare").gameObject.GetComponent<Button> ();

		//--Add Listener
		btnHome.onClick.AddListener (BtnHome_Click);
		btnReplay.onClick.AddListener (BtnReplay_Click);
		btnShare.onClick.AddListener (BtnShare_Click);
	}

	/// <summary>
	/// Init this instance.
	/// </summary>
	public void Init() {
		window.gameObject.SetActive (true);

		int best = PlayerData.Instance.GetSongBestScore (GSetting.SelectedLevel);
		int beststar = PlayerData.Instance.GetSongStar (GSetting.SelectedLevel);

		// Raises the saved best score and best star count separately to this run's values. A run
		// with 3 stars and 700 points, against a saved 2 stars and 900 points, stores 3 stars and
		// 900.
		if (GameController.Instance.scores > best) {
			best = GameController.Instance.scores;
		}

		if (GameController.Instance.stars > beststar) {
			beststar = GameController.Instance.stars;
		}

		PlayerData.Instance.SetSongScore (GSetting.SelectedLevel, beststar, best);

		songName.text = GSetting.ListSong [GSetting.SelectedLevel].Name;
		score.text = GameController.Instance.scores.ToString ();
		// Reads back from PlayerData after the save above, so the label shows the merged best.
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
	/// Btns the play again click.
	/// </summary>
	private void BtnReplay_Click() {
		double currTime = PlayerData.DTimeToUTime (System.DateTime.Now);
		// Allows replay with at least one life, or while the current time is before
		// Infinite24hLive. A life is taken only once that time has passed.
		if (PlayerData.Instance.Live >= 1 || currTime < PlayerData.Instance.Infinite24hLive) {
			if (currTime > PlayerData.Instance.Infinite24hLive) {
				PlayerData.Instance.SetIntValue ("PlayerLive", (PlayerData.Instance.Live - 1));
			}

			GameController.Instance.BtnPlayAgain_Click ();
			BtnClose_Click ();
		} else {
			UISupport.Instance.ShowNoticeMessage (NoticeMessageId.NOT_ENOUGH_LIFE);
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
		// Animates all three star children. Star 0 grows to scale 1 and the others to 0.7,
		// starting after 1, 1.5 and 2 seconds. The first starNumber stars get their back shown and
		// the filled sprite.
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
				backImage.sprite = UISupport.Instance.uiAtlas.GetSprite ("star_bg_gameover");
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
			// The step is fixed from smoothDeltaTime at the start, so the growth takes about
			// timer/smoothDeltaTime frames, e.g. 0.5/0.0167 ≈ 30. The final assignment lands
			// exactly on maxScale, even when timer is zero or less.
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
