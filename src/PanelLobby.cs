/*
 * Drives the lobby screen: it shows earned versus possible stars, sends buttons to other screens,
 * toggles global audio and runs a timed gift that pays a random diamond reward. On enable it
 * recounts stars and starts a once-per-second GiftTicToc poll that compares a stored unlock time
 * with the clock, and OnDisable cancels that poll and hides any flying gems. Claiming the gift
 * stores a new unlock time, then DiamondBunchAnimation flies the pooled gem objects to the diamond
 * counter before it credits the reward. The isGiftPaying flag survives disabling, so a reward not
 * yet credited plays again on the next enable.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class PanelLobby : MonoBehaviour {

	[SerializeField]
	private Text txtTotalStar;
	public Text txtDiamonds;
	public Text txtGiftTime;
	public Text txtGiftDiamonds;
	public Animation giftAnim;
	public Animation shineAnim;

	public GameObject objDiamond;
	public GameObject objGiftShine;
	public GameObject objGiftTop;
	/// <summary>
	/// Pool of gem objects built once in Awake and reused by every gift animation; they are hidden,
	/// not destroyed.
	/// </summary>
	List<GameObject> prefabsDiamonds = new List<GameObject>();


	private UIManager uiManager;
	private GamePlayManager gamePlayManager;
	private LevelCreator levelCreator;
	private ScoreManager scoreManager;

	private int totalLevelStar;
	private int totalEarnStar;

	/// <summary>
	/// True once the unlock time has passed; while it is true, GiftTicToc skips the clock check
	/// entirely.
	/// </summary>
	private bool isGiftAvailable;
	/// <summary>
	/// Set when a gift is claimed and cleared only after the diamonds are credited.
	/// </summary>
	private bool isGiftPaying;
	private DateTime currentDate;
	private DateTime oldDate;
	private long tempLongTime;
	private TimeSpan differenceTime;

	public Sprite audioOn;
	public Sprite audioOff;
	public Image audioIcon;

	private void Awake()
	{
		audioIcon.sprite = audioOn;
		uiManager = GameManager.instance.uiManager;
		gamePlayManager = GameManager.instance.gamePlayManager;
		scoreManager = GameManager.instance.scoreManager;
		levelCreator = GameManager.instance.levelCreator;

		// Five hidden gems are created under this panel; the gift animation moves them one after
		// another, so this count sets how many fly.
		for (int i = 0; i < 5; i++) {
			GameObject temp = Instantiate(objDiamond, Vector3.zero, Quaternion.identity);
			temp.transform.SetParent (transform);
			prefabsDiamonds.Add (temp);
			temp.SetActive (false);
		}
	}



	private void OnEnable()
	{
		TotalStarCalculate ();

		// Availability is reset so the GiftTicToc call below re-reads the stored unlock time
		// instead of keeping the state from the last visit.
		isGiftAvailable = false;
		txtGiftDiamonds.enabled = false;
		// The direct call fills the countdown at once, before the first repeat one second later.
		GiftTicToc();
		InvokeRepeating("GiftTicToc", 1, 1);
		// A gift whose gems had not landed when the lobby was hidden flies again and pays now.
		if (isGiftPaying)
			StartCoroutine ("DiamondBunchAnimation");
	}

	private void OnDisable()
	{
		CancelInvoke("GiftTicToc");
		ClearDiamondPrefab ();
	}

	private void TotalStarCalculate()
	{
		// Each level can give at most three stars, so 20 levels give a possible total of 60.
		totalLevelStar = levelCreator.levelData.Count * 3;
		totalEarnStar = 0;
		for (int i = 0; i < levelCreator.levelData.Count; i++) {
			// Star keys use 1-based level numbers, so loop index 0 reads level 1's stars.
			totalEarnStar += PlayerPrefs.GetInt (string.Format(Constant.prefasLevelsStar, (i+1)));
		}
		txtTotalStar.text = string.Format("{0}/{1}", totalEarnStar, totalLevelStar);
	}

	public void OnClickPlay()
	{
		// Starts without boosters, from the stored last level or level 1 when none is saved.
		gamePlayManager.isSlowDownRings = gamePlayManager.isFastBlow = false;
		gamePlayManager.LoadGame(PlayerPrefs.GetInt(Constant.prefasOfLastLevel, 1));
		uiManager.ScreenTransition(UIState.INGAME);
	}

	public void OnClickLevel()
	{
		uiManager.ScreenTransition(UIState.LEVEL);
	}

	public void OnClickShop()
	{
		uiManager.ScreenTransition(UIState.SHOP);
	}

	public void OnClickShare()
	{
		Application.OpenURL(Constant.strRateusAndroid);
	}

	public void OnClickRateus()
	{
		Application.OpenURL(Constant.strRateusAndroid);
	}

	public void OnClickSound()
	{
		// The shown icon serves as the mute state, so icon and volume flip together; Awake starts
		// it at audioOn.
		if (audioIcon.sprite == audioOn) {
			audioIcon.sprite = audioOff;
			AudioListener.volume = 0;
		} else {
			audioIcon.sprite = audioOn;
			AudioListener.volume = 1;
		}
	}

	public void OnClickGift()
	{
		if (isGiftAvailable)
		{
			uiManager.buttonGiftOpen.Play();
			// Saves a new unlock time under the gift key, passing the delay at the stored index (0
			// before the first claim); index 1 is then written, so every later claim uses the
			// second delay.
			Utility.SaveCurentTime(Constant.prefasTimeUnlockGift, Constant.UnlockGiftTime[PlayerPrefs.GetInt(Constant.prefasGiftTimeIndex,0)]);
			PlayerPrefs.SetInt (Constant.prefasGiftTimeIndex, 1);
			isGiftAvailable = false;
			// Set before the animation starts, so hiding the lobby mid-flight replays the gems and
			// still pays on the next enable.
			isGiftPaying = true;
			// With isGiftAvailable now false, this call re-reads the new unlock time and switches
			// the gift back to the countdown view.
			GiftTicToc();
			StartCoroutine ("DiamondBunchAnimation");

			shineAnim.Play ();
		}
		else
			uiManager.buttonGiftLocked.Play();
	}

	/// <summary>
	/// Reads the stored unlock time: with no saved value, or a time already passed, it hides the
	/// countdown and marks the gift ready; otherwise it shows the hours, minutes and seconds left.
	/// </summary>
	private void GiftTicToc()
	{
		if(!isGiftAvailable)
		{
			if (PlayerPrefs.GetString (Constant.prefasTimeUnlockGift, string.Empty) != string.Empty) {
				currentDate = DateTime.Now;
				// The saved string holds a DateTime.ToBinary value as a number, turned back into a
				// date here.
				tempLongTime = Convert.ToInt64 (PlayerPrefs.GetString (Constant.prefasTimeUnlockGift));
				oldDate = DateTime.FromBinary (tempLongTime);
				differenceTime = oldDate.Subtract (currentDate);

				// Example: unlock at 10:00:00 and now 09:58:30 gives 00 : 01 : 30 on screen; from
				// 10:00:00 on, the gift becomes ready.
				if (differenceTime.TotalSeconds <= 0) {
					if (txtGiftTime.transform.parent.gameObject.activeInHierarchy) {
						txtGiftTime.transform.parent.gameObject.SetActive (false);
					}

					isGiftAvailable = true;
					giftAnim.Play ();
					objGiftShine.SetActive (false);
					objGiftTop.SetActive (true);
				} else {
					if (!txtGiftTime.transform.parent.gameObject.activeInHierarchy) {
						txtGiftTime.transform.parent.gameObject.SetActive (true);
						objGiftShine.SetActive (true);
						objGiftTop.SetActive (false);
					}

					// If the ready animation was running, it is stopped and the gift returns to
					// its rest position and unit scale.
					if (giftAnim.isPlaying) {
						giftAnim.Stop ();
						giftAnim.transform.GetComponent<RectTransform>().anchoredPosition = new Vector3 (0f, -88f, 0f);
						giftAnim.transform.localScale = Vector3.one;
					}

					txtGiftTime.text = string.Format ("{0} : {1} : {2}", differenceTime.Hours.ToString ("00"),
						differenceTime.Minutes.ToString ("00"), differenceTime.Seconds.ToString ("00"));
				}
			} else {
				// With no saved unlock time, the gift counts as available at once.
				if (txtGiftTime.transform.parent.gameObject.activeInHierarchy) {
					txtGiftTime.transform.parent.gameObject.SetActive (false);
				}

				isGiftAvailable = true;
				giftAnim.Play ();
				objGiftShine.SetActive (false);
				objGiftTop.SetActive (true);
			}
		}
	}

	/// <summary>
	/// Hides every pooled gem; OnDisable and the end of the gift animation both use it.
	/// </summary>
	private void ClearDiamondPrefab()
	{
		for (int i = 0; i < prefabsDiamonds.Count; i++) {
			prefabsDiamonds [i].SetActive (false);
		}
	}

	float moveTime = 0.1f;
	Vector3 animScale1 = new Vector3(0.4f, 0.4f, 0.4f);
	float elapsedTime;
	/// <summary>
	/// Each gem in turn appears at the gift, shrinks to 0.4 scale while moving to the diamond
	/// counter over moveTime (0.1 s), then hides; only after the last gem is the reward rolled and
	/// added.
	/// </summary>
	IEnumerator DiamondBunchAnimation()
	{
		for (int i = 0; i < prefabsDiamonds.Count; i++) {
			uiManager.buttonGemCollect.Play ();
			prefabsDiamonds [i].transform.position = txtGiftTime.transform.parent.position;
			prefabsDiamonds [i].transform.localScale = Vector3.one;
			prefabsDiamonds [i].SetActive (true);

			elapsedTime = 0f;
			while (elapsedTime < moveTime) {
				prefabsDiamonds[i].transform.localScale = Vector3.Lerp(Vector3.one, animScale1, elapsedTime/moveTime);
				prefabsDiamonds[i].transform.position = Vector3.Lerp(txtGiftTime.transform.parent.position, txtDiamonds.transform.parent.position, elapsedTime/moveTime);
				elapsedTime += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
			prefabsDiamonds [i].transform.position = txtDiamonds.transform.parent.position;
			prefabsDiamonds [i].SetActive (false);
		}

		// Random.Range with int arguments excludes the upper bound, so the reward runs from
		// rewardOfGift[0] to rewardOfGift[1] minus 1.
		int diamonds = UnityEngine.Random.Range (Constant.rewardOfGift[0], Constant.rewardOfGift[1]);
		txtGiftDiamonds.text = string.Format ("+{0}", diamonds);
		txtGiftDiamonds.enabled = true;
		txtGiftDiamonds.gameObject.GetComponent<Animation> ().Play ();

		scoreManager.RealDiamonds = scoreManager.RealDiamonds + diamonds;
		// Cleared right after crediting, so disabling the lobby during the pause below does not
		// replay or pay again.
		isGiftPaying = false;
		ClearDiamondPrefab ();
		uiManager.buttonGemCollect.Play ();

		// After a one-second pause the shop opens automatically the first time only; storing 100
		// makes the zero check fail on later gifts.
		yield return new WaitForSeconds (1f);
		if (PlayerPrefs.GetInt (Constant.prefasOfShopOpen) == 0)
		{
			PlayerPrefs.SetInt (Constant.prefasOfShopOpen, 100);
			uiManager.ScreenTransition (UIState.SHOP);
		}
	}
}
