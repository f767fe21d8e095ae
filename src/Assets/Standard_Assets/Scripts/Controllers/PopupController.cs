/*
 * Shows a message box with buttons. display clears the previous buttons and sets the texts.
 * addButton must come after it, since its copies of the prefab would otherwise be destroyed. Each
 * button takes its label, a colour indexed by PopupButtonColor, and a click handler that closes
 * the popup before running its action.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public enum PopupButtonColor { GRAY, YELLOW }

public class PopupController : MonoBehaviour {
	public GameObject containerGO;
	public Text titleLabel;
	public Text messageLabel;
	public GameObject buttonContainer;
	public GameObject buttonPrefab;
	public Color[] buttonColors;

	static PopupController _instance;
	static PopupController instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<PopupController>();
			}
			return _instance;
		}
	}

	public static void display(string title, string message) {
		// Goes from the last child down, so removing children does not shift the ones still to
		// visit.
		for (int i = instance.buttonContainer.transform.childCount - 1; i >= 0; i--) {
			Destroy(instance.buttonContainer.transform.GetChild(i).gameObject);
		}
		instance.titleLabel.text = title;
		instance.messageLabel.text = message;
		instance.containerGO.SetActive(true);
	}

	// A click on the button hides the popup, then runs the action.
	public static void addButton(string label, UnityAction action, PopupButtonColor color) {
		GameObject button = Utilities.AddChild(instance.buttonContainer, instance.buttonPrefab);
		button.name = label;
		button.GetComponentsInChildren<Text>()[0].text = label;
		// For example YELLOW (1) picks buttonColors[1].
		button.GetComponent<Image>().color = instance.buttonColors[(int)color];
		button.GetComponent<Button>().onClick.AddListener(() => {
			instance.containerGO.SetActive(false);
			if (action != null) {
				action();
			}
		});
	}
}
