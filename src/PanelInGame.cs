/*
 * Runs the in-game HUD. It handles the home button and tutorial close. It flies a diamond icon
 * from a world point to the diamond counter and then credits level diamonds, and it animates the
 * level progress bar. It also runs the freeze power in two stages: an icon flies from the pickup
 * to the freeze slot, then a fill runs for freezePowerTime while GamePlayManager.isFreezePowerRun
 * is true. The bar and freeze coroutines are stored so that a new call cancels the running one,
 * and ResetUpperBar clears both displays and the freeze at level start. Start caches the managers
 * and the main camera, so the world-to-screen methods rely on it having run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelInGame : MonoBehaviour
{
    public Text txtMaster;
    public Text txtDiamonds;
    public Text txtGiftDiamonds;
    public Text txtLevelCurent;
    public Text txtNextLevel;

    public UITutorial uITutorial;
    public GameObject tutorial1;
    public GameObject tutorial2;
    public GameObject tutorial3;
    public GameObject tutorial4;
    public GameObject tutorial5;
    public GameObject tutorialShoot;
    public Transform transAnimDiamond;
    public Transform transFreeze;
    public Transform tranFreezeMove;
        
    public GameObject objBackButton;

    public GameObject objUpperBar;
    public Image imgFillBar;
    public Image imgFillFreeze;

    private UIManager uiManager;
    private ScoreManager scoreManager;
    private GamePlayManager gamePlayManager;

    [SerializeField] private Animation animMaster;

    /// <summary>
    /// All durations here are in seconds of scaled game time, because the loops add Time.deltaTime.
    /// </summary>
    private float timeAnimDiamond = 0.5f;
    private float elapsedTime;

    /// <summary>
    /// End scale of the flying diamond, which shrinks from 1 to 0.1 as it reaches the counter.
    /// </summary>
    private Vector3 diamondScale = new Vector3(0.1f, 0.1f, 0.1f);
    private Transform diamondIcon;
    private Camera mainCam;
    private Vector3 defaultIconPos;

    private Coroutine barCoroutine;
    private float barFillTime = 0.5f;
    private float barElapsedTime;
    private float barStartValue;

    private float freezeMoveTime = 0.5f;
    private float freezeElapsedTime;
    private Vector3 freezeMoveStartPos;
    private float freezePowerTime = 3.0f;
    private float freezePowerElapsedTime;
    private Coroutine freezeCoroutine;

    private void Start()
    {
        uiManager = GameManager.instance.uiManager;
        scoreManager = GameManager.instance.scoreManager;
        gamePlayManager = GameManager.instance.gamePlayManager;

        animMaster.gameObject.GetComponent<Text>().color = gamePlayManager.colorMaster;

        // The parent of the diamond text is the flight target for DiamondAnimation.
        diamondIcon = txtDiamonds.transform.parent;
        mainCam = Camera.main;
    }

    public void OnHomeClick()
    {
        uiManager.curentState = UIState.INGAME;
        uiManager.ScreenTransition(UIState.LEVEL);
    }

    internal void MasterAnimation(string argString, Color argColor) {
        txtMaster.text = argString;
        txtMaster.color = argColor;
        animMaster.Play();        
    }

    public void OnClickTutorialClose(GameObject argObject)
    {
        argObject.SetActive(false);
        // The state and back button come back only after a 0.5 s delay.
        StartCoroutine(DelayOnTutorial());
    }

    IEnumerator DelayOnTutorial()
    {
        yield return new WaitForSeconds(0.5f);
        uiManager.curentState = UIState.INGAME;
        objBackButton.SetActive(true);
    }

    internal void RewardDiamond(Vector3 argPosition, int argRing)
    {
        // Converts the world point to screen space for the UI icon and zeroes z. defaultIconPos
        // and elapsedTime are fields shared by every DiamondAnimation, and diamond flights are not
        // tracked or cancelled.
        defaultIconPos = mainCam.WorldToScreenPoint(argPosition);
        defaultIconPos.z = 0.0f;
        StartCoroutine(DiamondAnimation(argPosition, argRing));
    }

    internal void ResetUpperBar()
    {
        // The bar is shown only once lastLevel is above Constant.barVisibilityLevel.
        objUpperBar.SetActive(GameManager.instance.gamePlayManager.lastLevel > Constant.barVisibilityLevel);
        imgFillBar.fillAmount = 0f;
        imgFillFreeze.fillAmount = 0f;
        txtLevelCurent.text = string.Format("{0}", GameManager.instance.gamePlayManager.lastLevel);
        txtNextLevel.text = string.Format("{0}", GameManager.instance.gamePlayManager.lastLevel + 1);
        GameManager.instance.gamePlayManager.isFreezePowerRun = false;
        // Stops whichever freeze stage is running, so a freeze from the last level cannot set the
        // flag again.
        if (freezeCoroutine != null)
            StopCoroutine(freezeCoroutine);
        transFreeze.gameObject.SetActive(false);
        tranFreezeMove.gameObject.SetActive(false);
    }

    internal void FillBar(float argFill)
    {
        // A new target replaces the running fill, and the next animation starts from the current
        // amount.
        if (barCoroutine != null)
            StopCoroutine(barCoroutine);

        barCoroutine = StartCoroutine(FillBarAnimation(argFill));
    }

    IEnumerator DiamondAnimation(Vector3 argPosition, int argRing)
    {        
        transAnimDiamond.localScale = Vector3.one;        
        transAnimDiamond.position = defaultIconPos;

        transAnimDiamond.gameObject.SetActive(true);

        elapsedTime = 0.0f;     

        // t = elapsed / 0.5, so at 0.25 s the icon is halfway in position and scale.
        while (elapsedTime < timeAnimDiamond) {            
            transAnimDiamond.localScale = Vector3.Lerp(Vector3.one, diamondScale, elapsedTime / timeAnimDiamond);
            transAnimDiamond.position = Vector3.Lerp(defaultIconPos, diamondIcon.position, elapsedTime / timeAnimDiamond);
            elapsedTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        uiManager.buttonGemCollect.Play();

        transAnimDiamond.gameObject.SetActive(false);

        // Diamonds are credited only after the flight ends; argRing must be a valid index into
        // Constant.rewardDiamonds.
        scoreManager.LevelDiamonds += Constant.rewardDiamonds[argRing];
    }

    IEnumerator FillBarAnimation(float argFill) {

        barElapsedTime = 0f;
        barStartValue = imgFillBar.fillAmount;

        while (barElapsedTime < barFillTime) {
            // From 0.2 to 0.6, the fill is 0.4 after 0.25 s.
            imgFillBar.fillAmount = Mathf.Lerp(barStartValue, argFill, barElapsedTime / barFillTime);
            barElapsedTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        // The last loop frame stops with t below 1, so this snaps to the exact target.
        imgFillBar.fillAmount = argFill;
    }

    internal void FreezeIconCollect(Vector3 argTarget)
    {
        // World z is forced to 0 before projecting to screen space.
        argTarget.z = 0.0f;
        // A new pickup clears the old fill and stops the flight or freeze already running, so the
        // new freeze gets its full time.
        imgFillFreeze.fillAmount = 0f;
        transFreeze.gameObject.SetActive(true);

        tranFreezeMove.position = mainCam.WorldToScreenPoint(argTarget);

        // freezeCoroutine holds whichever stage runs, so this stops a flight or a running freeze
        // alike.
        if (freezeCoroutine != null)
            StopCoroutine(freezeCoroutine);
        freezeCoroutine = StartCoroutine(CollectFreezeAnimation());
    }

    IEnumerator CollectFreezeAnimation() {

        gamePlayManager.sfxFreeze.Play();

        freezeElapsedTime = 0f;
        freezeMoveStartPos = tranFreezeMove.position;

        tranFreezeMove.gameObject.SetActive(true);

        while (freezeElapsedTime < freezeMoveTime) {
            // Lerps from the pickup's screen point to the freeze slot over freezeMoveTime.
            tranFreezeMove.position = Vector3.Lerp(freezeMoveStartPos, transFreeze.transform.position, freezeElapsedTime / freezeMoveTime);
            freezeElapsedTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        tranFreezeMove.position = transFreeze.transform.position;
        tranFreezeMove.gameObject.SetActive(false);

        // Reuses the same field for the second stage, so ResetUpperBar and later pickups can still
        // stop it.
        freezeCoroutine = StartCoroutine(FreezePowerRun());
    }

    IEnumerator FreezePowerRun() {

        freezePowerElapsedTime = 0f;
        GameManager.instance.gamePlayManager.isFreezePowerRun = true;

        while (freezePowerElapsedTime < freezePowerTime) {
            // The fill goes from 0 to 1 over 3 s, for example 0.5 at 1.5 s, while isFreezePowerRun
            // stays true.
            imgFillFreeze.fillAmount = Mathf.Lerp(0f, 1f, freezePowerElapsedTime / freezePowerTime);
            freezePowerElapsedTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        tranFreezeMove.gameObject.SetActive(false);
        transFreeze.gameObject.SetActive(false);
        // ResetUpperBar also clears this flag and stops the freeze of the last level.
        GameManager.instance.gamePlayManager.isFreezePowerRun = false;
    }
}
