using UnityEngine;

/// <summary>
/// Plays rewarded videos and grants their reward. It lives on across scene loads.
/// </summary>
public class AdsManager : MonoBehaviour {
	public static AdsManager instance;

	public enum VIDEO_TYPE {
		CONTINUE,		// Continue the run from the check point
		GET_DIAMOND,	// Diamonds of a shop or free item row
		GET_LIFE		// Lives of a shop or free item row
	}

	private const string rewardedPlacement = "rewardedVideo";

	void Awake () {
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad (gameObject);
		} else if (instance != this) {
			Destroy (gameObject);
		}
	}

	/// <summary>
	/// Shows a rewarded video; the reward is granted only when it was watched.
	/// </summary>
	public void ShowRewardAds (VIDEO_TYPE type) {
		RewardedAds.Show (rewardedPlacement, (bool rewarded) => FinishRewardAds (type, rewarded));
	}

	void FinishRewardAds (VIDEO_TYPE type, bool rewarded) {
		switch (type) {
		case VIDEO_TYPE.CONTINUE:
			if (rewarded) {
				CheckPoint.instance.FinishADS ();
			}
			break;

		case VIDEO_TYPE.GET_DIAMOND:
		case VIDEO_TYPE.GET_LIFE:
			// ShopItemSelection set processId on the shop whose row was clicked. The row's own
			// earn type decides what is credited. The id is cleared even without a reward, so a
			// later video cannot credit it.
			if (PurchaseShop.Instance != null && PurchaseShop.Instance.processId >= 0) {
				if (rewarded) {
					PurchaseShop.Instance.CompletePurchase (PurchaseShop.Instance.processId);
				}
				PurchaseShop.Instance.processId = -1;
			} else if (FreeItemShop.Instance != null && FreeItemShop.Instance.processId >= 0) {
				if (rewarded) {
					FreeItemShop.Instance.CompletePurchase (FreeItemShop.Instance.processId);
				}
				FreeItemShop.Instance.processId = -1;
			}
			break;
		}
	}
}
