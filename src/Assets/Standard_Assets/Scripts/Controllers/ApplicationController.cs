/*
 * Holds the car catalogue in the scene component and the chosen mode, lanes and car in static
 * fields. On Awake it counts a launch and numbers each car and each of its colours, decals and
 * tires by array position. Those indexes form the PlayerPrefs keys of DataController and CarData.
 * instance finds the component on first use.
 */
using System.Collections.Generic;
using UnityEngine;

public enum GameType { ENDLESS, TIME_ATTACK }

public enum LaneType { ONE_WAY, TWO_WAY }

public class ApplicationController : MonoBehaviour {
	public List<CarData> cars;

	public static GameType gameType;
	public static LaneType laneType;
	public static string selectedCar;
	public static GoogleAnalyticsV3 analytics;

	static ApplicationController _instance;
	public static ApplicationController instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<ApplicationController>();
			}
			return _instance;
		}
	}

	void Awake() {
		analytics = new GoogleAnalyticsV3();
		DataController.instance.launchCount++;
		for (int i = 0; i < cars.Count; i++) {
			cars[i].index = i;
			setIndexes(cars[i].availableColors);
			setIndexes(cars[i].availableDecals);
			setIndexes(cars[i].availableTires);
		}
	}

	void setIndexes(GarageItem[] items) {
		for (int i = 0; i < items.Length; i++) {
			items[i].index = i;
		}
	}

	public static CarData getCarWithModel(string model) {
		return instance.cars.Find(car => car.model == model);
	}
}
