/*
 * Shows a seven-second second-chance countdown after a loss, offering a rewarded ad that continues
 * the current level. TimerRadialFill drains a radial image while counting down seconds, reveals
 * the decline button after the first second, and declines automatically when time runs out. Both
 * accepting and declining reset lastLostLevel before handing control back to GamePlayManager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class PanelOneMoreChance : MonoBehaviour {

	public Image imageBG;
	public Image imgTimer;

	public Text txtLevel;
	public Text txtTimer;
	public Transform transformNoThanks;

	private UIManager uiManager;
	private GamePlayManager gamePlayManager;

	private int bgIndex;
	private float elapsedTime;
	float fillValue;
	float timeOut = 7;

	string rvOnemorechance = "onemorechance";

	void Awake ()
	{
		uiManager = GameManager.instance.uiManager;
		gamePlayManager = GameManager.instance.gamePlayManager;
	}

	void OnEnable ()
	{
		// Stops a countdown left from an earlier display so only one runs at a time.
		StopAllCoroutines ();
		bgIndex = gamePlayManager.lastLevel % gamePlayManager.spritesOfBG.Count;
		bgIndex = (bgIndex == 0 ? gamePlayManager.spritesOfBG.Count-1 : bgIndex-1);
		imageBG.sprite = gamePlayManager.spritesOfBG [bgIndex];

		txtLevel.text = gamePlayManager.lastLevel.ToString ();

		transformNoThanks.gameObject.SetActive (false);
		imgTimer.fillAmount = 1;
		txtTimer.text = ((int)timeOut).ToString();
		StartCoroutine (TimerRadialFill ());
	}

	public void OnClickYes ()
	{
		GameManager.instance.netWorkManager.adsHandler.ShowRewardedVideo(rvOnemorechance, delegate (string result) {
			if(result != null && result == rvOnemorechance)
			{
				gamePlayManager.lastLostLevel = 0;
				gamePlayManager.BlastRingOnAds ();
				uiManager.ScreenTransition(UIState.INGAME);
			}
		});
	}

	public void OnClickNo ()
	{
		gamePlayManager.lastLostLevel = 0;
		gamePlayManager.GameFinished (UIState.LOST);
	}

	IEnumerator TimerRadialFill()
	{
		elapsedTime = 0f;
		while (elapsedTime < timeOut) {
			fillValue = Mathf.Lerp (1f, 0f, elapsedTime / timeOut);
			// Example: after 2.5 s, fillValue is 1 − 2.5/7 ≈ 0.64, and 0.64 × 7 = 4.5 truncates to
			// 4 on screen.
			txtTimer.text = ((int)(fillValue * timeOut)).ToString();
			imgTimer.fillAmount = fillValue;
			elapsedTime += Time.deltaTime;
			// fillValue * timeOut is the seconds left, so No Thanks appears once 6 or fewer
			// remain, one second in.
			if(!transformNoThanks.gameObject.activeInHierarchy && (fillValue * timeOut) <= timeOut-1)
			{
				transformNoThanks.gameObject.SetActive (true);
			}
			yield return new WaitForEndOfFrame ();
		}
		OnClickNo ();
	}
}
