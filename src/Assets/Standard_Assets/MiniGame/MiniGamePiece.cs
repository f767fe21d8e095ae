/*
 * Each piece is one prize cell on the wheel strip; it shows its prize, claims activePiece when its
 * trigger fires, and runs the winning reveal. Start fills the data's sound, particle effect and
 * hold time from its type and amount. scaleAndDisplay lifts the piece out of the strip and
 * scaleAnimation enlarges it. Car and tire prizes then flip to show the unlocked item and wait for
 * closeClicked or buttonViewITEMClicked, while other prizes scale back on their own. Every exit
 * returns the piece to the strip and calls MiniGameController.fadeOutBG, which ends the busy
 * state.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MiniGamePiece : MonoBehaviour
{

	public MiniGamePieceData data;
	public Text text;
	public Image bg;
	public Image pon1;
	public Image pon2;
	
	public Image iconCoin;
	public Image iconTicket;
	public RawImage carTexture;
	public RawImage tireTexture;
	public RawImage tireCarTexture;
	public Image iconCar;
	public Image iconTire;
	public Image iconClose;

	private Vector3 originalPosition;
	private Color originalColor;
	public Image button;
	public Text youwinLabel;
	public RectTransform pon2Transform;
	public RectTransform pon1Transform;

	/// <summary>
	/// Coin tiers: 10000 or more uses the long coin rain and a 6 s hold; 2000 or more the short
	/// rain and 3 s; anything less no effect and 1.5 s. For example, 5000 coins gets the medium
	/// tier. A ticket prize above 1 uses confetti.
	/// </summary>
	private void Start()
	{
		if (data.type == MiniGamePieceType.COIN) {
			if (data.amount >= 10000) {
				data.audioType = AudioType.UI_BIG_WIN;
				data.particleGO = MiniGameController.instance.coinRain7Seconds;
				data.waitDuration = 6;
			} else if (data.amount >= 2000) {
				data.audioType = AudioType.UI_MEDIUM_WIN;
				data.particleGO = MiniGameController.instance.coinRain3Seconds;
				data.waitDuration = 3;
			} else {
				data.audioType = AudioType.UI_SMALL_WIN;
				data.particleGO = null;
				data.waitDuration = 1.5f;
			}
		} else if (data.type == MiniGamePieceType.TICKET) {
			if (data.amount > 1) {
				data.audioType = AudioType.UI_TICKET_BIG;
				data.particleGO = MiniGameController.instance.confettiRain2Seconds;
				data.waitDuration = 3;
			} else {
				data.audioType = AudioType.UI_TICKET_SMALL;
				data.particleGO = null;
				data.waitDuration = 1.5f;
			}
		} else if (data.type == MiniGamePieceType.CAR) {
				data.audioType = AudioType.UI_CAR_WIN;
			data.particleGO = null;
			data.waitDuration = 2.5f;
			text.text = I2.Loc.ScriptLocalization.freecar;
		} else if (data.type == MiniGamePieceType.TIRE) {
			data.audioType = AudioType.UI_TIRE_WIN;
			data.particleGO = null;
			data.waitDuration = 2.5f;
			text.text = I2.Loc.ScriptLocalization.freerim;
		}
	}

	private void Update()
	{

	}

	/// <summary>
	/// The last piece to enter the pointer's trigger becomes the prize that displayResult awards.
	/// </summary>
	private void OnTriggerEnter2D()
	{
		MiniGameController.activePiece = this;
	}

	public void prepare()
	{
		if (data.type == MiniGamePieceType.COIN) {
			iconCoin.gameObject.SetActive(true);
			iconTicket.gameObject.SetActive(false);
			iconCar.gameObject.SetActive(false);
			iconTire.gameObject.SetActive(false);
			text.text = data.amount.ToString("N0");
		} else if (data.type == MiniGamePieceType.TICKET) {
			iconCoin.gameObject.SetActive(false);
			iconTicket.gameObject.SetActive(true);
			iconCar.gameObject.SetActive(false);
			iconTire.gameObject.SetActive(false);
			text.text = data.amount.ToString("N0");
		} else if (data.type == MiniGamePieceType.CAR) {
			iconCoin.gameObject.SetActive(false);
			iconTicket.gameObject.SetActive(false);
			iconCar.gameObject.SetActive(true);
			iconTire.gameObject.SetActive(false);
			text.text = "FREE CAR";
		} else if (data.type == MiniGamePieceType.TIRE) {
			iconCoin.gameObject.SetActive(false);
			iconTicket.gameObject.SetActive(false);
			iconCar.gameObject.SetActive(false);
			iconTire.gameObject.SetActive(true);
			text.text = "FREE RIM";
		}
	}

	public IEnumerator scaleBackAnimation()
	{		
		Go.to (transform, 1, new GoTweenConfig().localPosition(originalPosition).setEaseType(GoEaseType.CircInOut));
		Go.to (transform, 1, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.CircInOut));
		yield return new WaitForSeconds(1);
		
		MiniGameController.fadeOutBG(true);
		
		transform.SetParent(MiniGameController.instance.pieces, true);
		transform.SetAsFirstSibling();
		
		pon1.enabled = true;
		pon2.enabled = true;
	}


	public void scaleAndDisplay()
	{

		MenuSoundController.instance.playFromPool(data.audioType);
		
		pon1.enabled = false;
		pon2.enabled = false;
		
		// Reparents into the overlay container while keeping world position, so the piece can
		// leave the moving strip and be drawn above it.
		transform.SetParent(MiniGameController.instance.container, true);
		transform.localScale = Vector3.one;
		// Saved so the turn-back paths can restore the front face colour after the reveal darkens
		// it.
		originalColor = bg.color;
		
		StartCoroutine(scaleAnimation());
	}
	
	/// <summary>
	/// Rotation and scaling run at the same time, and both take about one second.
	/// </summary>
	public void closeClicked()
	{
		StartCoroutine(turnBackAnimation());
		StartCoroutine(scaleBackAnimation());
	}

	/// <summary>
	/// Restores the front face and strip position without animating. It passes false to fadeOutBG
	/// because the caller goes on to the garage rather than back to the mini game music.
	/// </summary>
	private void scaleBackAndTurnInstantly()
	{
		transform.localEulerAngles = Vector3.zero;
		transform.localPosition = originalPosition;
		transform.localScale = Vector3.one;
		
		transform.SetParent(MiniGameController.instance.pieces, true);
		transform.SetAsFirstSibling();
		
		bg.color = originalColor;		
		
		if (data.type == MiniGamePieceType.CAR) {
			iconCar.gameObject.SetActive(true);
		} else if (data.type == MiniGamePieceType.TIRE) {
			iconTire.gameObject.SetActive(true);
		}
		
		text.gameObject.SetActive (true);
		tireTexture.gameObject.SetActive (false);
		tireCarTexture.gameObject.SetActive(false);
		carTexture.gameObject.SetActive (false);
		button.gameObject.SetActive (false);
		youwinLabel.gameObject.SetActive(false);
		iconClose.gameObject.SetActive (false);
		
		MiniGameController.fadeOutBG(false);
		pon1.enabled = true;
		pon2.enabled = true;
	}

	/// <summary>
	/// Any prize type other than CAR is handled as a tire.
	/// </summary>
	public void buttonViewITEMClicked()
	{
		scaleBackAndTurnInstantly();
		if (data.type == MiniGamePieceType.CAR) {
			MiniGameController.buttonViewCarClicked();
		} else {
			MiniGameController.buttonViewTireClicked();
		}
	}


	
	/// <summary>
	/// The front-face content is switched back at the halfway point, when the piece is edge-on at
	/// 90 degrees, so the switch is hidden.
	/// </summary>
	private IEnumerator turnBackAnimation()
	{
		Go.to (transform, 0.5f, new GoTweenConfig().localRotation(new Vector3(0,90,0)).setEaseType(GoEaseType.CircIn));
		yield return new WaitForSeconds(0.5f);
		Go.to (transform, 0.5f, new GoTweenConfig().localRotation(Vector3.zero).setEaseType(GoEaseType.CircOut));

		bg.color = originalColor;		


		if (data.type == MiniGamePieceType.CAR) {
			iconCar.gameObject.SetActive(true);
		} else if (data.type == MiniGamePieceType.TIRE) {
			iconTire.gameObject.SetActive(true);
		}

		text.gameObject.SetActive (true);
		tireTexture.gameObject.SetActive (false);
		tireCarTexture.gameObject.SetActive(false);
		carTexture.gameObject.SetActive (false);
		button.gameObject.SetActive (false);
		youwinLabel.gameObject.SetActive(false);
		iconClose.gameObject.SetActive (false);
	}

	private IEnumerator scaleAnimation()
	{
		// Taken after scaleAndDisplay's reparent, so scaleBackAnimation tweens back to the slot
		// position within the container.
		originalPosition = transform.localPosition;
		
		Go.to (transform, 2, new GoTweenConfig().position(MenuController.instance.menuCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 30)))
		                   .setEaseType(GoEaseType.ElasticOut)
		                   );
		Go.to (transform, 2, new GoTweenConfig().scale(new Vector3(2,2,2))
		       .setEaseType(GoEaseType.ElasticOut)
		       );
		yield return new WaitForSeconds(data.waitDuration);
		// Car and tire prizes turn edge-on, swap to a dark back face showing the unlocked item's
		// picture, then finish at 180 degrees. Other prizes scale straight back.
		if (data.type == MiniGamePieceType.CAR || data.type == MiniGamePieceType.TIRE) {
			Go.to (transform, 1, new GoTweenConfig().localRotation(new Vector3(0,90,0)).setEaseType(GoEaseType.CircIn));
			yield return new WaitForSeconds(1);
			bg.color = new Color(0.13f, 0.13f, 0.13f);
			iconCar.gameObject.SetActive(false);
			iconTire.gameObject.SetActive(false);
			text.gameObject.SetActive (false);
			button.gameObject.SetActive (true);
			youwinLabel.gameObject.SetActive(true);
			iconClose.gameObject.SetActive (true);
			if (data.type == MiniGamePieceType.CAR) {
				carTexture.texture = Resources.Load <Texture>("Car Pictures/"+ MiniGameController.unlockedCarModel.model);
				carTexture.gameObject.SetActive (true);
			} else if (data.type == MiniGamePieceType.TIRE) {
				// The tire icon is loaded from the tire's folder and the car picture by model
				// name, both from Resources.
				tireTexture.texture = Resources.Load <Texture>("Tires/"+ MiniGameController.unlockedTireModel.folder + "/icon");
				tireCarTexture.texture = Resources.Load <Texture>("Car Pictures/"+ MiniGameController.unlockedCarModel.model);
				tireTexture.gameObject.SetActive (true);
				tireCarTexture.gameObject.SetActive(true);
			}
			Go.to (transform, 1, new GoTweenConfig().localRotation(new Vector3(0,180,0)).setEaseType(GoEaseType.CircOut));
			
		} else {
			StartCoroutine(scaleBackAnimation());
		}
	}
}
