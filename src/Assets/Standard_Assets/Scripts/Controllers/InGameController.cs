/*
 * Turns off a notification widget's label and background, leaving the widget's own enabled state
 * as it is. The controller is found on first use.
 */
using UnityEngine;

public enum NotificationType { DEFAULT, OPPOSITE_DIRECTION }

public class InGameController : MonoBehaviour {
	static InGameController _instance;
	public static InGameController instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<InGameController>();
			}
			return _instance;
		}
	}

	public void disableNotification(NotificationWidget widget) {
		widget.notificationLabel.enabled = false;
		widget.notificationBG.enabled = false;
	}
}
