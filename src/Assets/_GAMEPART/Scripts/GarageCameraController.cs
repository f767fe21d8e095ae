/*
 * Moves the garage camera to one of its fixed views. The view is chosen by indexing views with the
 * CameraType value, and a Go tween moves there over 0.5 s with circular easing in and out.
 */
using UnityEngine;

public enum CameraType { GARAGE, PLATE, TIRE }

public class GarageCameraController : MonoBehaviour {
	public Transform[] views;

	static GarageCameraController _instance;
	public static GarageCameraController instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<GarageCameraController>();
			}
			return _instance;
		}
	}

	public void setCameraType(CameraType type) {
		Go.to(transform, 0.5f, new GoTweenConfig().position(views[(int)type].position).setEaseType(GoEaseType.CircInOut));
	}
}
