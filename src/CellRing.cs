/*
 * A shop cell for one ring skin, using the same three-state flow as the ball cell but with the
 * ring keys and the ring event. OnEnable picks NeedToBuy, UseIt or Active from the saved
 * active-ring index and this ring's purchase flag. A click buys the ring or selects it. Selection
 * saves the index and fires the ring event, which every enabled cell handles in UnlockStatus to
 * refresh its label and highlight and, if it was Active, step back to UseIt.
 */
using UnityEngine;
using UnityEngine.UI;

public class CellRing : MonoBehaviour
{
    [SerializeField] private int ringIndex; // set in editor
    [SerializeField] private int unlockDiamonds; // set in editor

    [SerializeField] private bool unlockAds; // set in editor

    [SerializeField] private GameObject holderActive; // set in editor    
    [SerializeField] private Text txtStatus; // set in editor

    [SerializeField] private GameObject objUnlock, objLock;

    private string strRV = "ringPurchased";

    // Private
    private ScoreManager scoreManager;
    
    private enum Status
    {
        NeedToBuy, UseIt, Active
    }

    /// <summary>
    /// Only UnlockStatus demotes Active to UseIt; OnClickMe handles the forward moves.
    /// </summary>
    private Status myStatus;

    private int activeIndex;


    private void Awake()
    {
        scoreManager = GameManager.instance.scoreManager;
    }

    private void OnEnable()
    {
        GamePlayManager.del_OnRingShoped+=UnlockStatus;

        // With nothing saved, index 0 is the active ring.
        activeIndex = PlayerPrefs.GetInt(Constant.prefasOfActiveRing, 0);

        // Being the active ring counts before being purchased, so ring 0 starts Active even with
        // no purchase flag.
        if (activeIndex == ringIndex) {
            myStatus = Status.Active;
            Activation(true);
        } else if (PlayerPrefs.GetInt(string.Format(Constant.prefasPurchasedRing, ringIndex)) != 0) {
            myStatus = Status.UseIt;
            Activation(true);
        } else {
            myStatus = Status.NeedToBuy;
            Activation(false);
        }
    }

    private void OnDisable()
    {
        GamePlayManager.del_OnRingShoped-= UnlockStatus;
    }

    private void Activation(bool argState)
    {
        objUnlock.SetActive(argState);
        objLock.SetActive(!argState);

        // Refreshes the text and highlight after every lock or unlock change.
        UnlockStatus();
    }

    private void UnlockStatus()
    {
        activeIndex = PlayerPrefs.GetInt(Constant.prefasOfActiveRing, 0);

        holderActive.SetActive(activeIndex == ringIndex);
        txtStatus.text = (activeIndex == ringIndex) ? "using" : "use it";

        // When another ring fires the event, this lets the former active cell be selected again.
        if (myStatus == Status.Active) {            
            if (activeIndex != ringIndex) {                
                myStatus = Status.UseIt;
            }
        }
    }

    public void OnClickMe() {

        switch (myStatus) {

            case Status.NeedToBuy:

                // Needs a positive price and enough diamonds. Price 300 with 1000 diamonds leaves
                // 700 and unlocks the ring; with 200 diamonds it tries the video if unlockAds is
                // set.
                if (unlockDiamonds > 0 && unlockDiamonds <= scoreManager.RealDiamonds) {
                    scoreManager.RealDiamonds -= unlockDiamonds;
                    PlayerPrefs.SetInt(string.Format(Constant.prefasPurchasedRing, ringIndex), 1);

                    myStatus = Status.UseIt;
                    Activation(true);
                }
                else if (unlockAds) {
                    GameManager.instance.netWorkManager.adsHandler.ShowRewardedVideo(strRV,
                        (string result) => {
                            // The video result must match the tag exactly; otherwise the ring
                            // stays locked and no diamonds are spent.
                            if (result != null && result == strRV) {
                                PlayerPrefs.SetInt(string.Format(Constant.prefasPurchasedRing, ringIndex), 1);
                                myStatus = Status.UseIt;
                                Activation(true);
                            }
                        });
                }

                break;

            case Status.UseIt:          
                // The index must be saved before FireOnRingShoped, because each handler reads it
                // back from PlayerPrefs.
                PlayerPrefs.SetInt(Constant.prefasOfActiveRing, ringIndex);
                myStatus = Status.Active;
                GamePlayManager.FireOnRingShoped();
                break;
            // Active cells ignore clicks.
            default: break;
        }
    }
}
