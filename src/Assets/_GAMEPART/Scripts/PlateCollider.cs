/*
 * Turns a mouse click on this collider into the static plateClicked event.
 */
using UnityEngine;

public class PlateCollider : MonoBehaviour {
	public static event System.Action plateClicked;

	void OnMouseDown() {
		if (plateClicked != null) {
			plateClicked();
		}
	}
}
