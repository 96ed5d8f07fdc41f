/*
 * Runs the level-lost screen: on each enable it clears boosters, counts consecutive losses,
 * chooses which rescue offers to show, sets the level background and types out a random lost
 * message letter by letter. The offers are a rewarded-ad skip after more than five straight losses
 * (otherwise slow-down), plus a fast-blow or shop powerup button that alternate on each opening.
 * Each ad button acts only when the ad callback returns the same placement string it was shown
 * with.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class PanelLost : MonoBehaviour {

	private GamePlayManager gamePlayManager;
	private UIManager uiManager;
	private LevelCreator levelCreator;
	private string strMessage;

	[SerializeField]
	private Transform objSkip;
	[SerializeField]
	private Transform objSlowDown;
	[SerializeField]
	private Transform objPowerup;
	[SerializeField]
	private Transform objFastBlow;
	[SerializeField]
	private Text txtLevel;
	[SerializeField]
	private Image imgBG;

	[SerializeField]
	private Text txtMessage;

	string rvSkip = "skiplevel";
	string rvSlowRing = "slowdownring";
	string rvFastBlow = "fastblow";
	int bgIndex;
	/// <summary>
	/// Counts openings of this panel; even counts show fast-blow and odd counts show the shop
	/// powerup button.
	/// </summary>
	int pageOpenCounter;

	void Awake ()
	{
		gamePlayManager = GameManager.instance.gamePlayManager;
		uiManager = GameManager.instance.uiManager;
		levelCreator = GameManager.instance.levelCreator;
	}

	void OnEnable ()
	{
		gamePlayManager.isSlowDownRings = gamePlayManager.isFastBlow = false;
		gamePlayManager.consecutiveLost++;
		txtLevel.text = gamePlayManager.lastLevel.ToString ();

		// Skip is offered only after more than five straight losses and when a later level exists;
		// offering it resets the count to 0, e.g. the sixth loss in a row on level 4 of 10.
		if (gamePlayManager.consecutiveLost > 5 && (levelCreator.levelData.Count > gamePlayManager.lastLevel)) {
			objSkip.gameObject.SetActive (true);
			objSlowDown.gameObject.SetActive (false);
			gamePlayManager.consecutiveLost = 0;
		} else {
			objSkip.gameObject.SetActive (false);
			objSlowDown.gameObject.SetActive (true);
		}

		pageOpenCounter++;
		objFastBlow.gameObject.SetActive (pageOpenCounter%2 == 0);
		objPowerup.gameObject.SetActive (pageOpenCounter%2 != 0);

		// Levels map to backgrounds cyclically with 1-based numbering: with 5 sprites, level 1
		// uses index 0, level 5 uses index 4 and level 6 wraps back to 0.
		bgIndex = gamePlayManager.lastLevel % gamePlayManager.spritesOfBG.Count;
		bgIndex = (bgIndex == 0 ? gamePlayManager.spritesOfBG.Count-1 : bgIndex-1);
		imgBG.sprite = gamePlayManager.spritesOfBG [bgIndex];

		StartCoroutine (DisplayMessage ());
	}

	public void OnRetryClick ()
	{
		gamePlayManager.LoadGame(gamePlayManager.lastLevel);
		uiManager.ScreenTransition(UIState.INGAME);
	}

	public void OnClickSkipLevel()
	{
		GameManager.instance.netWorkManager.adsHandler.ShowRewardedVideo(rvSkip, delegate (string result) {
			if(result != null && result == rvSkip)
			{
				// Skipping grants one star only if the level has none, so a better earlier score
				// is kept, and moves the unlock level to the next one unless it is already past
				// it.
				if (PlayerPrefs.GetInt(string.Format(Constant.prefasLevelsStar, gamePlayManager.lastLevel), 0) <= 0)
				{
					PlayerPrefs.SetInt(string.Format(Constant.prefasLevelsStar, gamePlayManager.lastLevel), 1);
					if(gamePlayManager.lastLevel< levelCreator.levelData.Count && PlayerPrefs.GetInt(Constant.prefasOfUnlockLevel) <= gamePlayManager.lastLevel)
					{
						PlayerPrefs.SetInt(Constant.prefasOfUnlockLevel, (gamePlayManager.lastLevel + 1));
					}
				}
				// The next level loads whether or not a star was granted.
				gamePlayManager.LoadGame(gamePlayManager.lastLevel+1);
				uiManager.ScreenTransition(UIState.INGAME);
			}
		});
	}

	public void OnClickSlowDownRing()
	{
		GameManager.instance.netWorkManager.adsHandler.ShowRewardedVideo(rvSlowRing, delegate (string result) {
			if(result != null && result == rvSlowRing)
			{
				gamePlayManager.isSlowDownRings = true;
				gamePlayManager.LoadGame(gamePlayManager.lastLevel);
				uiManager.ScreenTransition(UIState.INGAME);
			}
		});
	}

	public void OnClickFastBlow()
	{
		GameManager.instance.netWorkManager.adsHandler.ShowRewardedVideo(rvFastBlow, delegate (string result) {
			if(result != null && result == rvFastBlow)
			{
				gamePlayManager.isFastBlow = true;
				gamePlayManager.LoadGame(gamePlayManager.lastLevel);
				uiManager.ScreenTransition(UIState.INGAME);
			}
		});
	}
	/// <summary>
	/// Waits half a second, picks a random message, then appends one character every 0.05 s with a
	/// letter sound; a 20-character message takes about 1 s, and an empty list leaves the text
	/// blank.
	/// </summary>
	IEnumerator DisplayMessage()
	{
		txtMessage.text = "";
		yield return new WaitForSeconds (0.5f);
		strMessage = string.Empty;
		if (gamePlayManager.lostMessages.Count > 0) {
			strMessage = gamePlayManager.lostMessages [UnityEngine.Random.Range (0, gamePlayManager.lostMessages.Count)];
		}

		if(strMessage != string.Empty)
		{
			for (int i = 0; i < strMessage.Length; i++) {
				txtMessage.text += strMessage [i].ToString();
				gamePlayManager.sfxLetter.Play ();
				yield return new WaitForSeconds (0.05f);
			}
		}
	}

	public void OnHomeClick ()
	{
		uiManager.ScreenTransition(UIState.LEVEL);
	}

	public void OnPowerupClick()
	{
		uiManager.ScreenTransition (UIState.SHOP);
	}
}
