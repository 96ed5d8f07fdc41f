/*
 * Runs the level-won screen: on enable it credits the level's diamonds, rates the level by
 * mistakes, keeps the best star count, unlocks the next level and animates the earned stars. A
 * rewarded ad can triple the shown diamonds once per opening by adding twice the level amount,
 * since the single amount was already credited in OnEnable. The next-level button reloads the last
 * level when no later level exists.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class PanelWin : MonoBehaviour {

	public List<Transform> listOfStars;
	public AudioSource starSFX1;
	public AudioSource starSFX2;
	public AudioSource starSFX3;

	[SerializeField]
	private Text txtLevel;
	[SerializeField]
	private Image imgBG;
	[SerializeField]
	private Text txtEarnDiamonds;
	[SerializeField]
	private GameObject objWhatsHappen;

	private GamePlayManager gamePlayManager;
	private UIManager uiManager;
	private LevelCreator levelCreator;
	private ScoreManager scoreManager;

	private int unlockLevel;
	private bool isNextLevelAvailable;
	/// <summary>
	/// Each star grows over 0.15 s, after an initial 0.35 s pause.
	/// </summary>
	private float animTime = 0.15f;
	private float animWaitTime = 0.35f;
	private int activateStarNumber;
	private int oldStar;
	private float elapsedTime;
	private int bgIndex;
	private bool is3X;
	string rv3X = "diamonds3x";

	private void Awake()
	{
		gamePlayManager = GameManager.instance.gamePlayManager;
		uiManager = GameManager.instance.uiManager;
		levelCreator = GameManager.instance.levelCreator;
		scoreManager = GameManager.instance.scoreManager;
	}

	private void OnEnable()
	{
		is3X = false;
		gamePlayManager.isSlowDownRings = gamePlayManager.isFastBlow = false;
		gamePlayManager.consecutiveLost = 0;
		txtEarnDiamonds.text = scoreManager.LevelDiamonds.ToString ();
		// Level diamonds are added to the balance on every enable, before any ad multiplier.
		scoreManager.RealDiamonds = scoreManager.RealDiamonds + scoreManager.LevelDiamonds;
		txtLevel.text = gamePlayManager.lastLevel.ToString ();
		objWhatsHappen.SetActive (gamePlayManager.lastLevel <= Constant.barVisibilityLevel);

		bgIndex = gamePlayManager.lastLevel % gamePlayManager.spritesOfBG.Count;
		bgIndex = (bgIndex == 0 ? gamePlayManager.spritesOfBG.Count-1 : bgIndex-1);
		imgBG.sprite = gamePlayManager.spritesOfBG [bgIndex];

		// Fewer than 2 mistakes earn 3 stars, 2 or 3 earn 2, and 4 or more earn 1; e.g. 3 mistakes
		// gives 2 stars.
		if (gamePlayManager.mistakeCounter < 2) {
			activateStarNumber = 3;
			starSFX3.Play ();
		} else if (gamePlayManager.mistakeCounter < 4) {
			activateStarNumber = 2;
			starSFX2.Play ();
		} else {
			activateStarNumber = 1;
			starSFX1.Play ();
		}

		oldStar = PlayerPrefs.GetInt (string.Format (Constant.prefasLevelsStar, gamePlayManager.lastLevel));
		// Only a better result is saved, so replaying a 3-star level for 1 star keeps 3.
		if (activateStarNumber > oldStar) {
			PlayerPrefs.SetInt (string.Format (Constant.prefasLevelsStar, gamePlayManager.lastLevel), activateStarNumber);
		}
		CheckForUnlockLevel ();

		StartAnimation ();
	}

	private void CheckForUnlockLevel()
	{
		unlockLevel = PlayerPrefs.GetInt (Constant.prefasOfUnlockLevel, 1);
		isNextLevelAvailable = (levelCreator.levelData.Count > gamePlayManager.lastLevel);
		// Unlocks only when the won level is the highest unlocked one and a next level exists:
		// with 10 levels and unlock at 4, winning level 4 stores 5 as both unlocked and last
		// level, while winning level 2 changes nothing.
		if(isNextLevelAvailable && unlockLevel < levelCreator.levelData.Count && unlockLevel == gamePlayManager.lastLevel)
		{
			PlayerPrefs.SetInt (Constant.prefasOfUnlockLevel, (unlockLevel+1));
			PlayerPrefs.SetInt (Constant.prefasOfLastLevel, (unlockLevel+1));
		}
	}

	private void StartAnimation ()
	{
		for (int i = 0; i < listOfStars.Count; i++) {
			listOfStars [i].localScale = Vector3.zero;
		}

		StartCoroutine (RunStarAnimation ());
	}

	public void OnNextLevelClick ()
	{
		if (isNextLevelAvailable) {
			gamePlayManager.LoadGame (gamePlayManager.lastLevel + 1);
		} else {
			gamePlayManager.LoadGame (gamePlayManager.lastLevel);
		}
		uiManager.ScreenTransition(UIState.INGAME);
	}

	public void OnHomeClick ()
	{
		uiManager.ScreenTransition(UIState.LEVEL);
	}

	public void OnClick3XDiamondsVideo()
	{
		// is3X is reset on each enable, so the bonus can be taken once per win screen.
		if (!is3X) {
			GameManager.instance.netWorkManager.adsHandler.ShowRewardedVideo (rv3X, delegate (string result) {
				if (result != null && result == rv3X) {
					is3X = true;
					txtEarnDiamonds.text = (scoreManager.LevelDiamonds * 3).ToString ();
					scoreManager.RealDiamonds = scoreManager.RealDiamonds + (scoreManager.LevelDiamonds * 2);
				}
			});
		}
	}

	IEnumerator RunStarAnimation ()
	{
		yield return new WaitForSeconds (animWaitTime);
		// Grows each earned star from zero to full size one after another; stars beyond
		// activateStarNumber stay at the zero scale set in StartAnimation.
		for (int i = 0; i < activateStarNumber; i++) {
			elapsedTime = 0f;
			while (elapsedTime < animTime) {	
				listOfStars [i].localScale = Vector3.Lerp(Vector3.zero, Vector3.one, elapsedTime/animTime);
				elapsedTime += Time.deltaTime;
				yield return new WaitForEndOfFrame ();
			}
			listOfStars [i].localScale = Vector3.one;
		}
	}
}
