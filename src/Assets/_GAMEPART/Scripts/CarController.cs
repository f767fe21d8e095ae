/*
 * Drives one car: finds its data by model, sets its colour and the decal and tire textures loaded
 * from their folders, turns on the stop lights, and reads or saves its plate under
 * "<model>_plate".
 */
using UnityEngine;

public class CarController : MonoBehaviour {
	public string model;
	public CarData carData;
	public Transform shadowGameTransform;
	public TextMesh plateText;
	public GameObject stopLights;
	public Renderer body;
	public Renderer decal;
	public Renderer tires;

	void Awake() {
		// model must already be set, or no car matches and carData is null.
		carData = ApplicationController.getCarWithModel(model);
	}

	public string plate {
		// With no saved plate, the text the prefab shows is returned.
		get { return PlayerPrefs.GetString(model + "_plate", plateText.text); }
	}

	public void setPlate(string text) {
		plateText.text = text;
		PlayerPrefs.SetString(model + "_plate", text);
	}

	public void turnStopsOn() {
		stopLights.SetActive(true);
	}

	public void setColor(CarColor color) {
		body.material.color = color.color;
	}

	public void setDecal(CarDecal carDecal) {
		decal.material.mainTexture = Resources.Load<Texture>("Decals/" + carDecal.folder + "/decal");
	}

	public void setTires(CarTire tire) {
		tires.material.mainTexture = Resources.Load<Texture>("Tires/" + tire.folder + "/tire");
	}
}
