/*
 * Each value is read from or written to PlayerPrefs directly, with nothing cached, so a key never
 * set reads as 0 or an empty string. The single instance is created on first use. Garage item and
 * car keys start with the car model.
 */
using UnityEngine;

// The player's saved values, kept in PlayerPrefs.
public class DataController {
	/// <summary>
	/// Raised after every tickets write, even one that leaves the amount unchanged.
	/// </summary>
	public static event System.Action ticketsChanged;

	static DataController _instance;
	public static DataController instance {
		get {
			if (_instance == null) {
				_instance = new DataController();
			}
			return _instance;
		}
	}

	public int coins {
		get { return PlayerPrefs.GetInt("coins"); }
		set { PlayerPrefs.SetInt("coins", value); }
	}

	public void removeCoins(int amount) {
		coins -= amount;
	}

	public int tickets {
		get { return PlayerPrefs.GetInt("tickets"); }
		set {
			PlayerPrefs.SetInt("tickets", value);
			if (ticketsChanged != null) {
				ticketsChanged();
			}
		}
	}

	public int lastSelectedCarIndex {
		get { return PlayerPrefs.GetInt("lastSelectedCarIndex"); }
		set { PlayerPrefs.SetInt("lastSelectedCarIndex", value); }
	}

	public int launchCount {
		get { return PlayerPrefs.GetInt("launchCount"); }
		set { PlayerPrefs.SetInt("launchCount", value); }
	}

	public int featureUsageShareCar {
		get { return PlayerPrefs.GetInt("featureUsageShareCar"); }
		set { PlayerPrefs.SetInt("featureUsageShareCar", value); }
	}

	public int highscoreForOneWay {
		get { return PlayerPrefs.GetInt("highscoreForOneWay"); }
		set { PlayerPrefs.SetInt("highscoreForOneWay", value); }
	}

	public int highscoreForTwoWay {
		get { return PlayerPrefs.GetInt("highscoreForTwoWay"); }
		set { PlayerPrefs.SetInt("highscoreForTwoWay", value); }
	}

	public int highscoreForTimeAttack {
		get { return PlayerPrefs.GetInt("highscoreForTimeAttack"); }
		set { PlayerPrefs.SetInt("highscoreForTimeAttack", value); }
	}

	public bool isGarageItemPurchased(string model, GarageItem item) {
		// A key such as "Cobra_CarDecal1" for the decal at index 1. Items priced 0 count as bought
		// with no key.
		return item.price == 0 || PlayerPrefs.GetInt(model + "_" + item.GetType().Name + item.index) == 1;
	}

	public void setGarageItemPurchased(string model, GarageItem item) {
		PlayerPrefs.SetInt(model + "_" + item.GetType().Name + item.index, 1);
	}

	public bool isCarPurchased(string model) {
		return PlayerPrefs.GetInt(model + "_purchased") == 1;
	}

	public void setCarPurchased(string model, bool purchased) {
		PlayerPrefs.SetInt(model + "_purchased", purchased ? 1 : 0);
	}

	public void setLastSelectedTiresForCar(string model, int index) {
		CarData car = ApplicationController.getCarWithModel(model);
		// Goes through CarData.lastSelectedTire, which saves the tire's index under
		// "<model>_tire".
		car.lastSelectedTire = car.availableTires[index];
	}

	// Hours left of the car's test drive, from its stored end time; none is granted here.
	public int hoursLeftForFreeCar(string model) {
		// CeilToInt rounds up, so one second left gives 1 hour and 7200 seconds give 2. An end
		// time already past gives zero or less.
		return Mathf.CeilToInt((PlayerPrefs.GetInt(model + "_testDriveEnd") - Utilities.currentTimestamp) / 3600f);
	}
}
