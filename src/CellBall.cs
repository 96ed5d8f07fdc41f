/*
 * A shop cell for one ball skin, with three states: NeedToBuy, UseIt and Active. On enable it
 * reads the saved active-ball index and this ball's purchase flag from PlayerPrefs to pick the
 * state and show the lock or unlock visuals. A click either buys the ball with diamonds or a
 * rewarded video, or makes it the active ball. Making it active fires GamePlayManager's ball
 * event. Each enabled cell has UnlockStatus subscribed to that event between OnEnable and
 * OnDisable, so all cells refresh their highlight and label, and the cell that was active drops
 * back to UseIt.
 */
using UnityEngine;
using UnityEngine.UI;

public class CellBall : MonoBehaviour
{
    [SerializeField] private int ballIndex; // set in editor
    [SerializeField] private int unlockDiamonds; // set in editor

    [SerializeField] private bool unlockAds; // set in editor

    [SerializeField] private GameObject holderActive; // set in editor    
    [SerializeField] private Text txtStatus; // set in editor

    [SerializeField] private GameObject objUnlock, objLock;

    // Private
    private ScoreManager scoreManager;
    

    private enum Status
    {
        NeedToBuy, UseIt, Active
    }

    /// <summary>
    /// Drives OnClickMe. It moves forward through purchase and selection, and goes back only from
    /// Active to UseIt, inside UnlockStatus.
    /// </summary>
    private Status myStatus;

    private int activeIndex;

    private string strRV = "ballPurchased";

    private void Awake()
    {
        scoreManager = GameManager.instance.scoreManager;
    }

    private void OnEnable()
    {
        GamePlayManager.del_OnBallShoped+=UnlockStatus;

        // With no saved choice, ball 0 counts as active.
        activeIndex = PlayerPrefs.GetInt(Constant.prefasOfActiveBall, 0);

        // The active check comes before the purchase flag, so with no saved prefs ball 0 is Active
        // without ever being bought, while ball 2 with flag 0 is NeedToBuy.
        if (activeIndex == ballIndex) {
            myStatus = Status.Active;
            Activation(true);
        } else if (PlayerPrefs.GetInt(string.Format(Constant.prefasPurchasedBall, ballIndex)) != 0) {
            myStatus = Status.UseIt;
            Activation(true);
        }
        else {
            myStatus = Status.NeedToBuy;
            Activation(false);
        }
    }

    private void OnDisable()
    {
        GamePlayManager.del_OnBallShoped-= UnlockStatus;
    }

    /// <summary>
    /// Every state change goes through here, so the lock visuals and the status text stay in step.
    /// </summary>
    private void Activation(bool argState)
    {
        objUnlock.SetActive(argState);
        objLock.SetActive(!argState);

        UnlockStatus();
    }

    private void UnlockStatus()
    {
        activeIndex = PlayerPrefs.GetInt(Constant.prefasOfActiveBall, 0);

        holderActive.SetActive(activeIndex == ballIndex);
        // Locked cells also get "use it" here; only the active index reads "using".
        txtStatus.text = (activeIndex == ballIndex) ? "using" : "use it";

        // This is how a cell that lost the selection becomes clickable again when another cell
        // fires the event.
        if (myStatus == Status.Active) {            
            if (activeIndex != ballIndex) {
                myStatus = Status.UseIt;
            }
        }
    }

    public void OnClickMe() {

        switch (myStatus) {

            case Status.NeedToBuy:

                // A price of 0 skips the diamond path entirely. With price 500 and 300 diamonds,
                // the click falls through to the video branch, and does nothing if unlockAds is
                // false.
                if (unlockDiamonds > 0 && unlockDiamonds <= scoreManager.RealDiamonds) {
                    scoreManager.RealDiamonds -= unlockDiamonds;                    
                    PlayerPrefs.SetInt(string.Format(Constant.prefasPurchasedBall, ballIndex), 1);
                    myStatus = Status.UseIt;
                    Activation(true);
                } else if (unlockAds) {
                    // The unlock happens later, in the callback, and only when the result equals
                    // the same tag string; a null or different result leaves the ball locked.
                    GameManager.instance.netWorkManager.adsHandler.ShowRewardedVideo(strRV, (string result) => {
                        if (result != null && result == strRV) {
                            PlayerPrefs.SetInt(string.Format(Constant.prefasPurchasedBall, ballIndex), 1);
                            myStatus = Status.UseIt;
                            Activation(true);
                        }
                    });
                }

                break;

            case Status.UseIt:            
                // The index is saved before the event fires, so every subscribed UnlockStatus,
                // this cell's included, reads the new active ball.
                PlayerPrefs.SetInt(Constant.prefasOfActiveBall, ballIndex);
                myStatus = Status.Active;
                GamePlayManager.FireOnBallShoped();
                break;

            // Clicking the already active ball does nothing.
            default: break;
        }
    }

}
