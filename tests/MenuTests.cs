/*
 * Checks the mode select screen, the notification widget's timing and the per-car data kept by
 * DataController. Each test works on a freshly built scene through MenuScene.run commands.
 */
using UnityEngine;
using Xunit;

public class MenuTests {
	public MenuTests() {
		MenuScene.build();
	}

	[Fact]
	public void ModeSelectShowsTheHighScores() {
		// Displaying the screen logs it to analytics, fills one high-score label per mode, sets
		// the menu state to MODESELECT and shows the centre background.
		string output = MenuScene.run("call ModeSelectController.display");
		Assert.Contains("Analytics screen: Mode Selection", output);
		ModeSelectController modes = ModeSelectController.instance;
		Assert.Equal(new[] { "1200", "900", "", "1500" }, System.Array.ConvertAll(modes.gameModes, mode => mode.highScoreLabel.text));
		Assert.Equal(MenuState.MODESELECT, MenuController.menuState);
		Assert.True(SharedMenusController.instance.centerBG.activeSelf);
	}

	[Fact]
	public void PickingAModeLoadsTheGame() {
		MenuScene.run("call ModeSelectController.display");
		// Picking time attack logs a level load of "game", sets the game type and a one-way lane
		// type, shows the loading screen and stops the menu music.
		Assert.Contains("LoadLevel game", MenuScene.run("call ModeSelectController.buttonModeClicked timeAttack"));
		Assert.Equal(GameType.TIME_ATTACK, ApplicationController.gameType);
		Assert.Equal(LaneType.ONE_WAY, ApplicationController.laneType);
		Assert.True(Object.FindObjectOfType<LoadingController>().containerGO.activeSelf);
		Assert.False(MenuSoundController.instance.menuMusic.isPlaying);
	}

	[Fact]
	public void BackFromModeSelectShowsTheLevelMenu() {
		MenuScene.run("call ModeSelectController.display");
		MenuScene.run("call ModeSelectController.buttonBackClicked");
		Assert.False(ModeSelectController.instance.containerGO.activeSelf);
		Assert.False(SharedMenusController.instance.centerBG.activeSelf);
		Assert.True(LevelMenuController.instance.containerGO.activeSelf);
	}

	[Fact]
	public void ANotificationStaysTwoSecondsThenFadesAndGoes() {
		NotificationWidget widget = Object.FindObjectOfType<NotificationWidget>();
		Assert.Contains("notification/notificationLabel: Nice overtake!", MenuScene.run("call NotificationWidget.Prepare DEFAULT Nice overtake!"));
		// A DEFAULT notification stays fully opaque through 1.9 s, is mid-fade at 2.2 s and is
		// disabled by 2.6 s.
		MenuScene.run("wait 1.9");
		Assert.Equal(1, widget.widget.color.a);
		MenuScene.run("wait 0.3");
		Assert.InRange(widget.widget.color.a, 0.01f, 0.99f);
		Assert.True(widget.notificationLabel.enabled);
		MenuScene.run("wait 0.4");
		Assert.False(widget.notificationLabel.enabled);
		Assert.False(widget.notificationBG.enabled);
		Assert.False(widget.enabled);
	}

	[Fact]
	public void AnOppositeDirectionNotificationFadesAtOnce() {
		NotificationWidget widget = Object.FindObjectOfType<NotificationWidget>();
		// An OPPOSITE_DIRECTION notification starts below full alpha straight away and is gone by
		// 0.6 s.
		MenuScene.run("call NotificationWidget.Prepare OPPOSITE_DIRECTION Wrong way");
		Assert.True(widget.widget.color.a < 1);
		MenuScene.run("wait 0.6");
		Assert.False(widget.notificationLabel.enabled);
	}

	[Fact]
	public void OwnershipAndSelectionsAreKeptPerCar() {
		DataController data = DataController.instance;
		CarData rocket = ApplicationController.getCarWithModel("Rocket");
		CarData cobra = ApplicationController.getCarWithModel("Cobra");
		// The built scene starts with a launch count of 4.
		Assert.Equal(4, data.launchCount);
		Assert.True(rocket.isPurchased);
		Assert.False(cobra.isPurchased);
		data.setCarPurchased("Cobra", true);
		Assert.True(cobra.isPurchased);
		// Marking Cobra as bought also owns its first tire.
		Assert.True(data.isGarageItemPurchased("Cobra", cobra.availableTires[0]));
		data.setGarageItemPurchased("Rocket", rocket.availableTires[2]);
		Assert.True(data.isGarageItemPurchased("Rocket", rocket.availableTires[2]));
		// Tire ownership is kept per car: Rocket's tire 2 is owned, but Cobra's tire 2 is not.
		Assert.False(data.isGarageItemPurchased("Cobra", cobra.availableTires[2]));
		data.setLastSelectedTiresForCar("Cobra", 2);
		Assert.Same(cobra.availableTires[2], cobra.lastSelectedTire);
		// Selections are also kept per car, so setting Cobra's tire leaves Rocket's on tire 0.
		Assert.Same(rocket.availableTires[0], rocket.lastSelectedTire);
		int changes = 0;
		System.Action count = () => changes++;
		DataController.ticketsChanged += count;
		data.tickets++;
		data.tickets--;
		DataController.ticketsChanged -= count;
		// ticketsChanged fires on each change, so +1 and then -1 count 2.
		Assert.Equal(2, changes);
	}
}
