using UnityEngine;

public static class Utilities {
	// An instance of prefab under parent, named as the prefab.
	public static GameObject AddChild(GameObject parent, GameObject prefab) {
		GameObject go = (GameObject)Object.Instantiate(prefab);
		go.name = prefab.name;
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	public static int currentTimestamp {
		get { return (int)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalSeconds; }
	}
}
