// The host's part (Unity's, which can't be had here): builds the menu scene that the scene file would hold,
// registers blank placeholder assets under the paths the scripts load, starts from a returning player's save,
// and runs typed commands (see README), printing the log lines and every visible label that changed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Every helper below builds objects through add or child. The objects come out of build() in the
/// nesting the controllers expect. run() and report() then let the typed commands act on them.
/// </summary>
public static class MenuScene {
	/// <summary>
	/// Holds the text each visible label had at the last report, keyed by its component. build
	/// clears it, so the first report after build lists every non-empty label. Later reports list
	/// only labels that are new or whose text changed.
	/// </summary>
	static Dictionary<Component, string> shown = new Dictionary<Component, string>();

	public static void build() {
		// The engine objects, the label memory and the saved preferences are all cleared before
		// the save values are written, so a second build starts from the same state as the first.
		Engine.clear();
		shown.Clear();
		PlayerPrefs.DeleteAll();
		// A returning player's save. ApplicationController.Awake adds one to launchCount each time
		// it runs, so 3 becomes 4 after one Awake.
		DataController.instance.coins = 5000;
		DataController.instance.tickets = 2;
		DataController.instance.launchCount = 3;
		DataController.instance.highscoreForOneWay = 1200;
		DataController.instance.highscoreForTwoWay = 900;
		DataController.instance.highscoreForTimeAttack = 1500;
		Engine.loading = true;

		// Prices 0, 8000 and 20000 give three cases. Rocket is always owned because
		// CarData.isPurchased treats price 0 as bought. Cobra must be bought. Titan alone gets
		// hasExtraLife, since only 20000 is over 10000.
		add<ApplicationController>("Application").cars = new List<CarData> { car("Rocket", 0, 180), car("Cobra", 8000, 200), car("Titan", 20000, 230) };
		// These folder names match the CarDecal and CarTire folders that car() lists.
		// CarController.setDecal and setTires load "Decals/<folder>/decal" and
		// "Tires/<folder>/tire", so each of those paths has an asset.
		foreach (string folder in new[] { "none", "flames" }) {
			asset("Decals/" + folder + "/icon");
			asset("Decals/" + folder + "/decal");
		}
		foreach (string folder in new[] { "basic", "sport", "chrome" }) {
			asset("Tires/" + folder + "/icon");
			asset("Tires/" + folder + "/tire");
		}
		// A null parent makes the wired objects root objects. Here that is the menuCamera field,
		// which gets a new object carrying a Camera.
		wire(add<MenuController>("Menu"), null);
		SharedMenusController shared = add<SharedMenusController>("SharedMenus");
		// wire creates miniGameBG, centerBG and coinLabel under the shared object. The bool
		// signInActive is not an engine type, so wire leaves it alone.
		wire(shared, shared.transform);
		shared.miniGameBG.SetActive(false);
		shared.centerBG.SetActive(false);
		MenuSoundController sound = add<MenuSoundController>("Sound");
		wire(sound, sound.transform);
		sound.miniGameMusic.loop = sound.menuMusic.loop = true;
		// One clip per AudioType value, in enum order, so clips[(int)type] in playFromPool returns
		// the clip named after that type. There are 13 values, for example UI_CLICK at index 0.
		sound.clips = Array.ConvertAll((AudioType[])Enum.GetValues(typeof(AudioType)), type => new AudioClip { name = type.ToString(), length = 0.3f });
		// Three sources, so at most three pooled sounds overlap. playFromPool drops a fourth
		// request while all three are playing. wire ran before this line and skipped the array
		// field, filling only menuMusic and miniGameMusic.
		sound.pool = new[] { sound.gameObject.AddComponent<AudioSource>(), sound.gameObject.AddComponent<AudioSource>(), sound.gameObject.AddComponent<AudioSource>() };
		GarageCameraController garageCamera = add<GarageCameraController>("GarageCamera");
		garageCamera.gameObject.AddComponent<Camera>();
		// The order must follow CameraType (GARAGE 0, PLATE 1, TIRE 2), because setCameraType
		// indexes views by that value.
		garageCamera.views = new[] { view("garageView", 0, 2, -6), view("plateView", 0, 1, -3), view("tireView", 2, 0.5f, -2) };
		garageCamera.transform.position = garageCamera.views[0].position;

		screen<LoadingController>("Loading", "Loading...");
		screen<StoreController>("Store", "Store");
		screen<LevelMenuController>("LevelMenu", "Select a level");
		// A null title adds no title label. Highlight and Popup get their texts later, from show
		// and display.
		screen<HighlightController>("Highlight", null);
		PopupController popup = screen<PopupController>("Popup", null);
		// The prefab is assigned after screen() has wired the popup. wire skips fields ending in
		// "Prefab", so no scene object is made for buttonPrefab.
		popup.buttonPrefab = Engine.prefab("button");
		// PopupController.addButton reads the Button, the Image and the first Text in the children
		// of each copy, so the prefab needs all three.
		popup.buttonPrefab.AddComponent<Button>();
		popup.buttonPrefab.AddComponent<Image>();
		label("label", popup.buttonPrefab.transform, "");
		// Indexed by PopupButtonColor: GRAY is 0, YELLOW is 1.
		popup.buttonColors = new[] { new Color(0.5f, 0.5f, 0.5f), new Color(1, 0.76f, 0) };

		GarageController garage = screen<GarageController>("Garage", "Garage");
		// screen() hid the container, and this reopens it, so the garage is the screen shown at
		// start.
		garage.containerGO.SetActive(true);
		garage.carColorPrefab = item("colorItem", typeof(Image));
		garage.carDecalPrefab = item("decalItem", typeof(RawImage));
		garage.carTirePrefab = item("tireItem", typeof(RawImage));
		garage.itemSelectedSprite = new Sprite { name = "selected" };
		garage.itemUnselectedSprite = new Sprite { name = "unselected" };
		garage.colorsTab = tab(garage, GarageTabType.Colors);
		garage.decalsTab = tab(garage, GarageTabType.Decal);
		garage.tiresTab = tab(garage, GarageTabType.Tires);
		garage.upgradesTab = tab(garage, GarageTabType.Upgrades);
		// GetChild(0) is the "content" child that tab() adds first to each container. Adding
		// another child before it would change what this finds.
		garage.decalDragScrollView.content = (RectTransform)garage.decalsTab.container.transform.GetChild(0);
		garage.tireDragScrollView.content = (RectTransform)garage.tiresTab.container.transform.GetChild(0);
		// Moving these labels under their containers makes them inactive in the hierarchy whenever
		// that container is hidden.
		garage.purchasePrice.transform.SetParent(garage.purchasePriceContainerGO.transform);
		garage.testDriveText.transform.SetParent(garage.testDriveGO.transform);
		foreach (Text price in new[] { garage.upgradeMaxSpeedCoinLabel, garage.upgradeAccelerationCoinLabel, garage.upgradeHandlingCoinLabel, garage.upgradeBrakingCoinLabel }) {
			price.transform.SetParent(garage.upgradesTab.container.transform);
		}

		MiniGameController wheel = add<MiniGameController>("MiniGame");
		// The container is created before wire, so every wired field of the wheel becomes its
		// child and is hidden with it on the next lines.
		wheel.container = child("container", wheel.transform).transform;
		wire(wheel, wheel.container);
		wheel.container.gameObject.SetActive(false);
		wheel.fadeSprite.enabled = false;
		wheel.coinRain3Seconds.SetActive(false);
		wheel.coinRain7Seconds.SetActive(false);
		wheel.confettiRain2Seconds.SetActive(false);
		wheel.pieces.gameObject.AddComponent<Rigidbody2D>();
		child("pin", wheel.container).AddComponent<BoxCollider2D>().size = new Vector2(10, 10);
		wheel.wheelAnimation = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.4f, 0.75f), new Keyframe(0.8f, 0.98f), new Keyframe(1, 1));
		wheel.pieceDatas = new[] { prize(MiniGamePieceType.COIN, 500, 4), prize(MiniGamePieceType.COIN, 2500, 2), prize(MiniGamePieceType.COIN, 10000, 1),
			prize(MiniGamePieceType.TICKET, 1, 3), prize(MiniGamePieceType.TICKET, 3, 1), prize(MiniGamePieceType.CAR, 1, 1), prize(MiniGamePieceType.TIRE, 1, 1) };
		// Seven prizes at 250 apart give 1750, the length of one lap of pieces.
		wheel.totalLength = 250 * wheel.pieceDatas.Length;
		// Fourteen pieces make two laps. Piece i takes prize i % 7, so piece 7 repeats piece 0 at
		// x = 1750. Its 250-wide collider matches the spacing, leaving no gap between pieces.
		for (int i = 0; i < 2 * wheel.pieceDatas.Length; i++) {
			MiniGamePiece piece = child("piece" + i, wheel.pieces).AddComponent<MiniGamePiece>();
			piece.data = wheel.pieceDatas[i % wheel.pieceDatas.Length];
			piece.transform.localPosition = new Vector3(250 * i, 0, 0);
			piece.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(250, 100);
			wire(piece, piece.transform);
			piece.youwinLabel.text = "YOU WIN!";
			// The result cards and the close icon start hidden.
			foreach (Component card in new Component[] { piece.carTexture, piece.tireTexture, piece.tireCarTexture, piece.button, piece.youwinLabel, piece.iconClose }) {
				card.gameObject.SetActive(false);
			}
			// The close icon and the view button get Buttons that call the piece's own handlers,
			// so the click command can press them.
			piece.iconClose.gameObject.AddComponent<Button>().onClick.AddListener(piece.closeClicked);
			piece.button.gameObject.AddComponent<Button>().onClick.AddListener(piece.buttonViewITEMClicked);
		}

		ModeSelectController modes = screen<ModeSelectController>("ModeSelect", "Select a mode");
		// Each mode gets a child of the mode container and an empty "<name>HighScore" label.
		// report skips empty labels until the controller writes a score.
		modes.gameModes = new[] { mode(modes, "oneWay", GameType.ENDLESS, LaneType.ONE_WAY), mode(modes, "twoWay", GameType.ENDLESS, LaneType.TWO_WAY),
			mode(modes, "timeAttackTwoWay", GameType.TIME_ATTACK, LaneType.TWO_WAY), mode(modes, "timeAttack", GameType.TIME_ATTACK, LaneType.ONE_WAY) };

		// The widget sits under the InGame object. wire fills notificationLabel and
		// notificationBG, and the next line turns them off, as
		// InGameController.disableNotification does.
		NotificationWidget notification = child("notification", add<InGameController>("InGame").transform).AddComponent<NotificationWidget>();
		wire(notification, notification.transform);
		notification.enabled = notification.notificationLabel.enabled = notification.notificationBG.enabled = false;

		Engine.load();
		Engine.frame();
	}

	/// <summary>
	/// Builds the car's prefab, registers it under "Cars/&lt;model&gt;" with a picture, and returns
	/// its data. With speed 180, acceleration is 60, handling 150 and braking 140. The first
	/// colour, decal and tire are free.
	/// </summary>
	static CarData car(string model, int price, float speed) {
		GameObject prefab = Engine.prefab(model);
		CarController controller = prefab.AddComponent<CarController>();
		// model is set before anything else, because CarController.Awake looks up its CarData by
		// this model.
		controller.model = model;
		prefab.AddComponent<BoxCollider>();
		prefab.AddComponent<Rigidbody>();
		wire(controller, prefab.transform);
		controller.plateText.gameObject.name = "plate";
		controller.plateText.gameObject.AddComponent<PlateCollider>();
		// For example "COBRA 01". CarController.plate falls back to this text when no plate is
		// saved.
		controller.plateText.text = model.ToUpper() + " 01";
		controller.stopLights.SetActive(false);
		Resources.assets["Cars/" + model] = prefab;
		asset("Car Pictures/" + model);
		return new CarData {
			model = model, price = price, hasExtraLife = price > 10000,
			maxSpeed = speed, acceleration = speed / 3, handling = speed - 30, braking = speed - 40,
			maxSpeedMaxUpgrades = 3, accelerationMaxUpgrades = 3, handlingMaxUpgrades = 3, brakingMaxUpgrades = 3,
			upgradeMaxSpeedPrice = 500, upgradeAccelerationPrice = 400, upgradeHandlingPrice = 300, upgradeBrakingPrice = 200,
			availableColors = new[] { new CarColor { color = Color.white }, new CarColor { color = new Color(1, 0, 0) }, new CarColor { color = new Color(0, 0, 1), price = 500 } },
			availableDecals = new[] { new CarDecal { folder = "none" }, new CarDecal { folder = "flames", price = 300 } },
			availableTires = new[] { new CarTire { folder = "basic" }, new CarTire { folder = "sport", price = 400 }, new CarTire { folder = "chrome", price = 800 } }
		};
	}

	static MiniGamePieceData prize(MiniGamePieceType type, int amount, int realCount) {
		// count and realCount start equal.
		return new MiniGamePieceData { type = type, amount = amount, count = realCount, realCount = realCount };
	}

	static GarageTab tab(GarageController garage, GarageTabType type) {
		// The names come from the enum, for example "ColorsTab" and "ColorsContainer". "click
		// DecalTab" finds a button by such a name.
		var tab = new GarageTab { type = type, button = child(type + "Tab", garage.containerGO.transform), container = child(type + "Container", garage.containerGO.transform) };
		tab.highlight = child(type + "Highlight", tab.button.transform);
		tab.icon = child(type + "Icon", tab.button.transform).AddComponent<Image>();
		// The lambda captures tab and reads tab.button when clicked, so it gets the button
		// assigned just above.
		tab.button.AddComponent<Button>().onClick.AddListener(() => garage.tabClicked(tab.button));
		child("content", tab.container.transform);
		tab.container.SetActive(false);
		tab.highlight.SetActive(false);
		return tab;
	}

	static GameModeData mode(ModeSelectController modes, string name, GameType gameType, LaneType laneType) {
		GameObject go = child(name, modes.containerGO.transform);
		return new GameModeData { go = go, highScoreLabel = label(name + "HighScore", go.transform, ""), gameType = gameType, laneType = laneType };
	}

	static GameObject item(string name, Type picture) {
		GameObject prefab = Engine.prefab(name);
		prefab.AddComponent<Button>();
		// picture is Image for colour items and RawImage for decal and tire items.
		prefab.AddComponent(picture);
		child("purchase", prefab.transform).SetActive(false);
		child("isselected", prefab.transform).AddComponent<Image>();
		return prefab;
	}

	/// <summary>
	/// Every screen class must have a public field named containerGO, or GetField returns null and
	/// SetValue throws.
	/// </summary>
	static T screen<T>(string name, string title) where T : Component {
		T controller = add<T>(name);
		GameObject container = child(name, controller.transform);
		// containerGO is set before wire, so wire finds it filled and does not create a second
		// object.
		typeof(T).GetField("containerGO").SetValue(controller, container);
		if (title != null) {
			label("title", container.transform, title);
		}
		wire(controller, container.transform);
		// The screen starts hidden until its display code activates the container.
		container.SetActive(false);
		return controller;
	}

	// Fills each of the component's empty scene references (an engine type) with a new object named after the field.
	static void wire(Component component, Transform parent) {
		foreach (FieldInfo f in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
			// && binds tighter than ||, so GameObject fields always qualify. A Component field
			// qualifies only if its type comes from the same assembly as Component.
			bool engineType = f.FieldType == typeof(GameObject) || f.FieldType.IsSubclassOf(typeof(Component)) && f.FieldType.Assembly == typeof(Component).Assembly;
			if (engineType && f.GetValue(component) == null && !f.Name.EndsWith("Prefab")) {
				GameObject go = child(f.Name, parent);
				// GetComponent comes first so that a type the new object already has is reused
				// rather than added twice. For example, HighlightController.circle, a Transform
				// field, becomes the new child's own transform.
				f.SetValue(component, f.FieldType == typeof(GameObject) ? go : (object)(go.GetComponent(f.FieldType) ?? go.AddComponent(f.FieldType)));
			}
		}
	}

	static T add<T>(string name) where T : Component {
		return new GameObject(name).AddComponent<T>();
	}

	static GameObject child(string name, Transform parent) {
		var go = new GameObject(name);
		// Passing false keeps the local position as set. With a null parent the object stays at
		// the root, as view() needs.
		go.transform.SetParent(parent, false);
		return go;
	}

	static Text label(string name, Transform parent, string text) {
		Text label = child(name, parent).AddComponent<Text>();
		label.text = text;
		return label;
	}

	static Transform view(string name, float x, float y, float z) {
		// Root objects at fixed world positions, which GarageCameraController tweens its own
		// position to.
		Transform view = child(name, null).transform;
		view.position = new Vector3(x, y, z);
		return view;
	}

	static void asset(string path) {
		// A blank texture named after its path, so a later Resources.Load of that path finds
		// something with a readable name.
		Resources.assets[path] = new Texture2D { name = path };
	}

	public static string run(string line) {
		// The command is the first word. rest keeps everything after the first space, so typed
		// text and names keep their inner spaces.
		string[] words = line.Split(' ', 2);
		string rest = words.Length > 1 ? words[1] : "";
		try {
			switch (words[0]) {
				case "click":
					string[] target = rest.Split(' ');
					// The optional number picks among active objects with that name, in
					// Engine.objects order. "click purchase 1" takes the second one. An index past
					// the end gives null and the error below.
					GameObject go = Engine.objects.Where(o => o.activeInHierarchy && o.name == target[0]).ElementAtOrDefault(target.Length > 1 ? int.Parse(target[1]) : 0);
					if (go == null) {
						throw new Exception("no active object " + rest);
					}
					if (go.GetComponent<Button>() != null) {
						go.GetComponent<Button>().onClick.Invoke();
					} else {
						// Objects without a Button receive OnMouseDown.
						go.SendMessage("OnMouseDown");
					}
					break;
				case "call":
					call(rest);
					break;
				case "drag":
					// The pointer starts at (400, 240) and moves by rest/10 after each of 11
					// frames. For "drag -500" the frames see x = 400, 350, …, -100. The final
					// frame after the switch then sees x = -150 with the button released.
					Input.mousePosition = new Vector3(400, 240, 0);
					Input.held = true;
					for (int i = 0; i <= 10; i++) {
						Engine.frame();
						Input.mousePosition.x += float.Parse(rest, CultureInfo.InvariantCulture) / 10;
					}
					Input.held = false;
					break;
				case "type":
					// Fills and closes the open keyboard. If none is open, current is null, and
					// the exception is logged like any other.
					TouchScreenKeyboard.current.text = rest;
					TouchScreenKeyboard.current.active = false;
					TouchScreenKeyboard.current = null;
					break;
				case "wait":
					// "wait 1" runs 29 frames here, because i goes from 1 to 29. With the frame
					// after the switch that makes 30. "wait 0.5" gives 14 + 1.
					for (int i = 1; i < float.Parse(rest, CultureInfo.InvariantCulture) * 30; i++) {
						Engine.frame();
					}
					break;
				default:
					throw new Exception("unknown command (click, call, drag, type, wait)");
			}
			// Every command that succeeds ends with one more frame. A failing command skips it,
			// but its report is still returned.
			Engine.frame();
		} catch (Exception e) {
			Debug.Log("error: " + line + ": " + e.Message);
		}
		return report();
	}

	/// <summary>
	/// Text has the form "Type.Method args". The type is everything before the last dot and is
	/// looked up in the game's assembly. GetMethod(name) finds only public methods.
	/// </summary>
	static void call(string text) {
		string[] words = text.Split(' ', 2);
		int dot = words[0].LastIndexOf('.');
		Type type = typeof(GarageController).Assembly.GetType(words[0].Substring(0, Math.Max(dot, 0)));
		MethodInfo method = type == null ? null : type.GetMethod(words[0].Substring(dot + 1));
		if (method == null) {
			throw new Exception("no method " + words[0]);
		}
		ParameterInfo[] parameters = method.GetParameters();
		// The arguments split into at most as many pieces as there are parameters, so the last one
		// keeps its spaces. "PopupController.display Hi Nice to see you" passes "Hi" and "Nice to
		// see you". Any text given to a method without parameters leaves one piece and is
		// rejected.
		string[] args = words.Length > 1 ? words[1].Split(' ', Math.Max(parameters.Length, 1)) : new string[0];
		if (args.Length != parameters.Length) {
			throw new Exception("takes " + parameters.Length + " argument(s)");
		}
		var values = new object[args.Length];
		for (int i = 0; i < args.Length; i++) {
			Type p = parameters[i].ParameterType;
			// Strings pass as they are. Enums convert by member name, such as UI_CLICK. GameObject
			// and Component parameters are found by object name. Numbers are parsed with the
			// invariant culture, so decimals use a point.
			values[i] = p == typeof(string) ? args[i] : p.IsEnum ? Enum.Parse(p, args[i]) : p == typeof(GameObject) ? named(args[i]).gameObject
				: typeof(Component).IsAssignableFrom(p) ? named(args[i], p) : Convert.ChangeType(args[i], p, CultureInfo.InvariantCulture);
		}
		// Instance methods run on a component of the declaring type, found by named(), which tries
		// active ones first.
		object instance = method.IsStatic ? null : named(null, type);
		// DoNotWrapExceptions makes the logged message the method's own exception, not a
		// TargetInvocationException.
		method.Invoke(instance, BindingFlags.DoNotWrapExceptions, null, values, null);
	}

	// The scene's object of that name (or the component of that type), an active one first.
	static Component named(string name, Type type = null) {
		// A null name matches every object. A null type means Transform, which each object has, so
		// a plain name lookup finds any object. OrderBy is stable, so ties keep Engine.objects
		// order.
		Component found = Engine.objects.Where(o => name == null || o.name == name).Select(o => o.GetComponent(type ?? typeof(Transform)))
			.Where(c => c != null).OrderBy(c => !c.gameObject.activeInHierarchy).FirstOrDefault();
		if (found == null) {
			throw new Exception("no object " + (name ?? type.Name));
		}
		return found;
	}

	public static string report() {
		var output = new StringBuilder();
		foreach (string line in Debug.lines) {
			output.AppendLine(line);
		}
		Debug.lines.Clear();
		// Text labels count only while enabled. TextMesh labels, such as car plates, always count.
		// Empty texts are dropped.
		var labels = Engine.live<Text>().Where(t => t.enabled).Select(t => Tuple.Create((Component)t, t.text))
			.Concat(Engine.live<TextMesh>().Select(t => Tuple.Create((Component)t, t.text))).Where(l => l.Item2 != "").ToArray();
		foreach (var l in labels) {
			if (!shown.ContainsKey(l.Item1) || shown[l.Item1] != l.Item2) {
				output.AppendLine(l.Item1.transform.parent.gameObject.name + "/" + l.Item1.gameObject.name + ": " + l.Item2);
			}
		}
		// The map is replaced, not merged. A label that disappears or goes empty is forgotten, and
		// it prints again when it comes back, even with its old text.
		shown = labels.ToDictionary(l => l.Item1, l => l.Item2);
		return output.ToString();
	}
}
