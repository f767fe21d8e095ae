/*
 * Shows the game-mode menu with high scores and starts a game with the chosen mode. Each mode
 * button passes its own GameObject, which is matched against gameModes to find that mode's game
 * and lane type before the "game" scene is loaded.
 */
using UnityEngine;

public class ModeSelectController : MonoBehaviour 
{

	public GameObject containerGO;
	public GameModeData[] gameModes;

	private static ModeSelectController _instance;
	
	public static ModeSelectController instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<ModeSelectController> ();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Compares by reference and returns null when no entry uses the object.
	/// </summary>
	private GameModeData getGameModeDataByGameObject(GameObject go)
	{
		for (int i=0; i < gameModes.Length; i++) {
			if (gameModes[i].go == go) {
				return gameModes[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Stores the mode in ApplicationController's static fields before Application.LoadLevel, so
	/// the game scene can read them after the menu is unloaded.
	/// </summary>
	public void buttonModeClicked(GameObject gameObject)
	{
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		GameModeData gameMode = getGameModeDataByGameObject(gameObject);
		ApplicationController.gameType = gameMode.gameType;
		ApplicationController.laneType = gameMode.laneType;
		LoadingController.display();
		
		MenuSoundController.stopMenuMusic();
		Application.LoadLevel("game");
	}
	
	/// <summary>
	/// Needs at least four gameModes entries: entries 0, 1 and 3 get the one-way, two-way and
	/// time-attack scores.
	/// </summary>
	private void updateHighScores()
	{
		gameModes[0].highScoreLabel.text = DataController.instance.highscoreForOneWay.ToString();
		gameModes[1].highScoreLabel.text = DataController.instance.highscoreForTwoWay.ToString();
		gameModes[3].highScoreLabel.text = DataController.instance.highscoreForTimeAttack.ToString();
	}
	
	public void display()
	{
        updateHighScores();

        MenuController.menuState = MenuState.MODESELECT;
		containerGO.SetActive(true);
		SharedMenusController.instance.signInActive = true;

		SharedMenusController.instance.displayCenterBG ();


		ApplicationController.analytics.LogScreen("Mode Selection");

	}
	
	public void hide()
	{
		containerGO.SetActive(false);
		SharedMenusController.instance.hideCenterBG ();
	}
	
	public void buttonBackClicked ()
	{
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		hide();
		LevelMenuController.instance.display();
		
	}



}

[System.Serializable]
public class GameModeData
{
	public GameObject go;
	public UnityEngine.UI.Text highScoreLabel;
	public GameType gameType;
	public LaneType laneType;
}
