/*
 * The base holds an item's price, where 0 means free and always owned. It also holds its index,
 * which ApplicationController.Awake sets to the array position and DataController and CarData use
 * in PlayerPrefs keys. The subclasses add a colour or a folder. GarageTab groups the button,
 * content container, highlight and icon of one garage tab.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class GarageItem {
	public int price;
	public int index;
	public GameObject relatedGameObject;
	public Image isselected;
}

[System.Serializable]
public class CarColor : GarageItem {
	public Color color;
}

[System.Serializable]
public class CarDecal : GarageItem {
	public string folder;
}

[System.Serializable]
public class CarTire : GarageItem {
	public string folder;
}

public enum GarageTabType { Colors, Decal, Tires, Upgrades }

[System.Serializable]
public class GarageTab {
	public GarageTabType type;
	public GameObject button;
	public GameObject container;
	public GameObject highlight;
	public Image icon;
}
