// Stand-in for Unity's UI and event modules (UnityEngine.UI, UnityEngine.Events): plain widgets that hold what
// the scripts set, and a button whose onClick runs its listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
	public delegate void UnityAction();

	[Serializable]
	public class UnityEvent {
		List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) {
			listeners.Add(call);
		}

		public void Invoke() {
			foreach (UnityAction call in listeners.ToArray()) {
				call();
			}
		}
	}
}

namespace UnityEngine.UI {
	public class Graphic : Behaviour {
		public Color color = Color.white;
	}

	public class Image : Graphic {
		public Sprite sprite;
	}

	public class RawImage : Graphic {
		public Texture texture;
	}

	public class Text : Graphic {
		public string text = "";
	}

	public class Button : Behaviour {
		public Events.UnityEvent onClick = new Events.UnityEvent();
	}

	public class ScrollRect : Behaviour {
		public RectTransform content;
	}
}
