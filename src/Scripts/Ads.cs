/*
 * Shows a rewarded ad when one is available and, once the display listener reports a completed
 * view, grants the reward chosen by the most recent ShowRewardedAd call: either a revive or level
 * skip from the revive screen, or gems from the shop.
 */
using Heyzap;
using UnityEngine.Analytics;

public enum adType {
	revive,
	getGems
}

public static class Ads {

	static adType currentAdType;

	public static bool IsHeyzapAdAvailable () {
		return HZIncentivizedAd.IsAvailable ();
	}

	public static void ShowRewardedAd (adType type) {
		if (!IsHeyzapAdAvailable ())
			return;
		// Only the latest type is kept, so the callback rewards whatever was asked for last.
		currentAdType = type;
		HZIncentivizedAd.SetDisplayListener (OnAdDisplay);
		HZIncentivizedAd.Show ();
	}

	static void OnAdDisplay (string state, string tag) {
		// Any other display state grants nothing.
		if (state != "incentivized_result_complete")
			return;
		switch (currentAdType) {
		case adType.revive:
			AnalyticsEvent.AdComplete (true, null, null, null);
			ReviveScreen screen = The.gameUI.reviveScreen;
			if (screen.type == ReviveScreen.Type.SkipLevel) {
				screen.Close (false);
				The.gameLogic.GotoNextLevel (0.5f);
			} else {
				The.gameLogic.Revive ();
				screen.Close (true);
			}
			break;
		case adType.getGems:
			The.gameUI.shopMenu.AddAdGems ();
			break;
		}
	}
}
