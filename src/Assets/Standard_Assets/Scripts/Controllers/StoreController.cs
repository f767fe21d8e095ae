/*
 * Opens the store by activating its container. The controller is found on first use.
 */
using UnityEngine;

public class StoreController : MonoBehaviour {
	public GameObject containerGO;

	static StoreController _instance;
	public static StoreController instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<StoreController>();
			}
			return _instance;
		}
	}

	public void display() {
		containerGO.SetActive(true);
	}
}
