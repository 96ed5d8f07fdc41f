/*
 * Shows one shop tab at a time: enabling the panel opens tab 0, and each tab button hides all
 * scroll views before showing the chosen index.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class PanelShop : MonoBehaviour {

	[SerializeField]
	private List<GameObject> shopScrollview;
	public Text txtDiamoonds;

	private UIManager uiManager;

	private void Awake()
	{
		uiManager = GameManager.instance.uiManager;
	}

	void OnEnable ()
	{
		OnClickShop (0);
	}

	public void OnClickShop(int argIndex)
	{
		for (int i = 0; i < shopScrollview.Count; i++) {
			shopScrollview [i].SetActive (false);
		}

		shopScrollview [argIndex].SetActive (true);
	}

	public void OnClickBack()
	{
		uiManager.ScreenTransition (UIState.LOBBY);
	}
}
