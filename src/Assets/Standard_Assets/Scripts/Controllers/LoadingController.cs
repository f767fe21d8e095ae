/*
 * Shows or hides the loading screen's container on the scene's LoadingController, looked up on
 * each call.
 */
using UnityEngine;

public class LoadingController : MonoBehaviour {
	public GameObject containerGO;

	public static void display() {
		FindObjectOfType<LoadingController>().containerGO.SetActive(true);
	}

	public static void hide() {
		FindObjectOfType<LoadingController>().containerGO.SetActive(false);
	}
}
