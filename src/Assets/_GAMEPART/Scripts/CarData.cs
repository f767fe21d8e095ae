/*
 * A car's fixed stats and prices, plus what the player chose and bought. Those choices live in
 * PlayerPrefs keys starting with the model, so every copy of the same car shares them. A key never
 * set reads as 0, which selects the first colour, decal and tire and means upgrade level 0. A
 * stored index past the end of its array throws when read.
 */
using UnityEngine;

[System.Serializable]
public class CarData {
	public string model;
	public int index;
	public int price;
	public bool hasExtraLife;
	public CarColor[] availableColors;
	public CarDecal[] availableDecals;
	public CarTire[] availableTires;

	public float maxSpeed;
	public float acceleration;
	public float handling;
	public float braking;
	public int maxSpeedMaxUpgrades;
	public int accelerationMaxUpgrades;
	public int handlingMaxUpgrades;
	public int brakingMaxUpgrades;
	public int upgradeMaxSpeedPrice;
	public int upgradeAccelerationPrice;
	public int upgradeHandlingPrice;
	public int upgradeBrakingPrice;

	public bool isPurchased {
		// Price 0 makes a car owned whatever was saved.
		get { return price == 0 || DataController.instance.isCarPurchased(model); }
		set { DataController.instance.setCarPurchased(model, value); }
	}

	public CarColor lastSelectedColor {
		get { return availableColors[PlayerPrefs.GetInt(model + "_color")]; }
		// Only the index is saved, so the value must come from this car's own array.
		set { PlayerPrefs.SetInt(model + "_color", value.index); }
	}

	public CarDecal lastSelectedDecal {
		get { return availableDecals[PlayerPrefs.GetInt(model + "_decal")]; }
		set { PlayerPrefs.SetInt(model + "_decal", value.index); }
	}

	public CarTire lastSelectedTire {
		get { return availableTires[PlayerPrefs.GetInt(model + "_tire")]; }
		set { PlayerPrefs.SetInt(model + "_tire", value.index); }
	}

	public int maxSpeedUpgradeLevel {
		get { return PlayerPrefs.GetInt(model + "_maxSpeedUpgradeLevel"); }
	}

	public int accelerationUpgradeLevel {
		get { return PlayerPrefs.GetInt(model + "_accelerationUpgradeLevel"); }
	}

	public int handlingUpgradeLevel {
		get { return PlayerPrefs.GetInt(model + "_handlingUpgradeLevel"); }
	}

	public int brakingUpgradeLevel {
		get { return PlayerPrefs.GetInt(model + "_brakingUpgradeLevel"); }
	}

	public void increaseMaxSpeedUpgradeLevel() {
		// Each call adds one to the stored level.
		PlayerPrefs.SetInt(model + "_maxSpeedUpgradeLevel", maxSpeedUpgradeLevel + 1);
	}

	public void increaseAccelerationUpgradeLevel() {
		PlayerPrefs.SetInt(model + "_accelerationUpgradeLevel", accelerationUpgradeLevel + 1);
	}

	public void increaseHandlingUpgradeLevel() {
		PlayerPrefs.SetInt(model + "_handlingUpgradeLevel", handlingUpgradeLevel + 1);
	}

	public void increaseBrakingUpgradeLevel() {
		PlayerPrefs.SetInt(model + "_brakingUpgradeLevel", brakingUpgradeLevel + 1);
	}

	// Each upgrade level adds five percent to the stat.
	public float upgradedMaxSpeed {
		// For example, Titan's 230 at level 2 gives 230 × 1.10 = 253.
		get { return maxSpeed * (1 + 0.05f * maxSpeedUpgradeLevel); }
	}

	public float upgradedAcceleration {
		get { return acceleration * (1 + 0.05f * accelerationUpgradeLevel); }
	}

	public float upgradedHandling {
		get { return handling * (1 + 0.05f * handlingUpgradeLevel); }
	}

	public float upgradedBraking {
		get { return braking * (1 + 0.05f * brakingUpgradeLevel); }
	}
}
