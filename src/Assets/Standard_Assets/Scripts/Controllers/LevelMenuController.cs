/*
 * Opens the level menu by activating its container. The controller is found on first use.
 */
using UnityEngine;

public class LevelMenuController : MonoBehaviour {
	public GameObject containerGO;

	static LevelMenuController _instance;
	public static LevelMenuController instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<LevelMenuController>();
			}
			return _instance;
		}
	}

	public void display() {
		containerGO.SetActive(true);
	}
}
