/*
 * Steps through tutorial pages one at a time, with buttons chosen by index: page 0 offers Next and
 * Skip, page 1 adds Prev, and page 2 offers Prev and Ready. Enabling restarts at page 0, and both
 * Skip and Ready play the button sound and hand off to GamePlayManager.CreateTutorialRing.
 */
using UnityEngine;
using System.Collections.Generic;

public class UITutorial : MonoBehaviour {

	private GamePlayManager gamePlayManager;
	private UIManager uiManager;
	[SerializeField]
	private GameObject objNext;
	[SerializeField]
	private GameObject objPrev;
	[SerializeField]
	private GameObject objSkip;
	[SerializeField]
	private GameObject objReady;

	[SerializeField]
	private List<GameObject> guidePages;

	private int pageIndex;

	private void Awake ()
	{
		gamePlayManager = GameManager.instance.gamePlayManager;
		uiManager = GameManager.instance.uiManager;
	}

	private void OnEnable ()
	{
		pageIndex = 0;
		UpdateTutorialPage ();
	}

	private void UpdateTutorialPage ()
	{
		// Everything is hidden first, so each call leaves only the current page and its buttons
		// visible.
		objNext.SetActive (false);
		objPrev.SetActive (false);
		objSkip.SetActive (false);
		objReady.SetActive (false);
		for (int i = 0; i < guidePages.Count; i++) {
			guidePages [i].SetActive (false);
		}
		guidePages [pageIndex].SetActive (true);

		switch (pageIndex) {
		case 0:
			objNext.SetActive (true);
			objSkip.SetActive (true);
			break;
		case 1:
			objNext.SetActive (true);
			objPrev.SetActive (true);
			objSkip.SetActive (true);
			break;
		case 2:
			objPrev.SetActive (true);
			objReady.SetActive (true);
			break;
		default:
			break;
		}
	}

	private void StartGame ()
	{
		gamePlayManager.CreateTutorialRing ();
	}

	public void OnClickSkip ()
	{
		uiManager.ButtonSound ();
		StartGame ();
	}

	public void OnClickReady ()
	{
		uiManager.ButtonSound ();
		StartGame ();
	}

	public void OnClickNext()
	{
		uiManager.ButtonSound ();
		pageIndex++;
		UpdateTutorialPage ();
	}

	public void OnClickPrev ()
	{
		uiManager.ButtonSound ();
		pageIndex--;
		UpdateTutorialPage ();
	}
}
