/*
 * Shows the daily gift popup: a row of gift slots built from GSetting.ListGift and two PlayerData
 * counters, a claim or close button, and a countdown to the next local midnight. Init finds the
 * child objects by path and then calls LoadData. Claim and Update call LoadData again whenever the
 * popup must be redrawn. The claimable slots are those whose index is after DailyGiftReceived and
 * up to DailyGiftUnlocked.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyGift : PopupUI
{
		public static DailyGift instance;
		private Text lbHour;
		private Text lbMinute;
		private Text lbSecond;
		private Button btnClaim;
		private Button btnCloseBox;
		private Transform giftParent;
		private bool isShowClock;
		private double targetClock;
		private int countDown;
		private float timer;

		public void Init ()
		{
				if (instance == null) {
						instance = this;
				}

				lbHour = base.transform.Find ("Window").Find ("2.Timer").Find ("Hour").gameObject.GetComponent<Text> ();
				lbMinute = base.transform.Find ("Window").Find ("2.Timer").Find ("Min").gameObject.GetComponent<Text> ();
				lbSecond = base.transform.Find ("Window").Find ("2.Timer").Find ("Sec").gameObject.GetComponent<Text> ();
				btnClaim = base.transform.Find ("Window").Find ("4.BtnClaim").gameObject.GetComponent<Button> ();
				btnClaim.onClick.AddListener (Claim);
				btnCloseBox = base.transform.Find ("Window").Find ("5.BtnCloseBox").gameObject.GetComponent<Button> ();
				btnCloseBox.onClick.AddListener (BtnCloseBox_Click);
				giftParent = base.transform.Find ("Window").Find ("3.Gift");
				LoadData ();
				ShowPopup ();
		}

		void Update ()
		{
				// The clock drops by one each second. When it reaches zero, LoadData runs and
				// works out the seconds to the next midnight again.
				if (isShowClock) {
						timer += Time.deltaTime;
						if (timer >= 1) {
								timer = 0;
								if (countDown > 0) {
										countDown -= 1;
										ShowCountDown ();
								} else {
										LoadData ();
								}
						}
				}
		}

		void LoadData ()
		{
				// Load gift icon
				for (int i = 0; i < giftParent.childCount; i++) {
						Image background = giftParent.GetChild (i).gameObject.GetComponent<Image> ();
						// Slot state follows the index. For example, with Received = 1 and
						// Unlocked = 3, slots 0 and 1 get bg_gift_3, slots 2 and 3 get bg_gift_2
						// and the tick, and slot 4 onward gets bg_gift_1.
						if (i > PlayerData.Instance.DailyGiftUnlocked) {
								background.sprite = UISupport.Instance.uiAtlas.GetSprite ("bg_gift_1");
						} else if (i <= PlayerData.Instance.DailyGiftReceived) {
								background.sprite = UISupport.Instance.uiAtlas.GetSprite ("bg_gift_3");
						} else {
								background.sprite = UISupport.Instance.uiAtlas.GetSprite ("bg_gift_2");
						}

						Image icon = giftParent.GetChild (i).GetChild (1).gameObject.GetComponent<Image> ();
						Image tick = giftParent.GetChild (i).GetChild (2).gameObject.GetComponent<Image> ();
						// GSetting.ListGift is indexed by slot, so it needs at least as many
						// entries as giftParent has children.
						if (GSetting.ListGift [i].EarnType == GEnum.Currency.LIVE) {
								icon.sprite = UISupport.Instance.uiAtlas.GetSprite ("icon_life");
						} else if (GSetting.ListGift [i].EarnType == GEnum.Currency.DIAMON) {
								icon.sprite = UISupport.Instance.uiAtlas.GetSprite ("gift_diamon");
						}

						if (i > PlayerData.Instance.DailyGiftReceived && i <= PlayerData.Instance.DailyGiftUnlocked) {
								tick.gameObject.SetActive (true);
						} else {
								tick.gameObject.SetActive (false);
						}

						Text number = giftParent.GetChild (i).Find ("3.Number").gameObject.GetComponent<Text> ();
						number.text = ((int)GSetting.ListGift [i].Earn).ToString ();
				}

				// Show button
				if (PlayerData.Instance.DailyGiftReceived == PlayerData.Instance.DailyGiftUnlocked) {
						btnClaim.gameObject.SetActive (false);
						btnCloseBox.gameObject.SetActive (true);
				} else {
						btnClaim.gameObject.SetActive (true);
						btnCloseBox.gameObject.SetActive (false);
				}

				// Show clock
				if (PlayerData.Instance.DailyGiftReceived >= 0 && PlayerData.Instance.DailyGiftReceived < 4) {
						System.DateTime tomorrow = System.DateTime.Today.AddDays (1);
						Debug.Log ("Tomorrow = " + tomorrow);
						targetClock = PlayerData.DTimeToUTime (tomorrow);
						countDown = (int)(targetClock - PlayerData.DTimeToUTime (System.DateTime.Now));
						Debug.Log (countDown);
						isShowClock = true;
				} else {
						isShowClock = false;
				}
		}

		void Claim ()
		{
				if (PlayerData.Instance.DailyGiftReceived < PlayerData.Instance.DailyGiftUnlocked) {
						// Grants each unlocked but unreceived gift in order and raises
						// DailyGiftReceived by one per gift. The loop therefore ends with Received
						// equal to Unlocked, and LoadData then redraws the popup.
						for (int i = PlayerData.Instance.DailyGiftReceived + 1; i <= PlayerData.Instance.DailyGiftUnlocked; i++) {
								if (GSetting.ListGift [i].EarnType == GEnum.Currency.LIVE) {
										// Earn live
										PlayerData.Instance.SetIntValue (PlayerData.LIVE_KEY, PlayerData.Instance.Live + (int)GSetting.ListGift [i].Earn);
								} else if (GSetting.ListGift [i].EarnType == GEnum.Currency.DIAMON) {
										// Earn diamon
										PlayerData.Instance.SetIntValue (PlayerData.DIAMON_KEY, PlayerData.Instance.Diamon + (int)GSetting.ListGift [i].Earn);
								}
								PlayerData.Instance.SetIntValue (PlayerData.DAILY_GIFT_RECEIVED, PlayerData.Instance.DailyGiftReceived + 1);
						}
						LoadData ();
				}
		}

		/// <summary>
		/// Splits countDown into hours, minutes and seconds, each padded to two digits. For
		/// example, 3725 gives h = 1, m = 2, s = 5, shown as 01:02:05.
		/// </summary>
		void ShowCountDown ()
		{
				int h = countDown / 3600;
				int m = (countDown - h * 3600) / 60;
				int s = countDown - h * 3600 - m * 60;
				if (h < 10) {
						lbHour.text = "0" + h.ToString ();
				} else {
						lbHour.text = h.ToString ();
				}

				if (m < 10) {
						lbMinute.text = "0" + m.ToString ();
				} else {
						lbMinute.text = m.ToString ();
				}

				if (s < 10) {
						lbSecond.text = "0" + s.ToString ();
				} else {
						lbSecond.text = s.ToString ();
				}
		}

		void BtnClaim_Click ()
		{

		}

		void BtnCloseBox_Click ()
		{
				Close ();
		}
}
