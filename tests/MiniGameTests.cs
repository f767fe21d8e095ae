/*
 * Exercises the ticket wheel. The constructor builds the scene and opens the mini-game, and the
 * helpers fix which prize can be drawn, spin the wheel and step frames until a condition holds.
 * The tests cover spending tickets, the swipe threshold, each prize kind, the choice of car for a
 * rim prize and the ticket purchase popup. From these tests, the wheel starts with 2 tickets and
 * 5000 coins.
 */
using System;
using UnityEngine;
using Xunit;

public class MiniGameTests {
	MiniGameController wheel;

	public MiniGameTests() {
		MenuScene.build();
		wheel = MiniGameController.instance;
		MenuScene.run("call MiniGameController.display");
	}

	// Only this prize can be drawn.
	void only(MiniGamePieceType type, int amount = 1) {
		foreach (MiniGamePieceData data in wheel.pieceDatas) {
			// Gives realCount 1 to each piece whose type and amount match and 0 to the rest, so
			// only matching pieces can be drawn. CAR and TIRE prizes are matched with the default
			// amount of 1.
			data.realCount = data.type == type && data.amount == amount ? 1 : 0;
		}
	}

	// The piece that stopped under the pin.
	MiniGamePiece spin() {
		MenuScene.run("call MiniGameController.buttonSwipeClicked");
		// Steps frames until the spin counter drops back to 0, then returns the piece that stopped
		// under the pin.
		playUntil(() => wheel.hasStartedSpinning == 0);
		return MiniGameController.activePiece;
	}

	void playUntil(Func<bool> condition) {
		// Stops after 30 * 30 = 900 frames, so a condition that never comes true fails the assert
		// instead of hanging the test.
		for (int i = 0; i < 30 * 30 && !condition(); i++) {
			Engine.frame();
		}
		Assert.True(condition());
	}

	[Fact]
	public void DisplayShowsTheWheelWithEachPiecesPrize() {
		// Opening the wheel turns off the garage camera and switches from the menu music to the
		// mini-game music.
		Assert.False(GarageCameraController.instance.GetComponent<Camera>().enabled);
		Assert.True(wheel.container.gameObject.activeSelf);
		Assert.True(SharedMenusController.instance.miniGameBG.activeSelf);
		MiniGamePiece[] pieces = wheel.GetComponentsInChildren<MiniGamePiece>();
		Assert.Equal("2,500", pieces[1].text.text);
		Assert.True(pieces[1].iconCoin.gameObject.activeSelf);
		Assert.True(pieces[4].iconTicket.gameObject.activeSelf);
		Assert.Equal("FREE CAR", pieces[5].text.text);
		Assert.True(pieces[5].iconCar.gameObject.activeSelf);
		Assert.False(pieces[5].iconCoin.gameObject.activeSelf);
		Assert.True(MenuSoundController.instance.miniGameMusic.isPlaying);
		Assert.False(MenuSoundController.instance.menuMusic.isPlaying);
		Assert.Equal("2", wheel.ticketCountLabel.text);
	}

	[Fact]
	public void ASpinTakesATicketTurnsAndPaysThePieceUnderThePin() {
		only(MiniGamePieceType.TICKET, 3);
		// A spin spends one ticket, so 2 becomes 1.
		MenuScene.run("call MiniGameController.buttonSwipeClicked");
		Assert.Equal("1", wheel.ticketCountLabel.text);
		Assert.True(wheel.isBusy);
		// Back is ignored while the wheel is busy.
		MenuScene.run("call MiniGameController.buttonBackClicked");
		Assert.True(wheel.container.gameObject.activeSelf);
		// The wheel is still turning at 10.8 s and stops between 11 and 14.2 s.
		MenuScene.run("wait 10.8");
		Assert.True(wheel.hasStartedSpinning > 0);
		playUntil(() => wheel.hasStartedSpinning == 0);
		Assert.InRange(Time.time, 11, 14.2f);
		MiniGamePiece piece = MiniGameController.activePiece;
		Assert.Same(wheel.winningPiece.data, piece.data);
		// The paying piece rests within 125 units of x = 0 on either side.
		Assert.InRange(piece.transform.position.x, -125, 125);
		MenuScene.run("wait 1.1");
		// The TICKET 3 prize pays out after about a second: 1 + 3 = 4.
		Assert.Equal(4, DataController.instance.tickets);
		Assert.Equal("4", wheel.ticketCountLabel.text);
		playUntil(() => !wheel.isBusy);
		// Once the wheel is idle, the row is reset to x = 0 and the piece is back under it at unit
		// scale.
		Assert.Equal(0, wheel.pieces.anchoredPosition.x);
		Assert.Same(wheel.pieces, piece.transform.parent);
		Assert.Equal(Vector3.one, piece.transform.localScale);
		MenuScene.run("call MiniGameController.buttonBackClicked");
		Assert.False(wheel.container.gameObject.activeSelf);
		Assert.True(GarageController.instance.containerGO.activeSelf);
		Assert.True(MenuSoundController.instance.menuMusic.isPlaying);
	}

	[Fact]
	public void OnlyASwipeOfMoreThanAHundredPixelsToTheLeftSpins() {
		// A 60 px left drag is too short and a 150 px right drag goes the wrong way. Only the 150
		// px left drag spins, taking 2 tickets down to 1.
		MenuScene.run("drag -60");
		Assert.False(wheel.isBusy);
		MenuScene.run("drag 150");
		Assert.False(wheel.isBusy);
		MenuScene.run("drag -150");
		Assert.True(wheel.isBusy);
		Assert.Equal(1, DataController.instance.tickets);
	}

	[Fact]
	public void ACoinPrizeCountsTheCoinLabelUp() {
		only(MiniGamePieceType.COIN, 2500);
		MenuScene.run("call MiniGameController.buttonSwipeClicked");
		// The data jumps to 5000 + 2500 = 7500 at once, while the label counts up: it sits between
		// those values after 1 s and reads "7,500" after 2.1 s more.
		playUntil(() => DataController.instance.coins == 7500);
		MenuScene.run("wait 1");
		Assert.InRange(int.Parse(SharedMenusController.instance.coinLabel.text.Replace(",", "")), 5001, 7499);
		MenuScene.run("wait 2.1");
		Assert.Equal("7,500", SharedMenusController.instance.coinLabel.text);
	}

	[Fact]
	public void ACarPrizeOwnsTheNextLockedCarAndItsCardCloses() {
		only(MiniGamePieceType.CAR);
		MiniGamePiece piece = spin();
		playUntil(() => piece.carTexture.gameObject.activeSelf);
		// The car prize owns Cobra, the next locked car after Rocket, leaves Titan locked and
		// selects index 1.
		Assert.True(ApplicationController.getCarWithModel("Cobra").isPurchased);
		Assert.False(ApplicationController.getCarWithModel("Titan").isPurchased);
		Assert.Equal(1, DataController.instance.lastSelectedCarIndex);
		Assert.Equal("Car Pictures/Cobra", piece.carTexture.texture.name);
		// Closing the card and waiting 2 s frees the wheel, hides the fade and returns the piece
		// to the row.
		MenuScene.run("click iconClose");
		MenuScene.run("wait 2");
		Assert.False(wheel.isBusy);
		Assert.False(wheel.fadeSprite.enabled);
		Assert.False(piece.carTexture.gameObject.activeSelf);
		Assert.Same(wheel.pieces, piece.transform.parent);
	}

	[Fact]
	public void ATirePrizeOwnsALockedTireOfAnOwnedCarAndItsCardShowsItInTheGarage() {
		only(MiniGamePieceType.TIRE);
		MiniGamePiece piece = spin();
		playUntil(() => piece.tireTexture.gameObject.activeSelf);
		CarTire tire = MiniGameController.unlockedTireModel;
		Assert.Equal("Rocket", MiniGameController.unlockedCarModel.model);
		// The tire prize takes a priced, locked tire of the owned Rocket, marks it owned and makes
		// it the selected tire.
		Assert.True(tire.price > 0 && DataController.instance.isGarageItemPurchased("Rocket", tire));
		Assert.Same(tire, ApplicationController.getCarWithModel("Rocket").lastSelectedTire);
		Assert.Equal("Tires/" + tire.folder + "/icon", piece.tireTexture.texture.name);
		// The card's button leaves the wheel and shows Rocket in the garage with the new tire
		// drawn on it.
		MenuScene.run("click button");
		Assert.False(wheel.container.gameObject.activeSelf);
		Assert.Equal("Rocket", GarageController.instance.currentCar.model);
		Assert.Equal("Tires/" + tire.folder + "/tire", GarageController.instance.currentCar.tires.material.mainTexture.name);
	}

	[Fact]
	public void ARimPrizeSkipsAnOwnedCarThatHasEveryRim() {
		foreach (CarTire tire in ApplicationController.getCarWithModel("Rocket").availableTires) {
			DataController.instance.setGarageItemPurchased("Rocket", tire);
		}
		DataController.instance.setCarPurchased("Cobra", true);
		// With every Rocket tire owned and Cobra bought, each of the 20 draws must return Cobra,
		// which makes a random pass unlikely.
		for (int i = 0; i < 20; i++) {
			Assert.Equal("Cobra", MiniGameController.getRandomUnlockedCar().model);
		}
	}

	[Fact]
	public void NoTicketOpensThePopupWhoseBuyAnswersUnpaid() {
		DataController.instance.tickets = 0;
		string output = MenuScene.run("call MiniGameController.buttonSwipeClicked");
		Assert.Contains("Popup/messageLabel: You have no tickets left.", output);
		Assert.Contains("Cancel/label: Cancel", output);
		Assert.False(wheel.isBusy);
		// With testPays unset, Buy answers unpaid, so the failure message appears, the loading
		// screen stays hidden and the tickets stay at 0.
		Assert.Contains("Popup/messageLabel: Purchase failed: no store is available.", MenuScene.run("click Buy"));
		Assert.False(UnityEngine.Object.FindObjectOfType<LoadingController>().containerGO.activeSelf);
		Assert.Equal(0, DataController.instance.tickets);
	}

	[Fact]
	public void APaidTicketPurchaseAddsThreeTickets() {
		IAP.testPays = true;
		try {
			MenuScene.run("call MiniGameController.buttonBuyTicketsClicked");
		} finally {
			// Reset in finally so that later tests get unpaid answers even if the call throws.
			IAP.testPays = false;
		}
		// 2 tickets plus the 3 bought gives 5.
		Assert.Equal("5", wheel.ticketCountLabel.text);
	}
}
