/*
 * Drives the garage screen through text commands passed to MenuScene.run, then checks the state
 * through GarageController.instance and DataController.instance. The constructor rebuilds the
 * scene before every test, so each test starts from the same state: Rocket is selected and owned,
 * there are 5000 coins, and Cobra and Titan are locked. A command can call a named controller
 * method, click a named object, wait so that time advances, or type text. The returned output
 * collects log lines, and some asserts search it for analytics events or popup text.
 */
using UnityEngine;
using Xunit;

// The stand-in engine holds one global scene, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GarageTests {
	/// <summary>
	/// Fetched in the constructor right after build, so it refers to the controller of the scene
	/// that was just built.
	/// </summary>
	GarageController garage;

	public GarageTests() {
		MenuScene.build();
		garage = GarageController.instance;
	}

	CarData car {
		// This follows the car on display, so it changes each time next or previous switches cars.
		get { return garage.currentCar.carData; }
	}

	GameObject item(GarageTab tab, int index) {
		// Colour items sit directly under the tab's container, while the other tabs nest their
		// items one level deeper under the container's first child. For example, item(tiresTab, 2)
		// is container.GetChild(0).GetChild(2).
		return (tab.type == GarageTabType.Colors ? tab.container.transform : tab.container.transform.GetChild(0)).GetChild(index).gameObject;
	}

	[Fact]
	public void StartShowsTheLastSelectedCarWithItsItemsAndStats() {
		Assert.Equal("Rocket", garage.currentCar.model);
		Assert.Same(garage.carContainer, garage.currentCarGO.transform.parent);
		Assert.Equal(3, garage.colorsTab.container.transform.childCount);
		// Colour 1 is owned, so its purchase badge is hidden, while colour 2 and tire 2 are locked
		// and show it.
		Assert.False(item(garage.colorsTab, 1).transform.FindChild("purchase").gameObject.activeSelf);
		Assert.True(item(garage.colorsTab, 2).transform.FindChild("purchase").gameObject.activeSelf);
		Assert.True(item(garage.tiresTab, 2).transform.FindChild("purchase").gameObject.activeSelf);
		Assert.Same(garage.itemSelectedSprite, car.availableColors[0].isselected.sprite);
		// The max-speed bar fills 180 of 260, an anchor of about 0.692.
		Assert.Equal(180 / 260f, garage.barMaxSpeed.anchorMax.x);
		Assert.Equal("500", garage.upgradeMaxSpeedCoinLabel.text);
		Assert.Equal(0.2f, garage.extraLifeSprite.color.a);
		Assert.True(garage.shareIcon.gameObject.activeSelf);
		// Rocket is owned, so neither a test-drive notice nor a price is shown.
		Assert.False(garage.testDriveGO.activeSelf);
		Assert.False(garage.purchasePriceContainerGO.activeSelf);
	}

	[Fact]
	public void NextAndPreviousWalkTheCarsAndWrap() {
		// From Rocket at index 0, previous wraps to Titan, which is locked, so its 20,000 price
		// and the buy button appear.
		MenuScene.run("call GarageController.buttonPreviousCarClicked");
		Assert.Equal("Titan", garage.currentCar.model);
		Assert.Equal("20,000", garage.purchasePrice.text);
		Assert.True(garage.buyButtonGO.activeSelf);
		MenuScene.run("call GarageController.buttonNextCarClicked");
		Assert.Equal("Rocket", garage.currentCar.model);
		Assert.False(garage.purchasePriceContainerGO.activeSelf);
		// After returning to the owned Rocket, the stored selection is index 0.
		Assert.Equal(0, DataController.instance.lastSelectedCarIndex);
	}

	[Fact]
	public void BuyingACarTakesCoinsAndKeepsItOwned() {
		// Cobra costs 8000 according to the analytics value, so 10000 leaves 2000, and the
		// purchase makes index 1 the stored selection.
		DataController.instance.coins = 10000;
		MenuScene.run("call GarageController.buttonNextCarClicked");
		string output = MenuScene.run("call GarageController.buttonBuyClicked");
		Assert.Contains("Analytics event: Garage / Car Purchased / Cobra / 8000", output);
		Assert.Equal(2000, DataController.instance.coins);
		Assert.Equal(1, DataController.instance.lastSelectedCarIndex);
		// The coin label animates, so it only reads "2,000" after the animation duration plus a
		// 0.1 s margin.
		MenuScene.run("wait " + (SharedMenusController.coinChangeAnimationDuration + 0.1f));
		Assert.Equal("2,000", SharedMenusController.instance.coinLabel.text);
		MenuScene.run("call GarageController.buttonNextCarClicked");
		// Moving away and reloading Cobra by name shows that its ownership was kept in data, not
		// only on screen.
		MenuScene.run("call GarageController.displayCarModel Cobra");
		Assert.True(garage.currentCar.carData.isPurchased);
		Assert.False(garage.purchasePriceContainerGO.activeSelf);
	}

	[Fact]
	public void TooFewCoinsOpensThePopupWhoseYesOpensTheStore() {
		MenuScene.run("call GarageController.buttonNextCarClicked");
		// With 5000 coins, the 8000 Cobra is out of reach, so the not-enough-coins popup opens
		// instead of a purchase.
		Assert.Contains("Popup/messageLabel: You don't have enough coins for this item.", MenuScene.run("call GarageController.buttonBuyClicked"));
		MenuScene.run("click No");
		Assert.False(Object.FindObjectOfType<PopupController>().containerGO.activeSelf);
		Assert.False(StoreController.instance.containerGO.activeSelf);
		MenuScene.run("call GarageController.buttonBuyClicked");
		// Yes on the same popup opens the store, but the car stays locked and the coins are not
		// touched.
		MenuScene.run("click Yes");
		Assert.True(StoreController.instance.containerGO.activeSelf);
		Assert.False(car.isPurchased);
		Assert.Equal(5000, DataController.instance.coins);
	}

	[Fact]
	public void CancelReturnsToTheLastUsableCarOrItem() {
		MenuScene.run("call GarageController.buttonNextCarClicked");
		// Cancel on the locked Cobra goes back to Rocket.
		MenuScene.run("call GarageController.buttonCancelClicked");
		Assert.Equal("Rocket", garage.currentCar.model);
		MenuScene.run("click ColorsTab");
		MenuScene.run("click colorItem 1");
		MenuScene.run("click colorItem 2");
		// Locked colour 2 shows as a blue preview on the car, and cancel restores red, the last
		// owned colour chosen, and hides the price.
		Assert.Equal(new Color(0, 0, 1), garage.currentCar.body.material.color);
		MenuScene.run("call GarageController.buttonCancelClicked");
		Assert.Equal(new Color(1, 0, 0), garage.currentCar.body.material.color);
		Assert.False(garage.purchasePriceContainerGO.activeSelf);
	}

	[Fact]
	public void ClickingAnItemPutsItOnTheCarAndRemembersOwnedOnes() {
		MenuScene.run("click ColorsTab");
		MenuScene.run("click colorItem 1");
		Assert.Equal(new Color(1, 0, 0), garage.currentCar.body.material.color);
		// Clicking owned colour 1 makes it the remembered colour and gives it the selected sprite.
		Assert.Same(car.availableColors[1], car.lastSelectedColor);
		Assert.Same(garage.itemSelectedSprite, car.availableColors[1].isselected.sprite);
		MenuScene.run("click DecalTab");
		// Locked decal 1 is put on the car with its 300 price, but lastSelectedDecal stays on
		// decal 0, so locked previews are not remembered.
		MenuScene.run("click decalItem 1");
		Assert.Equal("Decals/flames/decal", garage.currentCar.decal.material.mainTexture.name);
		Assert.Equal("300", garage.purchasePrice.text);
		Assert.Same(car.availableDecals[0], car.lastSelectedDecal);
	}

	[Fact]
	public void BuyingAnItemOwnsItAndKeepsItSelected() {
		MenuScene.run("click TiresTab");
		MenuScene.run("click tireItem 1");
		MenuScene.run("call GarageController.buttonBuyClicked");
		// 5000 minus 4600 shows that tire 1 costs 400.
		Assert.Equal(4600, DataController.instance.coins);
		Assert.True(DataController.instance.isGarageItemPurchased("Rocket", car.availableTires[1]));
		Assert.False(item(garage.tiresTab, 1).transform.FindChild("purchase").gameObject.activeSelf);
		// Switching away and back reloads Rocket from data, and the bought tire is still selected
		// and still drawn on the car.
		MenuScene.run("call GarageController.buttonNextCarClicked");
		MenuScene.run("call GarageController.buttonPreviousCarClicked");
		Assert.Same(car.availableTires[1], car.lastSelectedTire);
		Assert.Equal("Tires/sport/tire", garage.currentCar.tires.material.mainTexture.name);
		Assert.False(item(garage.tiresTab, 1).transform.FindChild("purchase").gameObject.activeSelf);
	}

	[Fact]
	public void UpgradesRaiseTheLevelUpToTheCap() {
		foreach (string stat in new[] { "maxSpeed", "acceleration", "handling", "braking" }) {
			MenuScene.run("call GarageController.buttonUpgradeClicked " + stat);
		}
		// At level 0 the four upgrades cost 500, 400, 300 and 200, so 5000 drops to 3600.
		Assert.Equal(5000 - 500 - 400 - 300 - 200, DataController.instance.coins);
		Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { car.maxSpeedUpgradeLevel, car.accelerationUpgradeLevel, car.handlingUpgradeLevel, car.brakingUpgradeLevel });
		// The upgrade bar for braking now reaches past the base braking bar.
		Assert.True(garage.barBrakingUpgrade.anchorMax.x > garage.barBraking.anchorMax.x);
		MenuScene.run("call GarageController.buttonUpgradeClicked braking");
		MenuScene.run("call GarageController.buttonUpgradeClicked braking");
		// Two more braking upgrades reach level 3, and the label then shows the cap text instead
		// of a price.
		Assert.Equal("MAX REACHED", garage.upgradeBrakingCoinLabel.text);
		int coins = DataController.instance.coins;
		// A click at the cap takes no coins and leaves the level at 3.
		MenuScene.run("call GarageController.buttonUpgradeClicked braking");
		Assert.Equal(coins, DataController.instance.coins);
		Assert.Equal(3, car.brakingUpgradeLevel);
	}

	[Fact]
	public void AnUpgradeWithTooFewCoinsOpensThePopup() {
		DataController.instance.coins = 100;
		// 100 coins is below the 500 cost of the max-speed upgrade, so the popup opens and the
		// level stays at 0.
		string output = MenuScene.run("call GarageController.buttonUpgradeClicked maxSpeed");
		Assert.Contains("You don't have enough coins for this upgrade.", output);
		Assert.Equal(0, car.maxSpeedUpgradeLevel);
	}

	[Fact]
	public void TabsOpenOneAtATimeAndTheTireTabMovesTheCamera() {
		MenuScene.run("click ColorsTab");
		// Opening the tires tab closes the colours tab, so only one tab is open at a time.
		MenuScene.run("click TiresTab");
		Assert.False(garage.colorsTab.container.activeSelf);
		Assert.True(garage.tiresTab.container.activeSelf);
		// A one-second wait lets the camera reach the TIRE view.
		MenuScene.run("wait 1");
		Assert.Equal(GarageCameraController.instance.views[(int)CameraType.TIRE].position, GarageCameraController.instance.transform.position);
		// Clicking the open tab again closes it along with the picker background.
		MenuScene.run("click TiresTab");
		Assert.False(garage.tiresTab.container.activeSelf);
		Assert.False(garage.pickerBGGO.activeSelf);
	}

	[Fact]
	public void ThePlateTakesElevenTypedCharactersAndIsKept() {
		MenuScene.run("click plate");
		MenuScene.run("wait 1");
		Assert.Equal(GarageCameraController.instance.views[(int)CameraType.PLATE].position, GarageCameraController.instance.transform.position);
		// Of the 14 characters typed, only the first 11 are kept and logged. The keyboard is then
		// cleared, and the camera returns to the GARAGE view.
		Assert.Contains("Plate Changed / ABCDEFGHIJK", MenuScene.run("type ABCDEFGHIJKLMN"));
		Assert.Null(GarageController.keyboard);
		MenuScene.run("wait 1");
		Assert.Equal(GarageCameraController.instance.views[(int)CameraType.GARAGE].position, GarageCameraController.instance.transform.position);
		MenuScene.run("call GarageController.buttonNextCarClicked");
		MenuScene.run("call GarageController.buttonPreviousCarClicked");
		// The plate text survives leaving the car and coming back to it.
		Assert.Equal("ABCDEFGHIJK", garage.currentCar.plateText.text);
	}

	[Fact]
	public void NextOpensTheLevelMenuWithTheCarSelected() {
		// Next hides the garage, opens the level menu and stores Rocket as the selected car.
		MenuScene.run("call GarageController.buttonNextClicked");
		Assert.False(garage.containerGO.activeSelf);
		Assert.True(LevelMenuController.instance.containerGO.activeSelf);
		Assert.Equal("Rocket", ApplicationController.selectedCar);
	}

	[Fact]
	public void DisplayShowsTheShareHighlightOnceOnALaterLaunch() {
		GameObject highlight = Object.FindObjectOfType<HighlightController>().containerGO;
		// The first display shows the share highlight. The test then hides it, and the second
		// display does not show it again.
		MenuScene.run("call GarageController.display");
		Assert.True(highlight.activeSelf);
		highlight.SetActive(false);
		MenuScene.run("call GarageController.display");
		Assert.False(highlight.activeSelf);
	}
}
