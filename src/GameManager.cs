using System;
using UnityEngine;

/// <summary>
/// Entry point of the scene: holds the managers and the level data, sets the first-launch
/// defaults and opens the daily prize or the lobby.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    public GamePlayManager gamePlayManager;
    public UIManager uiManager;
    public ScoreManager scoreManager;
    public NetWorkManager netWorkManager;
    public LevelCreator levelCreator;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        if (PlayerPrefs.GetInt(Constant.prefasFirstUser) == 0)
        {
            PlayerPrefs.SetInt(Constant.prefasFirstUser, 1);
            // The starting ball and ring are owned, so they can be chosen again after another.
            PlayerPrefs.SetInt(string.Format(Constant.prefasPurchasedBall, 0), 1);
            PlayerPrefs.SetInt(string.Format(Constant.prefasPurchasedRing, 0), 1);
            // Every power can be bought from the start: its countdown ends now.
            for (int i = 0; i < Constant.powerUnlockTime.Length; i++)
            {
                Utility.SaveCurentTime(string.Format(Constant.prefasUnlockPowerTime, i));
            }
        }

        if (IsDailyPrizeDue())
        {
            PlayerPrefs.SetInt(Constant.prefasDailyPrizeDay, PlayerPrefs.GetInt(Constant.prefasDailyPrizeDay) + 1);
            uiManager.panelDailyPrize.nextState = UIState.LOBBY;
            uiManager.ScreenTransition(UIState.DAILYPRIZE);
        }
        else
        {
            uiManager.ScreenTransition(UIState.LOBBY);
        }
    }

    /// <summary>
    /// Due when no prize was taken yet, or the last one was taken on an earlier day.
    /// </summary>
    private bool IsDailyPrizeDue()
    {
        string savedTime = PlayerPrefs.GetString(Constant.prefasTimeDailyPrize, string.Empty);
        return savedTime == string.Empty || DateTime.FromBinary(Convert.ToInt64(savedTime)).Date < DateTime.Now.Date;
    }
}
