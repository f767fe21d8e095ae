// Stand-in for the Unity engine (UnityEngine), the host that loads the game's scripts and can't be had here.
// A plain scene in memory with only the members the scripts call: objects and components, messages, coroutines,
// Instantiate, 2D triggers, time, mouse, keyboard, prefs and assets. Engine is the host's side, not Unity's API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		public static List<GameObject> objects = new List<GameObject>();
		public static bool loading;
		static HashSet<(Component, Component)> touching = new HashSet<(Component, Component)>();

		public static GameObject prefab(string name) {
			GameObject go = new GameObject(name);
			go.inScene = false;
			return go;
		}

		public static void clear() {
			foreach (GameObject go in objects.ToArray()) {
				if (go.transform.parent == null) {
					Object.Destroy(go);
				}
			}
			Time.time = 0;
			Time.frameCount = 0;
			Go.tweens.Clear();
			touching.Clear();
			Debug.lines.Clear();
			Resources.assets.Clear();
			Input.held = Input.wasHeld = false;
			TouchScreenKeyboard.current = null;
		}

		public static void load() {
			loading = false;
			foreach (GameObject go in objects.Where(go => go.transform.parent == null).ToArray()) {
				go.refresh();
			}
		}

		public static IEnumerable<T> live<T>() {
			return objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<T>());
		}

		public static void frame(float deltaTime = 1f / 30) {
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Time.frameCount++;
			MonoBehaviour[] behaviours = live<MonoBehaviour>().ToArray();
			foreach (MonoBehaviour b in behaviours.Where(b => b.live && !b.started)) {
				b.started = true;
				b.send("Start");
			}
			foreach (MonoBehaviour b in behaviours.Where(b => b.live && b.started)) {
				b.send("Update");
			}
			foreach (MonoBehaviour b in live<MonoBehaviour>().ToArray()) {
				foreach (MonoBehaviour.Routine r in b.routines.ToArray()) {
					if (b.routines.Contains(r) && r.frame < Time.frameCount && Time.time >= r.wake - 0.001f) {
						b.step(r);
					}
				}
			}
			Go.update();
			BoxCollider2D[] colliders = live<BoxCollider2D>().ToArray();
			var now = new HashSet<(Component, Component)>();
			for (int i = 0; i < colliders.Length; i++) {
				for (int j = i + 1; j < colliders.Length; j++) {
					BoxCollider2D a = colliders[i], b = colliders[j];
					Vector3 d = a.transform.position - b.transform.position;
					// Boxes are compared by size alone, with no offset, rotation or scale. Any
					// overlapping pair on different bodies counts, without Unity's isTrigger or
					// layer checks, and only OnTriggerEnter2D is sent, never Stay or Exit.
					if (a.body != b.body && Math.Abs(d.x) * 2 < a.size.x + b.size.x && Math.Abs(d.y) * 2 < a.size.y + b.size.y) {
						now.Add((a, b));
						if (!touching.Contains((a, b))) {
							a.gameObject.SendMessage("OnTriggerEnter2D", b);
							b.gameObject.SendMessage("OnTriggerEnter2D", a);
						}
					}
				}
			}
			touching = now;
			Input.wasHeld = Input.held;
		}
	}

	public class Object {
		public string name;
		internal bool destroyed;

		static bool gone(Object o) {
			return ReferenceEquals(o, null) || o.destroyed;
		}

		public static bool operator ==(Object a, Object b) {
			return gone(a) ? gone(b) : !gone(b) && ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		public static Object Instantiate(Object original) {
			var map = new Dictionary<Object, Object>();
			GameObject copy = clone((GameObject)original, null, map);
			foreach (var pair in map) {
				if (pair.Key is Component) {
					copyFields(pair.Key, pair.Value, map);
				}
			}
			copy.refresh();
			return copy;
		}

		static GameObject clone(GameObject original, Transform parent, Dictionary<Object, Object> map) {
			var go = new GameObject(original.name + (parent == null ? "(Clone)" : ""));
			go.active = original.active;
			go.transform.parentTransform = parent;
			if (parent != null) {
				parent.children.Add(go.transform);
			}
			map[original] = go;
			foreach (Component c in original.components) {
				Component n = c is Transform ? go.transform : go.attach((Component)Activator.CreateInstance(c.GetType()));
				if (c is Behaviour) {
					((Behaviour)n).on = ((Behaviour)c).on;
				}
				map[c] = n;
			}
			foreach (Transform child in original.transform.children) {
				clone(child.gameObject, go.transform, map);
			}
			return go;
		}

		static void copyFields(object from, object to, Dictionary<Object, Object> map) {
			// Only public fields are copied, whereas Unity's Instantiate also copies private
			// fields marked SerializeField, which keep their default values here.
			foreach (FieldInfo f in from.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
				f.SetValue(to, copy(f.GetValue(from), map));
			}
		}

		static object copy(object v, Dictionary<Object, Object> map) {
			Object o;
			if ((o = v as Object) != null) {
				return map.ContainsKey(o) ? map[o] : o;
			}
			if (v is Array) {
				var a = (Array)((Array)v).Clone();
				for (int i = 0; i < a.Length; i++) {
					a.SetValue(copy(a.GetValue(i), map), i);
				}
				return a;
			}
			if (v == null || v is Delegate || !v.GetType().IsDefined(typeof(SerializableAttribute), false) || v.GetType().IsValueType || v is string) {
				return v;
			}
			object n = Activator.CreateInstance(v.GetType());
			if (v is IList) {
				foreach (object e in (IList)v) {
					((IList)n).Add(copy(e, map));
				}
			}
			copyFields(v, n, map);
			return n;
		}

		/// <summary>
		/// Takes effect at once, whereas Unity destroys at the end of the frame, and no OnDestroy
		/// message is sent, only OnDisable for live behaviours.
		/// </summary>
		public static void Destroy(Object o) {
			var go = o as GameObject;
			if (gone(o)) {
				return;
			}
			if (ReferenceEquals(go, null)) {
				((Component)o).gameObject.components.Remove((Component)o);
				((Component)o).kill();
				return;
			}
			foreach (Component c in go.GetComponentsInChildren<Component>(true)) {
				c.kill();
				c.gameObject.destroyed = true;
				Engine.objects.Remove(c.gameObject);
			}
			if (go.transform.parent != null) {
				go.transform.parent.children.Remove(go.transform);
			}
		}

		public static Object FindObjectOfType(Type type) {
			return Engine.live<Component>().FirstOrDefault(type.IsInstanceOfType);
		}

		public static T FindObjectOfType<T>() where T : Object {
			return (T)FindObjectOfType(typeof(T));
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool active = true;
		internal bool inScene = true;
		public Transform transform;

		public GameObject(string name = "GameObject") {
			this.name = name;
			// Every new object gets a RectTransform, where Unity gives a plain Transform.
			transform = (Transform)attach(new RectTransform());
			Engine.objects.Add(this);
		}

		internal Component attach(Component c) {
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public bool activeSelf {
			get { return active; }
		}

		public bool activeInHierarchy {
			get { return active && !destroyed && (transform.parent == null ? inScene : transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value) {
			active = value;
			refresh();
		}

		internal void refresh() {
			foreach (MonoBehaviour b in GetComponentsInChildren<MonoBehaviour>(true)) {
				b.refresh();
			}
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type) {
			Component c = attach((Component)Activator.CreateInstance(type));
			refresh();
			return c;
		}

		public T GetComponent<T>() {
			return components.OfType<T>().FirstOrDefault();
		}

		public Component GetComponent(Type type) {
			return components.FirstOrDefault(type.IsInstanceOfType);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			var list = new List<T>();
			if (includeInactive || activeInHierarchy) {
				list.AddRange(components.OfType<T>());
				foreach (Transform child in transform.children) {
					list.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// A name that no behaviour defines is ignored silently, where Unity's default
		/// RequireReceiver option reports an error.
		/// </summary>
		public void SendMessage(string methodName, object value = null) {
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray()) {
				b.send(methodName, value);
			}
		}
	}

	public class Component : Object {
		public GameObject gameObject;

		public Transform transform {
			get { return gameObject.transform; }
		}

		public T GetComponent<T>() {
			return gameObject.GetComponent<T>();
		}

		public T[] GetComponentsInChildren<T>() {
			return gameObject.GetComponentsInChildren<T>();
		}

		internal virtual void kill() {
			destroyed = true;
		}
	}

	public class Behaviour : Component {
		internal bool on = true;

		public bool enabled {
			get { return on; }
			set {
				on = value;
				gameObject.refresh();
			}
		}
	}

	public class MonoBehaviour : Behaviour {
		internal class Routine {
			public IEnumerator enumerator;
			public float wake;
			public int frame;
		}

		internal List<Routine> routines = new List<Routine>();
		internal bool awoken, live, started;

		internal void send(string methodName, object value = null) {
			MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m != null) {
				m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { value }, null);
			}
		}

		internal void refresh() {
			bool act = gameObject.activeInHierarchy;
			if (Engine.loading || destroyed) {
				return;
			}
			if (act && !awoken) {
				awoken = true;
				send("Awake");
			}
			if (!act) {
				routines.Clear();
			}
			if (live != (act && on)) {
				live = act && on;
				send(live ? "OnEnable" : "OnDisable");
			}
		}

		internal override void kill() {
			if (live) {
				live = false;
				send("OnDisable");
			}
			routines.Clear();
			base.kill();
		}

		/// <summary>
		/// Returns nothing, whereas Unity returns a Coroutine that another coroutine can yield to
		/// wait on.
		/// </summary>
		public void StartCoroutine(IEnumerator routine) {
			var r = new Routine { enumerator = routine };
			routines.Add(r);
			step(r);
		}

		public void StopCoroutine(IEnumerator routine) {
			routines.RemoveAll(r => r.enumerator == routine);
		}

		internal void step(Routine r) {
			r.frame = Time.frameCount;
			if (!r.enumerator.MoveNext()) {
				routines.Remove(r);
				return;
			}
			// Only WaitForSeconds delays a routine, and any other yielded value, WaitForEndOfFrame
			// included, resumes on the next frame, unlike Unity, which also waits on nested
			// coroutines.
			var wait = r.enumerator.Current as WaitForSeconds;
			r.wake = Time.time + (wait == null ? 0 : wait.seconds);
		}
	}

	public class Transform : Component {
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localEulerAngles;
		public Vector3 localScale = Vector3.one;

		public Transform parent {
			get { return parentTransform; }
			set { SetParent(value); }
		}

		public Vector3 position {
			// Parents only add their positions, whereas Unity also applies each parent's rotation
			// and scale.
			get { return parent == null ? localPosition : parent.position + localPosition; }
			set { localPosition = parent == null ? value : value - parent.position; }
		}

		public void SetParent(Transform newParent, bool worldPositionStays = true) {
			Vector3 world = position;
			if (parent != null) {
				parent.children.Remove(this);
			}
			parentTransform = newParent;
			if (newParent != null) {
				newParent.children.Add(this);
			}
			if (worldPositionStays) {
				position = world;
			}
			gameObject.refresh();
		}

		public void SetAsFirstSibling() {
			parent.children.Remove(this);
			parent.children.Insert(0, this);
		}

		public int childCount {
			get { return children.Count; }
		}

		public Transform GetChild(int index) {
			return children[index];
		}

		public Transform FindChild(string name) {
			return children.FirstOrDefault(c => c.gameObject.name == name);
		}
	}

	public class RectTransform : Transform {
		public Vector2 anchorMin;
		public Vector2 anchorMax;

		/// <summary>
		/// Read and written as the local x and y, whereas Unity measures anchoredPosition from the
		/// anchors, so anchorMin and anchorMax have no effect here.
		/// </summary>
		public Vector2 anchoredPosition {
			get { return localPosition; }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
	}

	public struct Vector2 {
		public float x, y;

		public Vector2(float x, float y) {
			this.x = x;
			this.y = y;
		}

		public static implicit operator Vector2(Vector3 v) {
			return new Vector2(v.x, v.y);
		}

		public static implicit operator Vector3(Vector2 v) {
			return new Vector3(v.x, v.y, 0);
		}
	}

	public struct Vector3 {
		public float x, y, z;
		public static Vector3 zero = new Vector3(0, 0, 0);
		public static Vector3 one = new Vector3(1, 1, 1);

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) {
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b) {
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator -(Vector3 a) {
			return new Vector3(-a.x, -a.y, -a.z);
		}

		public static Vector3 operator *(Vector3 a, float f) {
			return new Vector3(a.x * f, a.y * f, a.z * f);
		}

		public override string ToString() {
			return "(" + x + ", " + y + ", " + z + ")";
		}
	}

	public struct Color {
		public float r, g, b, a;
		public static Color white = new Color(1, 1, 1);

		public Color(float r, float g, float b, float a = 1) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color Lerp(Color from, Color to, float t) {
			t = Mathf.Clamp(t, 0, 1);
			return new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
		}
	}

	public static class Mathf {
		public static float Clamp(float value, float min, float max) {
			return Math.Max(min, Math.Min(max, value));
		}

		public static float Lerp(float from, float to, float t) {
			return from + (to - from) * Clamp(t, 0, 1);
		}

		public static int FloorToInt(float f) {
			return (int)Math.Floor(f);
		}

		public static int CeilToInt(float f) {
			return (int)Math.Ceiling(f);
		}
	}

	public static class Random {
		static System.Random source = new System.Random();

		public static void InitState(int seed) {
			source = new System.Random(seed);
		}

		public static int Range(int min, int max) {
			return source.Next(min, max);
		}

		public static float Range(float min, float max) {
			return min + (float)source.NextDouble() * (max - min);
		}
	}

	public static class Time {
		public static float time, deltaTime, fixedDeltaTime = 0.02f;
		public static int frameCount;
	}

	public static class Input {
		public static Vector3 mousePosition;
		public static bool held, wasHeld;

		/// <summary>
		/// The button number is ignored: all three calls read one held flag, which Engine.frame
		/// copies to wasHeld at the end of each frame.
		/// </summary>
		public static bool GetMouseButtonDown(int button) {
			return held && !wasHeld;
		}

		public static bool GetMouseButton(int button) {
			return held;
		}

		public static bool GetMouseButtonUp(int button) {
			return !held && wasHeld;
		}
	}

	public static class Debug {
		public static List<string> lines = new List<string>();

		/// <summary>
		/// Lines are only stored in lines, not printed to any console.
		/// </summary>
		public static void Log(object message) {
			lines.Add(message.ToString());
		}
	}

	public static class Application {
		public static string loadedLevel;

		/// <summary>
		/// No scene is loaded; the name is only recorded and logged.
		/// </summary>
		public static void LoadLevel(string name) {
			loadedLevel = name;
			Debug.Log("LoadLevel " + name);
		}
	}

	public static class Resources {
		public static Dictionary<string, Object> assets = new Dictionary<string, Object>();

		/// <summary>
		/// Looks only in the assets dictionary that the host fills, not in any Resources folder.
		/// </summary>
		public static Object Load(string path) {
			return assets.ContainsKey(path) ? assets[path] : null;
		}

		public static T Load<T>(string path) where T : Object {
			return Load(path) as T;
		}
	}

	public static class PlayerPrefs {
		/// <summary>
		/// Values live only in memory, with no Save and nothing kept between runs.
		/// </summary>
		static Dictionary<string, object> values = new Dictionary<string, object>();

		public static int GetInt(string key, int defaultValue = 0) {
			return values.ContainsKey(key) ? (int)values[key] : defaultValue;
		}

		public static void SetInt(string key, int value) {
			values[key] = value;
		}

		public static string GetString(string key, string defaultValue = "") {
			return values.ContainsKey(key) ? (string)values[key] : defaultValue;
		}

		public static void SetString(string key, string value) {
			values[key] = value;
		}

		public static void DeleteAll() {
			values.Clear();
		}
	}

	public enum TouchScreenKeyboardType { Default }

	public class TouchScreenKeyboard {
		public static bool hideInput;
		public static TouchScreenKeyboard current;
		public string text;
		public bool active = true;

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type, bool autocorrection, bool multiline, bool secure, bool alert) {
			return current = new TouchScreenKeyboard { text = text };
		}
	}

	public class Camera : Behaviour {
		public Vector3 ScreenToWorldPoint(Vector3 position) {
			return position;
		}

		public Vector3 ViewportToWorldPoint(Vector3 position) {
			return new Vector3(position.x * 800, position.y * 480, position.z);
		}
	}

	public class BoxCollider2D : Component {
		public Vector2 size;

		internal Rigidbody2D body {
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					if (t.GetComponent<Rigidbody2D>() != null) {
						return t.GetComponent<Rigidbody2D>();
					}
				}
				return null;
			}
		}
	}

	public class Rigidbody2D : Component { }
	public class Rigidbody : Component { }
	public class BoxCollider : Component { }

	public class TextMesh : Component {
		public string text = "";
	}

	[Serializable]
	public class Material {
		public Color color = Color.white;
		public Texture mainTexture;
	}

	public class Renderer : Component {
		public Material material = new Material();
	}

	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class Sprite : Object { }

	public class AudioClip : Object {
		public float length;
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool loop;
		public float volume = 1;
		bool playing;
		float startTime;

		public bool isPlaying {
			get { return playing && (loop || Time.time < startTime + clip.length); }
		}

		public void Play() {
			playing = true;
			startTime = Time.time;
		}

		public void Stop() {
			playing = false;
		}
	}

	public class AnimationCurve {
		public Keyframe[] keys;

		public AnimationCurve(params Keyframe[] keys) {
			this.keys = keys;
		}

		/// <summary>
		/// Interpolates in straight lines between keys, without Unity's tangents, so results differ
		/// wherever a curve's keys are smoothed.
		/// </summary>
		public float Evaluate(float time) {
			for (int i = 1; i < keys.Length; i++) {
				if (time < keys[i].time) {
					return Mathf.Lerp(keys[i - 1].value, keys[i].value, (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
				}
			}
			return keys[keys.Length - 1].value;
		}
	}

	public struct Keyframe {
		public float time, value;

		public Keyframe(float time, float value) {
			this.time = time;
			this.value = value;
		}
	}

	public class WaitForSeconds {
		public float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}

	public class WaitForEndOfFrame { }

	public class HideInInspector : Attribute { }
}
