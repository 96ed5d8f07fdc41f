/// <summary>
/// Screens of the game; PAUSE is the in-game screen with play held back.
/// </summary>
public enum UIState
{
    LOBBY,
    LEVEL,
    SHOP,
    INGAME,
    PAUSE,
    WIN,
    LOST,
    ONEMORECHANCE,
    DAILYPRIZE
}
