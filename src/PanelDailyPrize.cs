/*
 * Shows the daily prize and grants it as soon as the panel is enabled, not on claim. It picks a
 * background from the last level, saves the daily-prize time through Utility.SaveCurentTime with
 * 0, and reads the saved prize day. It then shows that many reward items and grants that day's
 * reward: ring 1 on day 2, ball 1 on day 3, and 1000 diamonds on any other day value. Claim only
 * moves the UI to nextState, which this class never assigns.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelDailyPrize : MonoBehaviour
{
    internal UIState nextState;

    private UIManager uiManager;
    private GamePlayManager gamePlayManager;
    private ScoreManager scoreManager;

    public Image imageBG;
    public List<Transform> objsHidden;

    private int dayCouunt;
    private int bgIndex;

    private void Awake()
    {
        uiManager = GameManager.instance.uiManager;
        gamePlayManager = GameManager.instance.gamePlayManager;
        scoreManager = GameManager.instance.scoreManager;
    }

    private void OnEnable()
    {
        // Level n uses sprite (n − 1) mod count: with 5 sprites, level 7 gives 2 then 1, and level
        // 5 gives 0 then wraps to 4.
        bgIndex = gamePlayManager.lastLevel % gamePlayManager.spritesOfBG.Count;
        bgIndex = (bgIndex == 0) ? gamePlayManager.spritesOfBG.Count - 1 : bgIndex - 1;

        imageBG.sprite = gamePlayManager.spritesOfBG[bgIndex];

        Utility.SaveCurentTime(Constant.prefasTimeDailyPrize, 0);

        // GetInt returns 0 when the key is unset, so an unset day, 0, and anything above 3 all
        // take the default branch.
        switch (PlayerPrefs.GetInt(Constant.prefasDailyPrizeDay)) {
            case 1:
                // objsHidden needs at least four entries, since every branch indexes 0 through 3.
                objsHidden[0].gameObject.SetActive(true);
                objsHidden[1].gameObject.SetActive(false);
                objsHidden[2].gameObject.SetActive(false);
                objsHidden[3].gameObject.SetActive(false);

                break;

            case 2:
                objsHidden[0].gameObject.SetActive(true);
                objsHidden[1].gameObject.SetActive(true);
                objsHidden[2].gameObject.SetActive(false);
                objsHidden[3].gameObject.SetActive(false);

                PlayerPrefs.SetInt(string.Format(Constant.prefasPurchasedRing, 1), 1);

                break;

            case 3:
                objsHidden[0].gameObject.SetActive(true);
                objsHidden[1].gameObject.SetActive(true);
                objsHidden[2].gameObject.SetActive(true);
                objsHidden[3].gameObject.SetActive(false);

                PlayerPrefs.SetInt(string.Format(Constant.prefasPurchasedBall, 1), 1);

                break;

            default:
                objsHidden[0].gameObject.SetActive(true);
                objsHidden[1].gameObject.SetActive(true);
                objsHidden[2].gameObject.SetActive(true);
                objsHidden[3].gameObject.SetActive(true);

                // Added each time the panel is enabled with such a day value.
                scoreManager.RealDiamonds += 1000;

                break;
        }

    }

    /// <summary>
    /// Rewards were already granted in OnEnable; this only navigates.
    /// </summary>
    public void OnClickClaim() {
        uiManager.ScreenTransition(nextState);
    }
}
