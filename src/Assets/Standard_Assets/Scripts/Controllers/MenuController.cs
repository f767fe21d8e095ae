/*
 * Chooses which menu screen to open from the static menuState. MODESELECT opens mode selection,
 * and every other state opens the garage. Showing a car first loads its model in the garage, then
 * opens the garage.
 */
using UnityEngine;

public enum MenuState { CARSELECT, MODESELECT }

public class MenuController : MonoBehaviour {
	public Camera menuCamera;
	public static MenuState menuState;

	static MenuController _instance;
	public static MenuController instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<MenuController>();
			}
			return _instance;
		}
	}

	public void displayActiveScreen() {
		if (menuState == MenuState.MODESELECT) {
			ModeSelectController.instance.display();
		} else {
			GarageController.instance.display();
		}
	}

	public void displaySelectedCarModelInGarage(string model) {
		GarageController.instance.displayCarModel(model);
		GarageController.instance.display();
	}
}
