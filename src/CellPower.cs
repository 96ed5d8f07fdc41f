/*
 * A shop cell for one power with a cooldown. Index 0 is shown as permanently active with no timer.
 * Other indices read a saved time string, turn it into a DateTime with FromBinary, and count down
 * to it. TicToc runs once on enable and then every second until disable; it compares that time
 * with now and either shows the remaining time or marks the cell ready to buy. A ready, affordable
 * click plays a rewarded video. On success it spends diamonds, saves the unlock flag and a new
 * time, and reloads the target so the countdown restarts.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class CellPower : MonoBehaviour
{
    public int powerIndex; // set in editor    
    public int unlockTime; // set in editor
    public int unlockDiamonds;
    public bool unlockAds;

    public GameObject objActive;    
    public GameObject objDeactive;
    public GameObject objNonTimer;
    public Text txtTimeClock;


    private string strRV = "powerPurchased";

    private ScoreManager scoreManager;
    private DateTime currentDate;
    private DateTime oldDate;
    private long tempLongTime;
    private TimeSpan differenceTime;    
    /// <summary>
    /// True only while the countdown is over; TicToc updates it each second and a purchase clears
    /// it.
    /// </summary>
    private bool isReadyToBuy;

    private int tempTime;

    private void Awake()
    {
        scoreManager = GameManager.instance.scoreManager;
    }

    private void OnEnable()
    {
        isReadyToBuy = false;

        if (powerIndex == 0) {            
            objActive.SetActive(true);
            objDeactive.SetActive(false);
            txtTimeClock.gameObject.SetActive(false);
            objNonTimer.SetActive(false);
        }        
        else {
            currentDate = System.DateTime.Now;
            // Expects the key to hold an integer string, which FromBinary turns back into the
            // moment the power unlocks.
            tempLongTime = System.Convert.ToInt64(PlayerPrefs.GetString(string.Format(Constant.prefasUnlockPowerTime, powerIndex)));
            oldDate = System.DateTime.FromBinary(tempLongTime);

            // Positive means still cooling down; zero or negative means the time has passed.
            differenceTime = oldDate.Subtract(currentDate);
        }
        TicToc();

        // The immediate call above shows the right state at once; the repeats begin one second
        // later.
        InvokeRepeating("TicToc", 1.0f, 1.0f);
    }

    private void OnDisable()
    {
        CancelInvoke("TicToc");
    }

    private void Activation(bool argState)
    {
        // Index 0 keeps its always-active visuals.
        if (powerIndex != 0) {
            objActive.SetActive(false);
            objDeactive.SetActive(true);
            txtTimeClock.gameObject.SetActive(argState);
            objNonTimer.SetActive(!argState);
        }
    }

    private void TicToc() {
        
        if (powerIndex == 0)
            return;

        currentDate = System.DateTime.Now;
        differenceTime = oldDate.Subtract(currentDate);

        // When the time has passed, the clock is hidden, the non-timer object is shown and buying
        // is allowed.
        if (differenceTime.TotalSeconds <= 0) {            
            Activation(false);            
            isReadyToBuy = true;
        }
        else {            
            isReadyToBuy = false;
            Activation(true);
            // Uses Hours, not TotalHours, so a wait of 1 day 2 h 3 min 4 s shows "02 : 03 : 04".
            txtTimeClock.text = string.Format("{0} : {1} : {2}", differenceTime.Hours.ToString("00"), differenceTime.Minutes.ToString("00"), differenceTime.Seconds.ToString("00"));
        }
    }

    public void OnClickMe() {

        // Diamonds are only checked here; they are subtracted inside the callback, after a
        // matching video result.
        if (unlockDiamonds <= scoreManager.RealDiamonds && isReadyToBuy) {

            GameManager.instance.netWorkManager.adsHandler.ShowRewardedVideo(strRV, (string result) => {
                if (result != null && result == strRV) {

                    scoreManager.RealDiamonds -= unlockDiamonds;

                    PlayerPrefs.SetInt(string.Format(Constant.prefasUnlockPower, powerIndex), 1);
                    // Writes a new time under the same key that OnEnable and TicToc read, using
                    // this power's entry in Constant.powerUnlockTime.
                    Utility.SaveCurentTime(string.Format(Constant.prefasUnlockPowerTime, powerIndex), Constant.powerUnlockTime[powerIndex]);

                    // Reloads oldDate from what was just saved, so the next TicToc counts down
                    // from the new time.
                    tempLongTime = System.Convert.ToInt64(PlayerPrefs.GetString(string.Format(Constant.prefasUnlockPowerTime, powerIndex)));
                    oldDate = System.DateTime.FromBinary(tempLongTime);

                    Activation(true);

                    isReadyToBuy = false;
                }
            });
        }
    }
}
