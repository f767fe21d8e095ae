/*
 * Runs the garage screen, where the player browses cars, previews and buys paint colors, tires and
 * decals, buys cars and stat upgrades with coins, and edits the license plate. displaySelectedCar
 * rebuilds everything for currentCarIndex: it spawns the car model, rebuilds the three item
 * pickers, refreshes the stat bars and upgrade labels, and then either records the car as the
 * usable choice or shows the purchase bar. Clicking an owned or free item applies it at once. A
 * priced, unowned item is previewed and held in currentGarageItem, and buy or cancel then commits
 * it or rolls back to the lastSelectedUsable fields. Update polls the on-screen keyboard that
 * plateClicked opens.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

/// <summary>
/// Reached through the static instance property, which picks whichever GarageController
/// FindObjectOfType returns first.
/// </summary>
public class GarageController : MonoBehaviour {

	public GameObject containerGO;
	public GameObject pickerBGGO;
	public GameObject nextCarGO;	
	public GameObject previousCarGO;
  public GameObject currentCarGO;
  public GameObject purchasePriceContainerGO;
  public Text purchasePrice;
  public Image extraLifeSprite;
  public GameObject testDriveGO;
  public Text testDriveText;
  public GameObject nextButtonGO;
  public GameObject backButtonGO;
  public GameObject buyButtonGO;
  public GameObject cancelButtonGO;
  public GameObject upgradesButtonGO;
  public GameObject rimsButtonGO;

  public CarController currentCar;
  public Transform carContainer;
  /// <summary>
  /// Holds the running highlight coroutine so a new upgrade click can stop it first; the coroutine
  /// clears it when it ends.
  /// </summary>
  IEnumerator lastUpgradeAnimationEnumerator;
  /// <summary>
  /// The four highlight widgets are slid across a stat row by animateUpgradeHighlight, and only one
  /// is visible at a time.
  /// </summary>
  public RectTransform highlightMaxSpeed;
  public RectTransform highlightAcceleration;
  public RectTransform highlightHandling;
  public RectTransform highlightBraking;
  /// <summary>
  /// updateCarStats sets each bar's anchorMax.x to the stat over a fixed scale; the Upgrade bars
  /// use the upgraded values.
  /// </summary>
  public RectTransform barMaxSpeed;
  public RectTransform barAcceleration;
  public RectTransform barHandling;
  public RectTransform barBraking;
  public RectTransform barMaxSpeedUpgrade;
  public RectTransform barAccelerationUpgrade;
  public RectTransform barHandlingUpgrade;
  public RectTransform barBrakingUpgrade;

	/// <summary>
	/// Index into ApplicationController.instance.cars; next and previous wrap it around in both
	/// directions.
	/// </summary>
	public int currentCarIndex;
  public GameObject carColorPrefab;
  public GameObject carDecalPrefab;
  public GameObject carTirePrefab;
  /// <summary>
  /// The priced, unowned item being previewed while the purchase bar is up; disablePurchaseBar sets
  /// it back to null.
  /// </summary>
  GarageItem currentGarageItem;
  /// <summary>
  /// Last owned choices, reapplied when a preview is cancelled or the purchase bar closes.
  /// </summary>
  CarColor lastSelectedUsableColor;
  CarDecal lastSelectedUsableDecal;
  CarTire lastSelectedUsableTires;  
  /// <summary>
  /// The car that cancel returns to from an unowned car; it is set only when an owned car is shown
  /// or a car is bought.
  /// </summary>
  int lastSelectedUsableCarIndex;

  public Color selectedTabColor;
  public Color normalTabColor;

  public ScrollRect decalDragScrollView;
  public ScrollRect tireDragScrollView;

  public GarageTab colorsTab;
  public GarageTab tiresTab;
  public GarageTab decalsTab;

  /// <summary>
  /// Set by both pairs of drag callbacks, so the four callbacks share this one static flag.
  /// </summary>
  public static bool isScrollerDragging;

  public Sprite itemUnselectedSprite;
  public Sprite itemSelectedSprite;

  /// <summary>
  /// Non-null while the plate keyboard is open; Update polls it each frame and plateClicked will
  /// not open a second one.
  /// </summary>
  public static TouchScreenKeyboard keyboard;

  public GarageTab upgradesTab;
  public Text upgradeMaxSpeedCoinLabel;
  public Text upgradeAccelerationCoinLabel;
  public Text upgradeHandlingCoinLabel;
  public Text upgradeBrakingCoinLabel;

  public GameObject upgradeMaxSpeedCoinSprite;
  public GameObject upgradeAccelerationCoinSprite;
  public GameObject upgradeHandlingCoinSprite;
  public GameObject upgradeBrakingCoinSprite;
  public GameObject upgradeMaxSpeedPercent;
  public GameObject upgradeAccelerationPercent;
  public GameObject upgradeHandlingPercent;
  public GameObject upgradeBrakingPercent;

  public Image shareIcon;

  /// <summary>
  /// Lets buttonUpgradeClicked pick each stat's level-increase method and call it only after the
  /// coin check passes.
  /// </summary>
  delegate void IncreaseUpgradeLevelDelegate();

  /// <summary>
  /// Raised with true whenever a tab opens, and with false when a tab closes while the garage
  /// container is visible.
  /// </summary>
  public delegate void bottomMenuExpandedHandler(bool isExpanded);
  public static event bottomMenuExpandedHandler bottomMenuExpanded;

  static GarageController _instance;
  /// <summary>
  /// Found with FindObjectOfType on first use and cached; Unity's null comparison on a destroyed
  /// object makes it search again.
  /// </summary>
  public static GarageController instance {
    get {
      if (_instance == null) {
        _instance = (GarageController)FindObjectOfType(typeof(GarageController));
      }
      return _instance;
    }
  }

  public void scrollerDragStarted() {
    isScrollerDragging = true;
  }

  public void scrollerDragFinished() {
    isScrollerDragging = false;
  }

  public void tireDragStarted() {
    isScrollerDragging = true;
  }

  public void tireDragFinished() {
    isScrollerDragging = false;
  }

  /// <summary>
  /// Restores the saved car index before the first build; displaySelectedCar indexes cars with it,
  /// so it must be within range.
  /// </summary>
  private void Start() {
    currentCarIndex = DataController.instance.lastSelectedCarIndex;
    displaySelectedCar();
  }

  /// <summary>
  /// Subscribes and unsubscribes in pairs, so plate clicks are handled only while this component is
  /// enabled.
  /// </summary>
  private void OnEnable() {
    PlateCollider.plateClicked += plateClicked;
  }

  private void OnDisable() {
    PlateCollider.plateClicked -= plateClicked;
  }

  /// <summary>
  /// Hides all four highlights and shows the given one. Each frame it sets the anchor x to
  /// elapsed/0.4 for 0.5 s: at 0.2 s that is 0.5, at 0.4 s it is 1.0, and near the end about 1.25,
  /// so the widget runs past the row's right edge before it is hidden.
  /// </summary>
  IEnumerator animateUpgradeHighlight(RectTransform sectionWidget) {
    float start = Time.time;
    highlightAcceleration.gameObject.SetActive(false);
    highlightBraking.gameObject.SetActive(false);
    highlightHandling.gameObject.SetActive(false);
    highlightMaxSpeed.gameObject.SetActive(false);
    sectionWidget.gameObject.SetActive(true);
    while (Time.time < start + 0.5f) {
      sectionWidget.anchorMin = new Vector2((Time.time - start) / 0.4f, 0.5f);
      sectionWidget.anchorMax = new Vector2((Time.time - start) / 0.4f, 0.5f);
      yield return new WaitForEndOfFrame();
    }
    // Cleared before hiding, so startUpgradeAnimation does not try to stop a coroutine that has
    // already finished.
    lastUpgradeAnimationEnumerator = null;
    sectionWidget.gameObject.SetActive(false);
  }

  /// <summary>
  /// Destroys the previous car object and spawns the prefab loaded from "Cars/" plus the model
  /// name. Removing its BoxCollider and Rigidbody takes the display car out of physics.
  /// </summary>
  void displaySelectedCar() {
    if (currentCarGO != null) {
      Destroy(currentCarGO);
    }
    currentCarGO = (GameObject)GameObject.Instantiate(Resources.Load("Cars/" + ApplicationController.instance.cars[currentCarIndex].model));
    currentCar = currentCarGO.GetComponent<CarController>();
    Destroy(currentCarGO.GetComponent<BoxCollider>());
    Destroy(currentCarGO.GetComponent<Rigidbody>());
    currentCar.shadowGameTransform.gameObject.SetActive(false);
    // Parented to the container first, so the zeroed local position and rotation place it at the
    // container's pivot.
    currentCarGO.transform.parent = carContainer;
    currentCarGO.transform.localPosition = Vector3.zero;
    currentCarGO.transform.localEulerAngles = Vector3.zero;
    
    // The saved choices are copied now so that cancel and disablePurchaseBar have something to
    // roll back to for this car.
    lastSelectedUsableColor = currentCar.carData.lastSelectedColor;
    lastSelectedUsableDecal = currentCar.carData.lastSelectedDecal;
    lastSelectedUsableTires = currentCar.carData.lastSelectedTire;

    currentCar.turnStopsOn();
    currentCar.setPlate(currentCar.plate);
    updateCarStats();
    updateCarColors();
    updateCarTires();
    updateCarDecals();
    updateCarUpgrades();
    // Applied after the update calls, because those assign each item's isselected image to the new
    // buttons, and the selected marker must go on those new buttons.
    setCarDecal(currentCar, lastSelectedUsableDecal);
    setCarTire(currentCar, lastSelectedUsableTires);
    setCarColor(currentCar, lastSelectedUsableColor);

    // A car without extra life shows the sprite at 20% alpha instead of hiding it.
    if (ApplicationController.getCarWithModel(currentCar.model).hasExtraLife) {
      extraLifeSprite.color = Color.white;
    } else {
      extraLifeSprite.color = new Color(1.0f, 1.0f, 1.0f, 0.2f);
    }

    shareIcon.gameObject.SetActive(ApplicationController.getCarWithModel(currentCar.model).isPurchased);

    // The localized text has "%1" replaced with the hours left for the free car.
    if (DataController.instance.hoursLeftForFreeCar(currentCar.model) > 0) {
      testDriveGO.SetActive(true);
      testDriveText.text = ScriptLocalization.freecardescription.Replace("%1", DataController.instance.hoursLeftForFreeCar(currentCar.model).ToString());
    } else {
      testDriveGO.SetActive(false);
    }

    // An owned car becomes the usable choice and is saved; an unowned one closes every tab and
    // shows its price.
    if (currentCar.carData.isPurchased) {
      lastSelectedUsableCarIndex = currentCarIndex;
      DataController.instance.lastSelectedCarIndex = currentCarIndex;
      disablePurchaseBar();
    } else {
      deactivateAllTabs();
      activatePurchaseBar(currentCar);
    }
  }

  /// <summary>
  /// Takes either a GarageItem, whose price is shown and which is remembered as currentGarageItem,
  /// or a CarController, whose price is shown without touching currentGarageItem. It then swaps the
  /// tabs and navigation for the buy and cancel buttons.
  /// </summary>
  void activatePurchaseBar(object item) {
    purchasePriceContainerGO.SetActive(true);
    if (item is GarageItem) {
      // N0 formats with group separators and no decimals, so 12500 becomes "12,500" under an
      // English culture.
      purchasePrice.text = ((GarageItem)item).price.ToString("N0");
      currentGarageItem = (GarageItem)item;
    } else 
    if (item is CarController) {
      purchasePrice.text = ((CarController)item).carData.price.ToString("N0");
    }

    colorsTab.button.SetActive(false);
    decalsTab.button.SetActive(false);
    tiresTab.button.SetActive(false);
    upgradesTab.button.SetActive(false);
    backButtonGO.SetActive(false);
    nextButtonGO.SetActive(false);
    buyButtonGO.SetActive(true);
    cancelButtonGO.SetActive(true);
  }

  /// <summary>
  /// Restores the tabs and navigation, then reapplies the last owned item of whichever type was
  /// being previewed. After a purchase those fields already hold the bought item, so it stays on
  /// the car.
  /// </summary>
  void disablePurchaseBar() {
    purchasePriceContainerGO.SetActive(false);
    colorsTab.button.SetActive(true);
    decalsTab.button.SetActive(true);
    tiresTab.button.SetActive(true);
    upgradesTab.button.SetActive(true);
    backButtonGO.SetActive(true);
    nextButtonGO.SetActive(true);
    buyButtonGO.SetActive(false);
    cancelButtonGO.SetActive(false);

    if (currentGarageItem is CarColor) {
      setCarColor(currentCar, lastSelectedUsableColor);
    }
    if (currentGarageItem is CarDecal) {
      setCarDecal(currentCar, lastSelectedUsableDecal);
    }
    if (currentGarageItem is CarTire) {
      setCarTire(currentCar, lastSelectedUsableTires);
    }
    currentGarageItem = null;
  }

  /// <summary>
  /// Linear search matching the button that the update methods stored in relatedGameObject; returns
  /// null when nothing matches.
  /// </summary>
  CarColor getCarColorByGameObject(GameObject go) {
    for (int i = 0; i < currentCar.carData.availableColors.Length; i++) {
      if (currentCar.carData.availableColors[i].relatedGameObject == go) {
        return currentCar.carData.availableColors[i];
      }
    }
    return null;
  }

  CarTire getCarTireByGameObject(GameObject go) {
    for (int i = 0; i < currentCar.carData.availableTires.Length; i++) {
      if (currentCar.carData.availableTires[i].relatedGameObject == go) {
        return currentCar.carData.availableTires[i];
      }
    }
    return null;
  }

  CarDecal getCarDecalByGameObject(GameObject go) {
    for (int i = 0; i < currentCar.carData.availableDecals.Length; i++) {
      if (currentCar.carData.availableDecals[i].relatedGameObject == go) {
        return currentCar.carData.availableDecals[i];
      }
    }
    return null;
  }

  /// <summary>
  /// Items with a price of 0 are always usable. Either way the color is applied at the end, so an
  /// unowned color is shown as a preview while the purchase bar is up.
  /// </summary>
  public void buttonColorClicked(CarColor color) {
    MenuSoundController.instance.playFromPool(AudioType.UI_SPRAY);
    if (color.price > 0 && !DataController.instance.isGarageItemPurchased(currentCar.model, color)) {
      activatePurchaseBar(color);
    } else {
      lastSelectedUsableColor = color;
      currentCar.carData.lastSelectedColor = color;
      disablePurchaseBar();
    }
    setCarColor(currentCar, color);
  }

  /// <summary>
  /// Same flow as colors: a priced, unowned tire is previewed behind the purchase bar, and anything
  /// else becomes the saved usable tire.
  /// </summary>
  public void buttonTireClicked(CarTire tire) {
    MenuSoundController.instance.playFromPool(AudioType.UI_WRENCH);
    if (tire.price > 0 && !DataController.instance.isGarageItemPurchased(currentCar.model, tire)) {
      activatePurchaseBar(tire);
    } else {
      lastSelectedUsableTires = tire;
      currentCar.carData.lastSelectedTire = tire;
      disablePurchaseBar();
    }
    setCarTire(currentCar, tire);
  }

  /// <summary>
  /// Same flow for decals, with the sticker sound.
  /// </summary>
  public void buttonDecalClicked(CarDecal decal) {
    MenuSoundController.instance.playFromPool(AudioType.UI_STICKER);
    if (decal.price > 0 && !DataController.instance.isGarageItemPurchased(currentCar.model, decal)) {
      activatePurchaseBar(decal);
    } else {
      lastSelectedUsableDecal = decal;
      currentCar.carData.lastSelectedDecal = decal;
      disablePurchaseBar();
    }
    setCarDecal(currentCar, decal);
  }
  
  public void buttonNextCarClicked() {
    MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
    // Wraps to the first car: with 5 cars, index 4 becomes (4 + 1) % 5 = 0.
    currentCarIndex = (currentCarIndex + 1) % ApplicationController.instance.cars.Count;
    displaySelectedCar();
  }

  /// <summary>
  /// Applies the decal, resets every item's marker to unselected, then marks the chosen one. The
  /// null checks cover items whose picker buttons have not been built.
  /// </summary>
  void setCarDecal(CarController car, CarDecal decal) {
    car.setDecal(decal);
    foreach (CarDecal d in car.carData.availableDecals) {
      if (d.isselected != null) {
        d.isselected.sprite = itemUnselectedSprite;
      }
    }
    if (decal.isselected != null) {
      decal.isselected.sprite = itemSelectedSprite;
    }
  }

  void setCarTire(CarController car, CarTire tire) {
    car.setTires(tire);
    foreach (CarTire d in car.carData.availableTires) {
      if (d.isselected != null) {
        d.isselected.sprite = itemUnselectedSprite;
      }
    }
    if (tire.isselected != null) {
      tire.isselected.sprite = itemSelectedSprite;
    }
  }

  void setCarColor(CarController car, CarColor col) {
    car.setColor(col);
    foreach (CarColor c in car.carData.availableColors) {
      if (c.isselected != null) {
        c.isselected.sprite = itemUnselectedSprite;
      }
    }
    if (col.isselected != null) {
      col.isselected.sprite = itemSelectedSprite;
    }
  }

	/// <summary>
	/// activatePurchaseBar hides the next button, so through the UI this runs only while no
	/// purchase is pending.
	/// </summary>
	public void buttonNextClicked() {
    MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
    ApplicationController.selectedCar = currentCar.model;
		instance.hide();
		LevelMenuController.instance.display();
	}
	
  /// <summary>
  /// Falls back to index 0 when the model is not found; if the model appears more than once, the
  /// last match wins.
  /// </summary>
  public void displayCarModel(string model) {
    currentCarIndex = 0;
    for (int i = 0; i < ApplicationController.instance.cars.Count; i++) {
      if (ApplicationController.instance.cars[i].model == model) {
        currentCarIndex = i;
      }
    }
    displaySelectedCar();
  }

  /// <summary>
  /// Three cases. An unowned car with enough coins is bought. For an owned car, the previewed
  /// currentGarageItem is bought if the coins cover its price. Anything else opens a popup, for
  /// example a car priced 1500 with 1000 coins.
  /// </summary>
  public void buttonBuyClicked() {
    if (!currentCar.carData.isPurchased && DataController.instance.coins >= currentCar.carData.price) {
      currentCar.carData.isPurchased = true;
      lastSelectedUsableCarIndex = currentCarIndex;
      DataController.instance.lastSelectedCarIndex = currentCarIndex;
      DataController.instance.removeCoins(currentCar.carData.price);
      disablePurchaseBar();
      MenuSoundController.instance.playFromPool(AudioType.UI_PURCHASE);
      ApplicationController.analytics.LogEvent("Garage", "Car Purchased", currentCar.model, currentCar.carData.price);
    } else if (currentCar.carData.isPurchased && DataController.instance.coins >= currentGarageItem.price) {
      DataController.instance.setGarageItemPurchased(currentCar.model, currentGarageItem);
      DataController.instance.removeCoins(currentGarageItem.price);
      // Hides the purchase badge on the item's picker button; the button prefab must have a child
      // named "purchase".
      currentGarageItem.relatedGameObject.transform.FindChild("purchase").gameObject.SetActive(false);
      if (currentGarageItem is CarColor) {
        ApplicationController.analytics.LogEvent("Garage", "Color Purchased", currentGarageItem.index.ToString(), currentGarageItem.price);
        // Play Games events are counted only when the player is signed in.
        if (PlayGameServices.isSignedIn()) {
          PlayGameServices.incrementEvent("EVENT_ID_COLOR_PURCHASED", 1);
        }
        lastSelectedUsableColor = (CarColor)currentGarageItem;
        currentCar.carData.lastSelectedColor = (CarColor)currentGarageItem;
      } else if (currentGarageItem is CarDecal) {
        ApplicationController.analytics.LogEvent("Garage", "Decal Purchased", currentGarageItem.index.ToString(), currentGarageItem.price);
        if (PlayGameServices.isSignedIn()) {
          PlayGameServices.incrementEvent("EVENT_ID_DECAL_PURCHASED", 1);
        }
        lastSelectedUsableDecal = (CarDecal)currentGarageItem;
        currentCar.carData.lastSelectedDecal = (CarDecal)currentGarageItem;
      } else if (currentGarageItem is CarTire) {
        ApplicationController.analytics.LogEvent("Garage", "Tire Purchased", currentGarageItem.index.ToString(), currentGarageItem.price);
        if (PlayGameServices.isSignedIn()) {
          PlayGameServices.incrementEvent("EVENT_ID_TIRE_PURCHASED", 1);
        }
        lastSelectedUsableTires = (CarTire)currentGarageItem;
        currentCar.carData.lastSelectedTire = (CarTire)currentGarageItem;
      }
      // Runs after the usable fields were set to the bought item, so the rollback in
      // disablePurchaseBar keeps it on the car.
      disablePurchaseBar();
      MenuSoundController.instance.playFromPool(AudioType.UI_PURCHASE);
    } else {
      // "No" only closes the popup; "yes" opens the store.
      PopupController.display(ScriptLocalization.error, ScriptLocalization.notenoughcoinsforitem);
      PopupController.addButton(ScriptLocalization.no, null, PopupButtonColor.GRAY);
      PopupController.addButton(ScriptLocalization.yes, () => {
        StoreController.instance.display();
      }, PopupButtonColor.YELLOW);
    }
  }

  /// <summary>
  /// For an unowned car this returns to the last usable car and rebuilds. For an owned car it
  /// reverts the previewed item. disablePurchaseBar then closes the bar in both cases.
  /// </summary>
  public void buttonCancelClicked() {
    MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
    if (!currentCar.carData.isPurchased) {
      currentCarIndex = lastSelectedUsableCarIndex;
      displaySelectedCar();
    } else {
      if (currentGarageItem is CarColor) {
        setCarColor(currentCar, lastSelectedUsableColor);
      } else if (currentGarageItem is CarTire) {
        setCarTire(currentCar, lastSelectedUsableTires);
      } else if (currentGarageItem is CarDecal) {
        setCarDecal(currentCar, lastSelectedUsableDecal);
      }
    }
    disablePurchaseBar();
  }

  public void buttonPreviousCarClicked() {
    MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
    // Count is added before the modulo because C# % keeps the sign: with 5 cars, index 0 gives (-1
    // + 5) % 5 = 4.
    currentCarIndex = ((currentCarIndex - 1) + ApplicationController.instance.cars.Count) % ApplicationController.instance.cars.Count;
    displaySelectedCar();
  }

  /// <summary>
  /// Stops the previous highlight first, so two coroutines never move widgets at the same time.
  /// </summary>
  void startUpgradeAnimation(RectTransform rect) {
    if (lastUpgradeAnimationEnumerator != null) {
      StopCoroutine(lastUpgradeAnimationEnumerator);
    }
    lastUpgradeAnimationEnumerator = animateUpgradeHighlight(rect);
    StartCoroutine(lastUpgradeAnimationEnumerator);
  }

  /// <summary>
  /// "maxSpeed", "acceleration" and "handling" select those stats, and any other string means
  /// braking. A maxed stat returns before any animation. Otherwise the highlight starts before the
  /// coin check, so it plays even when the popup follows.
  /// </summary>
  public void buttonUpgradeClicked(string upgradeType) {
    int price = 0;
    IncreaseUpgradeLevelDelegate incrementCall = null;
    switch (upgradeType) {
      case "maxSpeed":
        if (currentCar.carData.maxSpeedUpgradeLevel >= currentCar.carData.maxSpeedMaxUpgrades) {
          return;
        }
        price = currentCar.carData.upgradeMaxSpeedPrice;
        incrementCall = currentCar.carData.increaseMaxSpeedUpgradeLevel;
        startUpgradeAnimation(highlightMaxSpeed);
        break;
      case "acceleration":
        if (currentCar.carData.accelerationUpgradeLevel >= currentCar.carData.accelerationMaxUpgrades) {
          return;
        }
        price = currentCar.carData.upgradeAccelerationPrice;
        incrementCall = currentCar.carData.increaseAccelerationUpgradeLevel;
        startUpgradeAnimation(highlightAcceleration);
        break;
      case "handling":
        if (currentCar.carData.handlingUpgradeLevel >= currentCar.carData.handlingMaxUpgrades) {
          return;
        }
        price = currentCar.carData.upgradeHandlingPrice;
        incrementCall = currentCar.carData.increaseHandlingUpgradeLevel;
        startUpgradeAnimation(highlightHandling);
        break;
      default:
        if (currentCar.carData.brakingUpgradeLevel >= currentCar.carData.brakingMaxUpgrades) {
          return;
        }
        price = currentCar.carData.upgradeBrakingPrice;
        incrementCall = currentCar.carData.increaseBrakingUpgradeLevel;
        startUpgradeAnimation(highlightBraking);
        break;
    }
    // The level is raised only after the price is subtracted, and both displays are then refreshed
    // to show the new bar and the next price.
    if (DataController.instance.coins >= price) {
      DataController.instance.coins -= price;
      incrementCall();
      updateCarStats();
      updateCarUpgrades();
      MenuSoundController.instance.playFromPool(AudioType.UI_PURCHASE);
    } else {
      displayInsufficentCreditsForUpgradeMessage();
    }
  }

  void displayInsufficentCreditsForUpgradeMessage() {
    PopupController.display(ScriptLocalization.error, ScriptLocalization.notenoughcoinsforupgrade);
    PopupController.addButton(ScriptLocalization.no, null, PopupButtonColor.GRAY);
    PopupController.addButton(ScriptLocalization.yes, () => {
      StoreController.instance.display();
    }, PopupButtonColor.YELLOW);
  }

  /// <summary>
  /// For each stat, a maxed one hides its coin and percent widgets and shows the localized max text
  /// in grey; otherwise it shows the next price in amber.
  /// </summary>
  void updateCarUpgrades() {
    if (currentCar.carData.maxSpeedUpgradeLevel >= currentCar.carData.maxSpeedMaxUpgrades) {
      upgradeMaxSpeedCoinSprite.SetActive(false);
      upgradeMaxSpeedPercent.SetActive(false);
      upgradeMaxSpeedCoinLabel.text = ScriptLocalization.maxreached;
      upgradeMaxSpeedCoinLabel.color = new Color(0.54f, 0.54f, 0.54f);
    } else {
      upgradeMaxSpeedCoinSprite.SetActive(true);
      upgradeMaxSpeedPercent.SetActive(true);
      upgradeMaxSpeedCoinLabel.text = currentCar.carData.upgradeMaxSpeedPrice.ToString("N0");
      upgradeMaxSpeedCoinLabel.color = new Color(1.0f, 0.76f, 0.0f);
    }

    if (currentCar.carData.accelerationUpgradeLevel >= currentCar.carData.accelerationMaxUpgrades) {
      upgradeAccelerationCoinSprite.SetActive(false);
      upgradeAccelerationPercent.SetActive(false);
      upgradeAccelerationCoinLabel.text = ScriptLocalization.maxreached;
      upgradeAccelerationCoinLabel.color = new Color(0.54f, 0.54f, 0.54f);
    } else {
      upgradeAccelerationCoinSprite.SetActive(true);
      upgradeAccelerationPercent.SetActive(true);
      upgradeAccelerationCoinLabel.text = currentCar.carData.upgradeAccelerationPrice.ToString("N0");
      upgradeAccelerationCoinLabel.color = new Color(1.0f, 0.76f, 0.0f);
    }

    if (currentCar.carData.handlingUpgradeLevel >= currentCar.carData.handlingMaxUpgrades) {
      upgradeHandlingCoinSprite.SetActive(false);
      upgradeHandlingPercent.SetActive(false);
      upgradeHandlingCoinLabel.text = ScriptLocalization.maxreached;
      upgradeHandlingCoinLabel.color = new Color(0.54f, 0.54f, 0.54f);
    } else {
      upgradeHandlingCoinSprite.SetActive(true);
      upgradeHandlingPercent.SetActive(true);
      upgradeHandlingCoinLabel.text = currentCar.carData.upgradeHandlingPrice.ToString("N0");
      upgradeHandlingCoinLabel.color = new Color(1.0f, 0.76f, 0.0f);
    }

    if (currentCar.carData.brakingUpgradeLevel >= currentCar.carData.brakingMaxUpgrades) {
      upgradeBrakingCoinSprite.SetActive(false);
      upgradeBrakingPercent.SetActive(false);
      upgradeBrakingCoinLabel.text = ScriptLocalization.maxreached;
      upgradeBrakingCoinLabel.color = new Color(0.54f, 0.54f, 0.54f);
    } else {
      upgradeBrakingCoinSprite.SetActive(true);
      upgradeBrakingPercent.SetActive(true);
      upgradeBrakingCoinLabel.text = currentCar.carData.upgradeBrakingPrice.ToString("N0");
      upgradeBrakingCoinLabel.color = new Color(1.0f, 0.76f, 0.0f);
    }
  }

  /// <summary>
  /// Destroys the old buttons from the last child back, then builds one button per available color.
  /// The loop variable is declared inside the loop body, so each click handler captures its own
  /// color.
  /// </summary>
  void updateCarColors() {
    for (int j = colorsTab.container.transform.childCount - 1; j >= 0; j--) {
      Destroy(colorsTab.container.transform.GetChild(j).gameObject);
    }
    for (int j = 0; j < currentCar.carData.availableColors.Length; j++) {
      CarColor color = currentCar.carData.availableColors[j];
      color.index = j;
    }
    for (int j = 0; j < currentCar.carData.availableColors.Length; j++) {
      CarColor color = currentCar.carData.availableColors[j];
      color.index = j;
      GameObject item = Utilities.AddChild(colorsTab.container, carColorPrefab);
      item.GetComponent<Button>().onClick.AddListener(() => {
        buttonColorClicked(color);
      });
      color.relatedGameObject = item;
      Image circle = item.GetComponent<Image>();
      circle.color = color.color;
      // The purchase badge shows only on priced items this car's owner has not bought.
      if (color.price > 0 && !DataController.instance.isGarageItemPurchased(currentCar.model, color)) {
        item.transform.FindChild("purchase").gameObject.SetActive(true);
      }
      // The prefab must have a child named "isselected" with an Image; setCarColor swaps that
      // image's sprite.
      color.isselected = item.transform.FindChild("isselected").GetComponent<Image>();
    }
  }

  void updateCarTires() {
    // Tire buttons go under the tab container's first child, unlike colors, which use the
    // container directly.
    Transform container = tiresTab.container.transform.GetChild(0);
    for (int j = container.childCount - 1; j >= 0; j--) {
      Destroy(container.GetChild(j).gameObject);
    }
    for (int j = 0; j < currentCar.carData.availableTires.Length; j++) {
      CarTire tire = currentCar.carData.availableTires[j];
      tire.index = j;
    }
    for (int j = 0; j < currentCar.carData.availableTires.Length; j++) {
      CarTire tire = currentCar.carData.availableTires[j];
      tire.index = j;
      GameObject item = Utilities.AddChild(container.gameObject, carTirePrefab);
      item.GetComponent<Button>().onClick.AddListener(() => {
        buttonTireClicked(tire);
      });
      tire.relatedGameObject = item;
      RawImage circle = item.GetComponent<RawImage>();
      // The icon is loaded from "Tires/<folder>/icon"; "as Texture2D" yields null if that asset is
      // not a texture.
      circle.texture = Resources.Load("Tires/" + tire.folder + "/icon") as Texture2D;
      if (tire.price > 0 && !DataController.instance.isGarageItemPurchased(currentCar.model, tire)) {
        item.transform.FindChild("purchase").gameObject.SetActive(true);
      }
      tire.isselected = item.transform.FindChild("isselected").GetComponent<Image>();
    }
  }

  void updateCarDecals() {
    // Decals use the same layout as tires: the first child of the tab container holds the buttons,
    // and the icons come from "Decals/<folder>/icon".
    Transform container = decalsTab.container.transform.GetChild(0);
    for (int j = container.childCount - 1; j >= 0; j--) {
      Destroy(container.GetChild(j).gameObject);
    }
    for (int j = 0; j < currentCar.carData.availableDecals.Length; j++) {
      CarDecal decal = currentCar.carData.availableDecals[j];
      decal.index = j;
    }
    for (int j = 0; j < currentCar.carData.availableDecals.Length; j++) {
      CarDecal decal = currentCar.carData.availableDecals[j];
      decal.index = j;
      GameObject item = Utilities.AddChild(container.gameObject, carDecalPrefab);
      item.GetComponent<Button>().onClick.AddListener(() => {
        buttonDecalClicked(decal);
      });
      decal.relatedGameObject = item;
      RawImage circle = item.GetComponent<RawImage>();
      circle.texture = Resources.Load("Decals/" + decal.folder + "/icon") as Texture2D;
      if (decal.price > 0 && !DataController.instance.isGarageItemPurchased(currentCar.model, decal)) {
        item.transform.FindChild("purchase").gameObject.SetActive(true);
      }
      decal.isselected = item.transform.FindChild("isselected").GetComponent<Image>();
    }
  }

  /// <summary>
  /// Fixed scales: max speed over 260, acceleration over 100, handling and braking over 250. A max
  /// speed of 195 fills 0.75 of the bar, and values above a scale extend past its end.
  /// </summary>
  void updateCarStats() {
    barMaxSpeed.anchorMax = new Vector2(currentCar.carData.maxSpeed / 260.0f, 1.0f);
    barAcceleration.anchorMax = new Vector2(currentCar.carData.acceleration / 100.0f, 1.0f);
    barHandling.anchorMax = new Vector2(currentCar.carData.handling / 250.0f, 1.0f);
    barBraking.anchorMax = new Vector2(currentCar.carData.braking / 250.0f, 1.0f);
    barMaxSpeedUpgrade.anchorMax = new Vector2(currentCar.carData.upgradedMaxSpeed / 260.0f, 1.0f);
    barAccelerationUpgrade.anchorMax = new Vector2(currentCar.carData.upgradedAcceleration / 100.0f, 1.0f);
    barHandlingUpgrade.anchorMax = new Vector2(currentCar.carData.upgradedHandling / 250.0f, 1.0f);
    barBrakingUpgrade.anchorMax = new Vector2(currentCar.carData.upgradedBraking / 250.0f, 1.0f);
  }

  /// <summary>
  /// Switches to the plate camera, shows the input field and opens the keyboard prefilled with the
  /// current plate.
  /// </summary>
  void plateClicked() {
    if (keyboard == null) {
      GarageCameraController.instance.setCameraType(CameraType.PLATE);
      TouchScreenKeyboard.hideInput = false;
      keyboard = TouchScreenKeyboard.Open(currentCar.plate, TouchScreenKeyboardType.Default, false, false, false, false);
    }
  }

  void Update() {
    if (keyboard != null) {
      // Copies at most the first 11 characters each frame, so 14 typed characters give a plate of
      // 11.
      currentCar.setPlate(keyboard.text.Substring(0, keyboard.text.Length > 11 ? 11 : keyboard.text.Length));
      // Once the keyboard closes, the reference is cleared so a new one can open, the garage
      // camera returns and the final plate is logged.
      if (!keyboard.active) {
        keyboard = null;
        GarageCameraController.instance.setCameraType(CameraType.GARAGE);
        ApplicationController.analytics.LogEvent("Garage", "Plate Changed", currentCar.plate, 0);
      }
    }
  }

	/// <summary>
	/// hide closes the purchase bar, so an unowned car gets it back here.
	/// </summary>
	public void display() {
    MenuController.menuState = MenuState.CARSELECT;

		SharedMenusController.instance.signInActive = false;
		containerGO.SetActive(true);
		nextCarGO.SetActive(true);
		previousCarGO.SetActive(true);
    if (!currentCar.carData.isPurchased) {
      activatePurchaseBar(currentCar);
    }
    checkHighlights();
    ApplicationController.analytics.LogScreen("Car Selection");
  }

  void checkHighlights() {
    // Fires only after the first launch and when the last share highlight is older than the
    // current timestamp minus 60*60*24*60 = 5,184,000. It stores the new timestamp before showing
    // the highlight, so the highlight shows once per period.
    if (DataController.instance.launchCount > 1 && DataController.instance.featureUsageShareCar < (Utilities.currentTimestamp - 60 * 60 * 24 * 60)) {
      DataController.instance.featureUsageShareCar = Utilities.currentTimestamp;

      HighlightController.show(shareIcon, 50f, ScriptLocalization.featureCarShareTitle, ScriptLocalization.featureCarShareDescription);
    }
  }

	/// <summary>
	/// Closing the purchase bar here also rolls back any item preview before the screen goes away.
	/// </summary>
	public void hide () {
    containerGO.SetActive(false);
    deactivateAllTabs();
		disablePurchaseBar();
    nextCarGO.SetActive(false);
    previousCarGO.SetActive(false);
	}

  /// <summary>
  /// The body runs on StartCoroutine up to the single yield, so the tab opens in the same frame.
  /// Tires also switch to the tire camera, and both draggable pickers have their content reset to a
  /// fixed start position.
  /// </summary>
  public IEnumerator openTab(GarageTab tab) {
    if (bottomMenuExpanded != null) {
      bottomMenuExpanded(true);
    }
    if (tab.type == GarageTabType.Tires) {
      GarageCameraController.instance.setCameraType(CameraType.TIRE);
      tireDragScrollView.content.anchoredPosition = new Vector2(1500.0f, -51.0f);
    }
    if (tab.type == GarageTabType.Decal) {
      decalDragScrollView.content.anchoredPosition = new Vector2(1500.0f, -51.0f);
    }
    tab.container.SetActive(true);
    tab.highlight.SetActive(true);
    pickerBGGO.SetActive(true);
    tab.icon.color = selectedTabColor;
    
    yield return false;  
  }

  /// <summary>
  /// Returns early when the tab is already closed, so deactivateAllTabs raises the event only for
  /// tabs that were open.
  /// </summary>
  public void closeTab(GarageTab tab) {
    if (!tab.container.activeSelf) {
      return;
    }
    tab.container.SetActive(false);
    tab.highlight.SetActive(false);
    pickerBGGO.SetActive(false);
    tab.icon.color = normalTabColor;
    if (containerGO.activeSelf && bottomMenuExpanded != null) {
      bottomMenuExpanded(false);
    }
  }

  /// <summary>
  /// Toggles the clicked tab; opening one closes all the others first. go must be one of the four
  /// tab buttons, since an unknown button gives a null tab.
  /// </summary>
  public void tabClicked(GameObject go) {
    MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
    GarageTab tab = getTabByGameobject(go);
    if (tab.container.activeSelf) {
      closeTab(tab);
    } else {
      deactivateAllTabs();
      StartCoroutine(openTab(tab));
    }
  }

  /// <summary>
  /// Compares against each tab's button object and returns null when none matches.
  /// </summary>
  public GarageTab getTabByGameobject(GameObject go) {
    if (colorsTab.button == go) {
      return colorsTab;
    }
    if (decalsTab.button == go) {
      return decalsTab;
    }
    if (upgradesTab.button == go) {
      return upgradesTab;
    }
    if (tiresTab.button == go) {
      return tiresTab;
    }
    return null;
  }

  /// <summary>
  /// Calls closeTab on all four tabs; closed ones return at once.
  /// </summary>
  public void deactivateAllTabs() {
    closeTab(colorsTab);
    closeTab(decalsTab);
    closeTab(upgradesTab);
    closeTab(tiresTab);
  }

}
