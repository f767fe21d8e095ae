using UnityEngine;
using UnityEngine.UI;

// Circles a widget with a title and a description, to point the player at a feature.
public class HighlightController : MonoBehaviour {
	public GameObject containerGO;
	public Transform circle;
	public Text titleLabel;
	public Text descriptionLabel;

	public static void show(Component target, float size, string title, string description) {
		HighlightController highlight = FindObjectOfType<HighlightController>();
		highlight.circle.position = target.transform.position;
		highlight.circle.localScale = new Vector3(size, size, 1);
		highlight.titleLabel.text = title;
		highlight.descriptionLabel.text = description;
		highlight.containerGO.SetActive(true);
	}
}
