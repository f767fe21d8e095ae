/*
 * Turns the shared backgrounds on and off and shows the coin balance. Each Update compares the
 * saved coins to the target. On a change it starts a new count from the amount now shown, and the
 * label counts there over coinChangeAnimationDuration seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class SharedMenusController : MonoBehaviour {
	public GameObject miniGameBG;
	public GameObject centerBG;
	public Text coinLabel;
	public bool signInActive;

	// How long the coin label counts to a new amount.
	public static float coinChangeAnimationDuration = 1;
	int shownCoins;
	int fromCoins;
	int toCoins;
	float changeStartTime;

	static SharedMenusController _instance;
	public static SharedMenusController instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<SharedMenusController>();
			}
			return _instance;
		}
	}

	void Start() {
		shownCoins = fromCoins = toCoins = DataController.instance.coins;
		coinLabel.text = shownCoins.ToString("N0");
	}

	void Update() {
		if (DataController.instance.coins != toCoins) {
			// Counting resumes from the value on screen, so a second change midway does not jump
			// back.
			fromCoins = shownCoins;
			toCoins = DataController.instance.coins;
			changeStartTime = Time.time;
		}
		// Lerp clamps its fraction to 0..1. Going from 5000 to 4000, the label shows 4500 after
		// half a second and 4000 from one second on.
		shownCoins = (int)Mathf.Lerp(fromCoins, toCoins, (Time.time - changeStartTime) / coinChangeAnimationDuration);
		coinLabel.text = shownCoins.ToString("N0");
	}

	public void displayMiniGameBG() {
		miniGameBG.SetActive(true);
	}

	public void hideMiniGameBG() {
		miniGameBG.SetActive(false);
	}

	public void displayCenterBG() {
		centerBG.SetActive(true);
	}

	public void hideCenterBG() {
		centerBG.SetActive(false);
	}
}
