/*
 * Shows a popup that counts down while the player chooses to continue, either by spending diamonds
 * or by watching a rewarded ad. If the count reaches zero in the Game scene, the popup closes,
 * play stops and the game-over screen opens. Init must run first, because it fills the label and
 * button fields that Update and the click handlers use.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheckPoint : PopupUI
{
		public static CheckPoint instance;
		private Text countDown;
		private float timer;
		private Button btnDiamon;
		private Button btnAds;
		private bool startADS;
		private int countTime = 5;

		public void Init ()
		{
				if (instance == null) {
						instance = this;
				}

				btnClose.gameObject.SetActive (false);
				timer = 0;
				countTime = GSetting.CheckPointCountDownTime;
				countDown = window.Find ("2.LbCountDown").gameObject.GetComponent<Text> ();
				countDown.text = countTime.ToString ();
				btnDiamon = window.Find ("3.BtnDiamon").gameObject.GetComponent<Button> ();
				btnAds = window.Find ("4.BtnAds").gameObject.GetComponent<Button> ();
				// Listeners are removed before they are added, so calling Init again does not
				// register each handler twice.
				btnDiamon.onClick.RemoveListener (BtnDiamon_Click);
				btnAds.onClick.RemoveListener (BtnAds_Click);
				btnDiamon.onClick.AddListener (BtnDiamon_Click);
				btnAds.onClick.AddListener (BtnAds_Click);
				btnDiamon.transform.Find ("Value").gameObject.GetComponent<Text> ().text = "-" + RemoteVariables.ContinueDiamons.ToString ();
				ShowPopup ();
		}

		void Update ()
		{
				// The countdown only ticks while it is above zero, so the timeout branch runs
				// once. timer gathers frame time and takes off one whole second at a time; for
				// example, 5 becomes 4 after one second.
				if (countTime > 0) {
						timer += Time.deltaTime;
						if (timer >= 1) {
								timer = 0;
								countTime--;
								countDown.text = countTime.ToString ();
								if (countTime == 0 && Application.loadedLevelName == "Game") {
										Close ();
										GameController.Instance.isPlaying = false;
										GameOver.Instance.Init ();
								}
						}
				}
		}

		void BtnDiamon_Click ()
		{
				if (PlayerData.Instance.Diamon >= RemoteVariables.ContinueDiamons) {
						timer = 0;
						countTime = GSetting.CheckPointCountDownTime;
						Close ();
						PlayerData.Instance.SetIntValue (PlayerData.DIAMON_KEY, PlayerData.Instance.Diamon - RemoteVariables.ContinueDiamons);
						GameController.Instance.BtnContinue_Click ();
				} else {
						UISupport.Instance.ShowNoticeMessage (NoticeMessageId.NOT_ENOUGH_DIAMON);
				}
		}

		void BtnAds_Click ()
		{
				timer = 0;
				countTime = GSetting.CheckPointCountDownTime;
				AdsManager.instance.ShowRewardAds (AdsManager.VIDEO_TYPE.CONTINUE);
		}

		public void FinishADS ()
		{
				Close ();
				GameController.Instance.BtnContinue_Click ();
		}
}
