/// <summary> Haptic feedback through the device's taptic engine. </summary>
public static class Vibration {

	public static void Impact (int strength, bool force) {
		IosTapticFeedback.Impact ((IosTapticFeedback.ImpactFeedback)strength);
	}

	public static void Notification (IosTapticFeedback.NotificationFeedback feedback) {
		IosTapticFeedback.Notification (feedback);
	}
}
