/*
 * Shows an in-game notification, holds it, fades it out, then returns it to InGameController and
 * disables itself. Prepare re-enables it for reuse.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotificationWidget : MonoBehaviour {
	public NotificationType notificationType;
	public Text notificationLabel;
	public Image notificationBG;
	public Image widget;
	private float dissappearTime;
	private bool isDissapearing;
	private float dissappearDuration = 0.5f;
	private float activeDuration = 2;
	private Color transparentColor = new Color(1, 1, 1, 0);


	public void Prepare(NotificationType newType, string text)
	{
		notificationType = newType;
		notificationLabel.text = text;
		
		notificationLabel.enabled = true;
		notificationBG.enabled = true;
		
		// OPPOSITE_DIRECTION starts fading at once; other types stay visible for activeDuration
		// first. For example, Prepare at t = 10 fades from 12 to 12.5.
		if (newType == NotificationType.OPPOSITE_DIRECTION) {
			dissappearTime = Time.time;
		} else {
			dissappearTime = Time.time + activeDuration;
		}
		isDissapearing = false;
		enabled = true;
		
		widget.color = Color.white;
	}
	void Start () 
	{
	}

	void Update () 
	{
		if (dissappearTime < Time.time) {
			isDissapearing  = true;
			widget.color = Color.Lerp(Color.white, transparentColor, (Time.time - dissappearTime) / dissappearDuration );
			
		}
		
		if (isDissapearing) {
			// Disabling the component stops Update until the next Prepare.
			if (Time.time > dissappearTime+dissappearDuration) {
				InGameController.instance.disableNotification(this);
				isDissapearing = false;
				enabled = false;
			}
		}
	}








}
