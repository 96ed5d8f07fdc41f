using UnityEngine;

/// <summary>
/// Holds the panels and the button sounds; one panel shows per state.
/// </summary>
public class UIManager : MonoBehaviour
{
    #region Variables

    public UIState curentState;

    public PanelLobby panelLobby;
    public PanelLevels panelLevels;
    public PanelInGame panelInGame;
    public PanelWin panelWin;
    public PanelLost panelLost;
    public PanelOneMoreChance panelOneMoreChance;
    public PanelShop panelShop;
    public PanelDailyPrize panelDailyPrize;
    public UIRateus uiRateus;

    public AudioSource buttonClick;
    public AudioSource buttonLocked;
    public AudioSource buttonGemCollect;
    public AudioSource buttonGiftOpen;
    public AudioSource buttonGiftLocked;

    #endregion

    #region Functions

    /// <summary>
    /// Hides the panel of the current state and shows the one of the new state.
    /// </summary>
    internal void ScreenTransition(UIState argState)
    {
        PanelOfState(curentState).SetActive(false);
        curentState = argState;
        PanelOfState(argState).SetActive(true);
    }

    private GameObject PanelOfState(UIState argState)
    {
        switch (argState)
        {
            case UIState.LEVEL: return panelLevels.gameObject;
            case UIState.SHOP: return panelShop.gameObject;
            // PAUSE is the in-game screen with play held back.
            case UIState.INGAME:
            case UIState.PAUSE: return panelInGame.gameObject;
            case UIState.WIN: return panelWin.gameObject;
            case UIState.LOST: return panelLost.gameObject;
            case UIState.ONEMORECHANCE: return panelOneMoreChance.gameObject;
            case UIState.DAILYPRIZE: return panelDailyPrize.gameObject;
            default: return panelLobby.gameObject;
        }
    }

    internal void ButtonSound()
    {
        buttonClick.Play();
    }

    internal void ButtonLocked()
    {
        buttonLocked.Play();
    }

    #endregion
}
