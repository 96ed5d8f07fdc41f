/*
 * Keeps one unfired projectile at the station: it spawns it, grows it while the player holds, and
 * fires it on release. After each shot ReadyForNewBall spawns the next one once delayBetweenBall
 * has passed. CreateBall picks an egg type when a ScoreManager threshold has been reached by
 * BallBlowCount; the two coloured eggs also need a one-shot unlock flag in PlayerPrefs. On level 1
 * the station also moves the tutorial along, from the hand hint to the shoot hint and then to a
 * tutorial ring three seconds after the first shot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlowStation : MonoBehaviour
{
    #region Variables

    public GameObject textObj;
    public BoxCollider2D myCollder;
    [SerializeField]
    private List<GameObject> objSmokePool;
    private GamePlayManager gamePlayManager;
    private UIManager uiManager;
    private ScoreManager scoreManager;
    private GameObject ballReference;
    private GameObject objSpawnable;
    /// <summary>
    /// Spawn point in the station's local space.
    /// </summary>
    private Vector3 deafaultPos = new Vector3(0f, 0.4f, 0f);
    private Vector3 maxScale;
    private bool isBallPressed;
    private float delayBetweenBall = 0.5f;
    private bool isTutorial;
    private float raiseSizeSpeed;

    #endregion


    #region Start & Update
    void Start()
    {
        gamePlayManager = GameManager.instance.gamePlayManager;
        uiManager = GameManager.instance.uiManager;
        scoreManager = GameManager.instance.scoreManager;

        CreateBall();

        // The hint text is hidden after level 10.
        if (gamePlayManager.lastLevel > 10)
        {
            textObj.SetActive(false);
        }

        // When this is the only station, its touch area is widened to 9 by 14.
        if(gamePlayManager.blowStationCount == 1)
        {
            myCollder.size = new Vector2(9f,14f);
        }

        // The growth rate is fixed once per station at Start.
        raiseSizeSpeed = (gamePlayManager.isFastBlow) ? Constant.raiseFastBallSize : Constant.raiseBallSize;

    }

    void OnDisable()
    {
        // Stops a pending tutorial ring from spawning if the station is disabled within the
        // three-second wait.
        CancelInvoke("TutorialHandler");
    }

    void Update()
    {
        if (ballReference && isBallPressed && uiManager.curentState == UIState.INGAME)
        {
            // Each frame the Lerp closes a fraction of the remaining gap to the maximum size, so
            // growth slows as it nears the limit. With a factor of 0.1, a gap of 1.0 shrinks to
            // 0.9, then to 0.81.
            ballReference.transform.localScale = Vector3.Lerp(ballReference.transform.localScale,
                                                        Constant.GetMaxBallSize(),
                                                        Time.deltaTime * raiseSizeSpeed);
        }
    }
    #endregion

    #region Functions
    private void CreateBall()
    {
        // Only one unfired projectile exists per station, and none is made outside the INGAME and
        // PAUSE states.
        if (ballReference == null)
        {
            if (uiManager.curentState == UIState.INGAME || uiManager.curentState == UIState.PAUSE)
            {
                // The thresholds are checked in order: normal egg, then two-colour, then
                // five-colour, and the first one reached wins and is reset. The coloured eggs also
                // need their unlock flag, which is cleared on use, so an unlock gives one egg.
                // Without the flag a plain ball spawns, but the counter is still reset.
                if (scoreManager.exitCountEggNormal <= scoreManager.BallBlowCount)
                {
                    scoreManager.ResetEggNormal();
                    objSpawnable = gamePlayManager.prefabEggNormal;
                }
                else if (scoreManager.exitCountEgg2Color <= scoreManager.BallBlowCount)
                {
                    scoreManager.ResetEgg2Color();

                    if(PlayerPrefs.GetInt(string.Format(Constant.prefasUnlockPower,1)) != 0)
                    {
                        objSpawnable = gamePlayManager.prefabEgg2Color;
                        PlayerPrefs.SetInt(string.Format(Constant.prefasUnlockPower, 1), 0);
                    }
                    else
                    {
                        objSpawnable = gamePlayManager.prefabBall;
                    }
                }
                else if (scoreManager.exitCountEgg5Color <= scoreManager.BallBlowCount)
                {
                    scoreManager.ResetEgg5Color();
                    if (PlayerPrefs.GetInt(string.Format(Constant.prefasUnlockPower, 3)) != 0)
                    {
                        objSpawnable = gamePlayManager.prefabEgg5Color;
                        PlayerPrefs.SetInt(string.Format(Constant.prefasUnlockPower, 3), 0);
                    }
                    else
                    {
                        objSpawnable = gamePlayManager.prefabBall;
                    }
                }
                else
                {
                    objSpawnable = gamePlayManager.prefabBall;
                }

                // The projectile is parented to the station only to place it at deafaultPos. It is
                // then moved into the fired container while keeping its world position, so it does
                // not follow the station. Its scale is set last, in the container's space.
                ballReference = Instantiate(objSpawnable, Vector3.zero, Quaternion.identity);
                ballReference.transform.SetParent(this.transform);
                ballReference.transform.localPosition = deafaultPos;
                ballReference.transform.SetParent(gamePlayManager.firedBallsContainer.transform, true);
                ballReference.transform.localScale = Constant.GetMinBallSize();
            }

        }
    }

    internal void OnMouseDown()
    {
        if (uiManager.curentState == UIState.INGAME)
        {
            // The first press while the hand hint shows swaps it for the shoot hint.
            if (gamePlayManager.handObj.activeInHierarchy)
            {
                gamePlayManager.handObj.SetActive(false);
                uiManager.panelInGame.tutorialShoot.SetActive(true);
            }
            isBallPressed = true;

            gamePlayManager.sfxBlow.Play();
        }
    }

    internal void OnMouseUp()
    {
        if (uiManager.curentState == UIState.INGAME)
        {
            isBallPressed = false;
            gamePlayManager.sfxBlow.Stop();
            gamePlayManager.sfxRelease.Play();


            if (ballReference)
            {
                ballReference.GetComponent<Ball>().FiredBall();
                ballReference = null;
                // Assigns 1 to the BallBlowCount that CreateBall's egg thresholds compare against.
                scoreManager.BallBlowCount = 1;
                // Restarting the coroutine means only the latest release schedules a spawn, so
                // quick repeated releases do not queue several.
                StopCoroutine("ReadyForNewBall");
                StartCoroutine("ReadyForNewBall");


                // Runs on level 1 once per station, guarded by isTutorial, and only while the
                // shoot hint is showing.
                if (gamePlayManager.lastLevel == 1
                    && uiManager.panelInGame.tutorialShoot.activeInHierarchy
                    && !isTutorial)
                {
                    uiManager.panelInGame.tutorialShoot.SetActive(false);
                    isTutorial = true;
                    Invoke("TutorialHandler", 3f);
                }
            }
        }

    }

    private void TutorialHandler()
    {
        gamePlayManager.CreateTutorialRing();
    }

    /// <summary>
    /// After the delay CreateBall runs, and it does nothing if a projectile is already present or
    /// the game is not in INGAME or PAUSE.
    /// </summary>
    IEnumerator ReadyForNewBall()
    {
        yield return new WaitForSeconds(delayBetweenBall);
        CreateBall();
    }
    #endregion
}
