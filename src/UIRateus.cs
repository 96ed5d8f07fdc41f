/*
 * Hides the rate prompt on either answer, opening the store link on a like, and schedules
 * DelayOnClose to set the UI state back to in-game after half a second.
 */
using UnityEngine;

public class UIRateus : MonoBehaviour {

	private UIManager uiManager;

	void Start ()
	{
		uiManager = GameManager.instance.uiManager;
	}

	public void OnClickLike ()
	{
		Application.OpenURL (Constant.strRateusAndroid);
		this.gameObject.SetActive (false);
		Invoke ("DelayOnClose", 0.5f);
	}

	public void OnClickDisLike ()
	{
		this.gameObject.SetActive (false);
		Invoke ("DelayOnClose", 0.5f);
	}

	void DelayOnClose ()
	{
		uiManager.curentState = UIState.INGAME;
	}
}
