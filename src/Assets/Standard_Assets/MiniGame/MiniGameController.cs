/*
 * Runs a daily-bonus prize strip that the player drags or taps to spin for one ticket. A left
 * swipe past a threshold, or the spin button, calls startMovement, which picks a weighted prize
 * and sets the spin's timing and distance. Update then drives the strip along an animation curve
 * and plays pin ticks. When time runs out, displayResult grants the prize of whichever piece last
 * fired its trigger (activePiece) and hands off to that piece's reveal animation. fadeOutBG,
 * called by the piece when it is dismissed, returns the strip to zero and clears isBusy, so only
 * then can a new spin or the back button work.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class MiniGameController : MonoBehaviour
{

	public Transform container;
	public Text freeTicketLabel;
	public RectTransform pieces;
	public float totalLength;
	public MiniGamePieceData[] pieceDatas;

	/// <summary>
	/// Set by MiniGamePiece.OnTriggerEnter2D; displayResult awards this piece's prize, not
	/// winningPiece directly.
	/// </summary>
	public static MiniGamePiece activePiece;

	public Image fadeSprite;

	public GameObject coinRain7Seconds;
	public GameObject coinRain3Seconds;
	public GameObject confettiRain2Seconds;

	/// <summary>
	/// Static so every Update can return early while the mini game is closed.
	/// </summary>
	public static bool isOpen = false;

	public float topSpeed;	
	/// <summary>
	/// True from a paid spin until fadeOutBGAnimation ends; blocks swiping, new spins and the back
	/// button.
	/// </summary>
	public bool isBusy;
	/// <summary>
	/// Time.time when the spin began, or 0 when no spin is running; Update tests it against 0.
	/// </summary>
	public float hasStartedSpinning;
	public float totalSpinDuration;
	public float spinEndTime;
	public MiniGamePiece winningPiece;
	public float currentWheelVelocity;
	public float finalPos;
	public float startPos;
	public float originalFixedDeltaTime;
	public Transform topPin;
	public Transform bottomPin;
	public Vector3 bottomPinOffset;
	public float bottomPinRotationOffset;
	public bool topPinShouldSound;
	public float nextPinSoundTime;

	public Text ticketCountLabel;
	private Rigidbody2D piecesRB;

	/// <summary>
	/// Filled by displayResult for CAR and TIRE prizes and read by the view buttons and by
	/// MiniGamePiece.scaleAnimation.
	/// </summary>
	public static CarData unlockedCarModel;
	public static CarTire unlockedTireModel;
	public Color[] colors;

	private void Start()
	{
		ticketCountLabel.text = DataController.instance.tickets.ToString();
		piecesRB = pieces.gameObject.GetComponent<Rigidbody2D>();
		originalFixedDeltaTime = Time.fixedDeltaTime;
		lastSpeeds = new List<float>();
	}

	private static MiniGameController _instance;

	public static MiniGameController instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<MiniGameController> ();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Each data entry is added realCount times, so the draw is weighted: counts 3 and 1 give 75%
	/// and 25%. The child pieces are then shuffled so that, among several pieces with the same type
	/// and amount, a random one is picked. Returns null if no child piece matches.
	/// </summary>
	private MiniGamePiece chooseWinningPiece()
	{
		var weightedPieceDatas = new List<MiniGamePieceData>();
		for (var i = 0; i < pieceDatas.Length; i++) {
			for (var j =0; j< pieceDatas[i].realCount; j ++) {
				weightedPieceDatas.Add(pieceDatas[i]);
			}
		}
		var chosenPieceData = weightedPieceDatas[ UnityEngine.Random.Range(0, weightedPieceDatas.Count)];

		var pieces = GetComponentsInChildren<MiniGamePiece>();

		// Shuffle pieces array
		for (var i = 0; i < pieces.Length; i++) {
			// Fisher-Yates step: the int overload of Random.Range excludes its upper bound, so rnd
			// lies in i..Length-1.
			var rnd = UnityEngine.Random.Range(i, pieces.Length);
			var temp = pieces[i];
			pieces[i] = pieces[rnd];
			pieces[rnd] = temp;
		}

		for (var i = 0; i < pieces.Length; i++) {
			var piece = pieces[i];
			if (piece.data.type == chosenPieceData.type && piece.data.amount == chosenPieceData.amount) {
				return piece;
			}
		}

		return null;
	}

	private void OnEnable()
	{
		DataController.ticketsChanged += ticketsChanged;
	}

	private void OnDisable()
	{
		DataController.ticketsChanged -= ticketsChanged;
	}


	private void ticketsChanged()
	{
		ticketCountLabel.text = DataController.instance.tickets.ToString();
	}

	/// <summary>
	/// Turns off the garage camera while the mini game is shown; hide turns it back on.
	/// </summary>
	public void display() {
		
		GarageCameraController.instance.GetComponent<Camera>().enabled = false;
		isOpen = true;
		container.gameObject.SetActive (true);
		// Sets each piece's icon and label for its prize type before the strip is seen.
		foreach (var piece in GetComponentsInChildren<MiniGamePiece>()) piece.prepare();
		
		SharedMenusController.instance.displayMiniGameBG ();
		
		MenuSoundController.stopMenuMusic();
		MenuSoundController.startMiniGameMusic();
		
		ApplicationController.analytics.LogScreen("Daily Bonus");
		
	
	}
	
	
	public void hide()
	{
		MenuSoundController.stopMiniGameMusic(false);
		GarageCameraController.instance.GetComponent<Camera>().enabled = true;
		isOpen = false;
		SharedMenusController.instance.hideMiniGameBG ();

		container.gameObject.SetActive (false);
	}

	public void buttonBackClicked ()
	{
		if (isBusy) {
			return;
		}
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);

		hide();
		MenuController.instance.displayActiveScreen();

		MenuSoundController.startMenuMusic();
	}

	public static void buttonViewCarClicked()
	{
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		instance.hide();
		
		MenuController.instance.displaySelectedCarModelInGarage (unlockedCarModel.model);

	}

	public static void buttonViewTireClicked()
	{
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		instance.hide();
		ApplicationController.getCarWithModel(unlockedCarModel.model).lastSelectedTire=unlockedTireModel; 
		
		MenuController.instance.displaySelectedCarModelInGarage (unlockedCarModel.model);
	}

	public void buttonBuyTicketsClicked()
	{
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		LoadingController.display();

		// A successful purchase adds 3 tickets; on failure the store's message is shown in an
		// error popup.
		IAP.purchaseConsumableProduct("ticket_1", (bool success, string message) => {
			LoadingController.hide();
			if (success) {
				DataController.instance.tickets += 3;
			} else {
				PopupController.display(I2.Loc.ScriptLocalization.error, message);
				PopupController.addButton(I2.Loc.ScriptLocalization.ok, null, PopupButtonColor.GRAY);
			}
		});
	}

	private bool isSwipeStarted;
	private float swipeStartWorldPosX;
	private float swipeStartTransformPosX;
	/// <summary>
	/// Rolling window of up to 10 drag offsets, each measured from the swipe start rather than from
	/// the previous frame.
	/// </summary>
	private List<float> lastSpeeds;
	public AnimationCurve wheelAnimation;

	public void buttonSwipeClicked()
	{
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		startMovement ();

	}

	/// <summary>
	/// With no tickets left it shows a buy popup and snaps the strip back to zero, undoing the
	/// drag. Otherwise it takes one ticket and fixes the spin: an 11 to 14 second duration, the
	/// target piece and the distance.
	/// </summary>
	public void startMovement()
	{
		if (isBusy == true) {
			return;
		}
		if (DataController.instance.tickets < 1) {
			
			isSwipeStarted = false;
			PopupController.display(I2.Loc.ScriptLocalization.error, I2.Loc.ScriptLocalization.noticketsleft);
			
			PopupController.addButton(I2.Loc.ScriptLocalization.cancel, null, PopupButtonColor.GRAY);
			PopupController.addButton(I2.Loc.ScriptLocalization.buy, () => {
				buttonBuyTicketsClicked();
				
			}, PopupButtonColor.YELLOW);
			
			pieces.GetComponent<RectTransform>().localPosition = Vector3.zero;
			return;
		}
		isBusy = true;
		DataController.instance.tickets--;

		var speedSum = 0f;

		foreach (var item in lastSpeeds) {
			speedSum += item;
		}

		var handSpeed = 0f;
		if (lastSpeeds.Count > 0) {
			handSpeed = speedSum / lastSpeeds.Count;
			handSpeed = Mathf.Clamp(handSpeed, -12, -1);
		}
		topSpeed = UnityEngine.Random.Range(-12f,-8f);
		hasStartedSpinning = Time.time;
		totalSpinDuration = UnityEngine.Random.Range(11f,14f);
		spinEndTime = hasStartedSpinning + totalSpinDuration;
		winningPiece = chooseWinningPiece ();
		startPos = pieces.anchoredPosition.x;
		// Adds floor(10000 / totalLength) full loops plus a random offset of -94 to 120. Example:
		// totalLength 3000 adds 3 × 3000 = 9000, so the strip makes about three loops before
		// stopping near the chosen piece.
		finalPos = winningPiece.transform.localPosition.x + totalLength*Mathf.FloorToInt(10000f/(totalLength )) +UnityEngine.Random.Range (-94f, 120f);

	}

	/// <summary>
	/// Adds a car once for each locked tire it has, so cars with more locked tires are more likely.
	/// Returns the first car when no owned car has a locked tire.
	/// </summary>
	public static CarData getRandomUnlockedCar()
	{		
		var carsByLockedTire = new List<CarData>();
		foreach (var item in ApplicationController.instance.cars) {
			if (item.isPurchased) {
				foreach (var tire in item.availableTires) {
					if (!DataController.instance.isGarageItemPurchased(item.model, tire)) {
						carsByLockedTire.Add(item);
					}
				}
			}
		}
		if (carsByLockedTire.Count == 0) {
			return ApplicationController.instance.cars[0];
		}
		return carsByLockedTire[UnityEngine.Random.Range(0, carsByLockedTire.Count)];
	}

	/// <summary>
	/// Falls back to the car's last tire when all of its tires are owned.
	/// </summary>
	public static CarTire getRandomLockedTireForCar(CarData car)
	{
		var lockedTires = new List<CarTire>();
		foreach (var tire in car.availableTires) {
			if (!DataController.instance.isGarageItemPurchased(car.model, tire)) {
				lockedTires.Add(tire);
			}
		}
		if (lockedTires.Count == 0) {
			return car.availableTires[car.availableTires.Length-1];
		}
		return lockedTires[UnityEngine.Random.Range(0, lockedTires.Count)];
	}

	/// <summary>
	/// Takes the first unpurchased car in list order, or the last car when all are owned.
	/// </summary>
	public static CarData getNextLockedCar()
	{
		foreach (var item in ApplicationController.instance.cars) {
			if (item.isPurchased == false) {
				return item;
			}
		}
		return ApplicationController.instance.cars[ApplicationController.instance.cars.Count-1];
	}

	private IEnumerator displayResult()
	{
		MenuSoundController.stopMiniGameMusic(true);
		// Cleared before the first yield so that Update, which starts this coroutine, does not
		// start it again on later frames.
		hasStartedSpinning = 0;
		yield return new WaitForSeconds(1);
		fadeSprite.enabled = true;
		fadeSprite.color = new Color(1, 1, 1, 0);
		activePiece.scaleAndDisplay();
		if (activePiece.data.particleGO != null) {
			activePiece.data.particleGO.SetActive(true);
		}

		// Coin prizes also pass the piece's waitDuration to the shared coin counter animation.
		if (activePiece.data.type == MiniGamePieceType.COIN) {
			SharedMenusController.coinChangeAnimationDuration = activePiece.data.waitDuration;
			DataController.instance.coins+=activePiece.data.amount;
			
		} else if (activePiece.data.type == MiniGamePieceType.TICKET) {
			DataController.instance.tickets+=activePiece.data.amount;
		} else if (activePiece.data.type == MiniGamePieceType.CAR) {
			unlockedCarModel = getNextLockedCar();
			DataController.instance.setCarPurchased(unlockedCarModel.model, true);
			DataController.instance.lastSelectedCarIndex = unlockedCarModel.index;
		} else if (activePiece.data.type == MiniGamePieceType.TIRE) {
			// The car is picked first and then one of its locked tires, and both become the
			// garage's current selection.
			unlockedCarModel = getRandomUnlockedCar();
			unlockedTireModel = getRandomLockedTireForCar(unlockedCarModel);
			DataController.instance.lastSelectedCarIndex = unlockedCarModel.index;
			DataController.instance.setLastSelectedTiresForCar(unlockedCarModel.model, unlockedTireModel.index);
			DataController.instance.setGarageItemPurchased(unlockedCarModel.model, unlockedTireModel);
		} 


		var startTime = Time.time;
		// Alpha rises with elapsed time, so the black overlay reaches about 0.5 after half a
		// second.
		while (startTime+0.5f > Time.time) {
			fadeSprite.color = new Color(0, 0, 0, (Time.time-startTime));
			yield return new WaitForEndOfFrame();
		}
	}

	public static void fadeOutBG(bool startMusic)
	{
		instance.StartCoroutine(instance.fadeOutBGAnimation(startMusic));
	}

	/// <summary>
	/// Fades the overlay from about 0.5 alpha to 0 over half a second, then tweens the strip back
	/// to zero. After that tween it hides all three particle effects and clears isBusy.
	/// </summary>
	private IEnumerator fadeOutBGAnimation(bool startMusic)
	{
		
		var startTime = Time.time;
		while (startTime+0.5f > Time.time) {
			fadeSprite.color = new Color(0, 0, 0, (startTime+0.5f-Time.time));
			yield return new WaitForEndOfFrame();
		}
		fadeSprite.enabled = false;
		Go.to (pieces, 0.5f, new GoTweenConfig().anchoredPosition(new Vector2(0, 0)).setEaseType(GoEaseType.CircInOut));
		yield return new WaitForSeconds(0.5f);
		coinRain3Seconds.SetActive(false);
		coinRain7Seconds.SetActive(false);
		confettiRain2Seconds.SetActive(false);
		isBusy = false;
		if (startMusic) {
			MenuSoundController.startMiniGameMusic();
		}
	}
		
	private void Update()
	{
		if (isOpen == false) {
			return;
		}
		if (isBusy == false) {
			// Records the strip's world x and the pointer's world x, projected at a fixed depth,
			// so later frames can move the strip by the pointer's offset.
			if (Input.GetMouseButtonDown(0)) {
				isSwipeStarted = true;
				swipeStartTransformPosX = pieces.position.x;
				swipeStartWorldPosX = MenuController.instance.menuCamera.ScreenToWorldPoint( new Vector3(Input.mousePosition.x, Input.mousePosition.y, 1.247f)).x;
			} else if (isSwipeStarted == true && Input.GetMouseButton(0) == true) {
				var difference = MenuController.instance.menuCamera.ScreenToWorldPoint( new Vector3(Input.mousePosition.x, Input.mousePosition.y, 1.247f)).x - swipeStartWorldPosX;
				lastSpeeds.Add(difference);
				if (lastSpeeds.Count > 10) {
					lastSpeeds.RemoveAt(0);
				}
				// Only leftward drags move the strip.
				if (difference < 0) {
					pieces.position =  new Vector3((difference + swipeStartTransformPosX), pieces.position.y, pieces.position.z);
				}
			} else if (Input.GetMouseButtonUp(0)) {
				isSwipeStarted = false;
			}
			
			if (isSwipeStarted) {
				// A drag that pulls the strip more than 100 units left starts the paid spin.
				if (pieces.anchoredPosition.x < -100f) {
					startMovement();
				}
			}
		}
		
		if (hasStartedSpinning > 0) {

			if (Time.time < spinEndTime) {
				var lastPos = pieces.anchoredPosition.x;
				// The curve value t maps position to startPos + t × -(finalPos + startPos), so t =
				// 1 lands on -finalPos. C# % keeps the sign of the left side, so the leftward
				// position wraps within (-totalLength, 0].
				pieces.anchoredPosition = new Vector2(( wheelAnimation.Evaluate((Time.time-hasStartedSpinning)/(totalSpinDuration))*-1 *(finalPos + startPos)+startPos)% totalLength, pieces.anchoredPosition.y);
				// Positive while the strip moves left, in units per second.
				currentWheelVelocity = (lastPos-pieces.anchoredPosition.x)/Time.deltaTime;
			} else {
				// The pin sound code below still runs on this frame.
				StartCoroutine(displayResult());
			}
			
			// Below 500 units/s, a tick plays each time the top pin swings back from 200–350
			// degrees to near 0, which follows the pin's own motion.
			if (currentWheelVelocity < 500f) {
				if (!topPinShouldSound) {
					if (topPin.localEulerAngles.z > 200f && topPin.localEulerAngles.z < 350f) {
						topPinShouldSound = true;
					}
				}
				
				if (topPinShouldSound) {
					if (topPin.localEulerAngles.z < 20f || topPin.localEulerAngles.z > 350f) {
						topPinShouldSound = false;
						MenuSoundController.instance.playFromPool(AudioType.UI_MINIGAMETICK);
					}
				}
			} else {
				if (nextPinSoundTime < Time.time) {
					MenuSoundController.instance.playFromPool(AudioType.UI_MINIGAMETICK);
					// Above that speed the tick is timed instead. For example, at 2343 units/s the
					// gap is 234.3 / 2343 = 0.1 s.
					nextPinSoundTime = Time.time + 234.3f/currentWheelVelocity;
				}
			}
		}


		// The bottom pin mirrors the top pin: y, rotation and scale are negated, and then the
		// offset is added.
		bottomPin.localPosition = new Vector3(topPin.localPosition.x, - topPin.localPosition.y, topPin.localPosition.z)+bottomPinOffset;
		bottomPin.localEulerAngles = -topPin.localEulerAngles;
		bottomPin.localScale = -topPin.localScale;
	}


}
