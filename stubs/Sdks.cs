// Stand-in for the game's SDKs (Heyzap ads, GameAnalytics, Unity Analytics standard events, iOS taptic feedback); not the vendors' code.
using System.Collections.Generic;

namespace Heyzap {

	// No ad network here: an ad is available only after a test's own MakeAvailableForTest ().
	public class HZIncentivizedAd {
		public delegate void AdDisplayListener (string state, string tag);
		internal static int available;
		static AdDisplayListener listener;

		public static void Fetch () { }
		public static bool IsAvailable () => available > 0;
		public static void SetDisplayListener (AdDisplayListener listener) { HZIncentivizedAd.listener = listener; }
		public static void Show () {
			if (available <= 0) {
				listener?.Invoke ("failed", "default");
				return;
			}
			available--;
			listener?.Invoke ("show", "default");
			listener?.Invoke ("incentivized_result_complete", "default");
			listener?.Invoke ("hide", "default");
		}
		public static void MakeAvailableForTest () { available++; }
	}
}

namespace GameAnalyticsSDK {

	public enum GAProgressionStatus { Complete = 2 }

	public class GameAnalytics {
		/// <summary>
		/// Sends nothing in this stub, where the real SDK records a progression event.
		/// </summary>
		public static void NewProgressionEvent (GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03) { }
	}
}

namespace UnityEngine.Analytics {

	public enum AnalyticsResult { Ok }

	public static class AnalyticsEvent {
		/// <summary>
		/// Each event returns Ok without sending anything in this stub, unlike Unity Analytics,
		/// which sends the event.
		/// </summary>
		public static AnalyticsResult AdComplete (bool rewarded, string network = null, string placementId = null, IDictionary<string, object> eventData = null) => AnalyticsResult.Ok;
		public static AnalyticsResult AdOffer (bool rewarded, string network = null, string placementId = null, IDictionary<string, object> eventData = null) => AnalyticsResult.Ok;
		public static AnalyticsResult LevelSkip (int levelIndex, IDictionary<string, object> eventData = null) => AnalyticsResult.Ok;
	}
}

public class IosTapticFeedback {
	public enum NotificationFeedback { Success = 0, Error = 2 }
	public enum ImpactFeedback { }
	public static void Notification (NotificationFeedback type) { }
	public static void Impact (ImpactFeedback type) { }
}
