/*
 * A ring drops in with a short overshoot animation and then falls while the game is INGAME and no
 * freeze is running. It arms its collider below screenEndY and starts pulsing below blinkY. If it
 * reaches the end line the game is lost; if a ball clears it, it spawns a freeze pickup, shrinks,
 * adds a good pass and is destroyed. Each destruction asks GamePlayManager to check for a win, and
 * each removed-row event shifts the ring up 3 units.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Ring : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// Selects the sprite pair and the colour and minimum-percentage entries that Ball reads. It
    /// must be set before Start runs, because Start reads it.
    /// </summary>
    internal int typeIndex;
    [SerializeField]
    private SpriteRenderer spriteUpper;
    [SerializeField]
    private SpriteRenderer spriteLower;
    [SerializeField]
    private Collider2D colliderObject;
    private UIManager uiManager;
    private GamePlayManager gamePlayManager;
    private float elapsedTime;
    private Vector3 defaultScale;
    private Vector3 startScale;
    /// <summary>
    /// Guards RemoveOnPerfectShot so a ring is only cleared once.
    /// </summary>
    private bool isAlreadyRemoved;
    private Coroutine blinkController;
    private float BlinkTime = 0.4f;
    private float blinkY = -1.5f;
    /// <summary>
    /// The pulse shrinks the ring to 98% of its starting scale.
    /// </summary>
    private float blinkRatio = 0.98f;
    private float moveSpeed;

    /// <summary>
    /// Stays true until JuicyMove finishes, and while it is true Update neither moves the ring nor
    /// arms it.
    /// </summary>
    private bool isJucyRun = true;
    private float screenEndY = 5f;
    private float timeJuicy1 = 0.4f;
    private float timeJuicy2 = 0.1f;

    private Vector3 juicyStart;
    private Vector3 juicyTarget1;
    private Vector3 juicyTarget2;

    #endregion

    #region Start & Update

    void Start()
    {
        startScale = this.gameObject.transform.localScale;
        uiManager = GameManager.instance.uiManager;
        gamePlayManager = GameManager.instance.gamePlayManager;

        moveSpeed = gamePlayManager.isSlowDownRings ? Constant.ringSlowMoveSpeed : Constant.ringMoveSpeed;

        // Sprites are indexed first by the saved ring skin, then by typeIndex.
        spriteUpper.sprite = gamePlayManager.upperRingsSprites.spriteLevel[PlayerPrefs.GetInt(Constant.prefasOfActiveRing)].sprites[typeIndex];
        spriteLower.sprite = gamePlayManager.lowerRingsSprites.spriteLevel[PlayerPrefs.GetInt(Constant.prefasOfActiveRing)].sprites[typeIndex];

        StartCoroutine(JuicyMove());

    }

    private void OnEnable()
    {
        // The subscribe and unsubscribe pair stops the static event from moving rings that are
        // disabled.
        GamePlayManager.del_OnRowRemoved += OnRemoveRow;
    }

    private void OnDisable()
    {
        GamePlayManager.del_OnRowRemoved -= OnRemoveRow;
    }

    void Update()
    {
        if (uiManager.curentState == UIState.INGAME && !isJucyRun)
        {
            if(!gamePlayManager.isFreezePowerRun)
            {
                this.transform.Translate(Vector3.down * Time.deltaTime * moveSpeed);

                // The collider turns on once the ring is below screenEndY (5 in local y), unless
                // it has already been cleared.
                if (!colliderObject.enabled && this.transform.localPosition.y < screenEndY && !isAlreadyRemoved)
                {
                    colliderObject.enabled = true;
                }

                // Pulsing starts once, below local y -1.5, and blinkController stops it from
                // restarting every frame.
                if (blinkController == null && !isAlreadyRemoved && this.transform.localPosition.y < blinkY)
                {
                    blinkController = StartCoroutine(Blink());
                }
            }
        }
    }
    #endregion

    #region Function

    private void OnTriggerEnter2D(Collider2D colObject)
    {
        if (colObject.transform.tag == Constant.tagOfEndLine)
        {
            StopBlink();
            // Switching to LOST makes Ball ignore further hits. One second later CallEndGame sets
            // INGAME back before starting the loss transition.
            uiManager.curentState = UIState.LOST;
            Invoke("CallEndGame", 1f);
            gamePlayManager.sfxBlow.Stop();
            gamePlayManager.sfxLoss.Play();
        }
    }

    void CallEndGame()
    {
        uiManager.curentState = UIState.INGAME;
        gamePlayManager.GameLostTransition();
    }

    private void OnDestroy()
    {
        // Every destroyed ring asks for a win check, whether it was cleared or destroyed some
        // other way.
        gamePlayManager.CheckForWin();
    }

    internal void RemoveOnPerfectShot()
    {
        if(!isAlreadyRemoved)
        {
            isAlreadyRemoved = true;
            this.gameObject.GetComponent<Collider2D>().enabled = false;
            // Stops the entry move, the shake and the pulse. If the entry move is cut short,
            // isJucyRun stays true and Update no longer moves the ring.
            StopAllCoroutines();
            StartCoroutine(FadeIn(0.5f));
            GameManager.instance.uiManager.panelInGame.RewardDiamond(this.transform.position, typeIndex);
        }

    }

    internal void ShakeOnHit()
    {
        if(!isAlreadyRemoved)
        {
            StartCoroutine("HitShakeAnimation");
        }

    }

    /// <summary>
    /// Tilts the ring +2 and then -2 degrees before setting it back level, with 0.05 s before each
    /// step.
    /// </summary>
    IEnumerator HitShakeAnimation()
    {
        yield return new WaitForSeconds(0.05f);
        this.transform.localEulerAngles = new Vector3(0, 0, 2);
        yield return new WaitForSeconds(0.05f);
        this.transform.localEulerAngles = new Vector3(0, 0, -2);
        yield return new WaitForSeconds(0.05f);
        this.transform.localEulerAngles = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// Waits a fixed 0.5 s, spawns a freeze pickup at the ring, then shrinks it to zero over
    /// argTime. The good pass is counted only after the shrink, just before Destroy.
    /// </summary>
    IEnumerator FadeIn(float argTime)
    {
        yield return new WaitForSeconds(0.5f);

        gamePlayManager.CreateFreezeInGame(this.transform.position);
        StopBlink();
        elapsedTime = 0f;

        defaultScale = this.transform.localScale;

        while (elapsedTime < argTime)
        {
            this.transform.localScale = Vector3.Lerp(defaultScale,Vector3.zero,(elapsedTime / argTime));
            elapsedTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        
        GameManager.instance.scoreManager.GoodPass += 1;
        Destroy(this.gameObject);
    }

    void StopBlink()
    {
        if(blinkController != null)
        StopCoroutine(blinkController);
    }
    #endregion

    /// <summary>
    /// Pulses forever between full scale and 98% scale, 0.4 s each way, until StopBlink or
    /// StopAllCoroutines ends it.
    /// </summary>
    IEnumerator Blink()
    {
        while (true)
        {
            elapsedTime = 0f;
            while(elapsedTime < BlinkTime)
            {
                this.transform.localScale = Vector3.Lerp(startScale, (startScale * blinkRatio), (elapsedTime / BlinkTime));
                elapsedTime += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            this.transform.localScale = (startScale * blinkRatio);

            elapsedTime = 0f;
            while (elapsedTime < BlinkTime)
            {
                this.transform.localScale = Vector3.Lerp((startScale * blinkRatio), startScale, (elapsedTime / BlinkTime));
                elapsedTime += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            this.transform.localScale = startScale;
        }

    }

    private void OnRemoveRow()
    {
        // Moves the ring 3 units up in local space when a row is removed.
        this.transform.localPosition = this.transform.localPosition + new Vector3(0f, 3f, 0f);
    }

    IEnumerator JuicyMove()
    {
        juicyStart = this.transform.localPosition;
        // On entry the ring overshoots by 0.2 below its target over 0.4 s, settles back up over
        // 0.1 s, and waits 0.5 s. With ringJuicyY = 50 and a start at y 51, it dips to 0.8 and
        // ends at 1.
        juicyTarget1 = juicyStart - new Vector3(0f, (Constant.ringJuicyY + 0.2f), 0f);
        juicyTarget2 = juicyStart - new Vector3(0f, Constant.ringJuicyY, 0f);

        elapsedTime = 0;
        while (elapsedTime < timeJuicy1)
        {
            this.transform.localPosition = Vector3.Lerp(juicyStart, juicyTarget1, (elapsedTime / timeJuicy1));
            elapsedTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        this.transform.localPosition = juicyTarget1;

        elapsedTime = 0;
        while (elapsedTime < timeJuicy2)
        {
            this.transform.localPosition = Vector3.Lerp(juicyTarget1, juicyTarget2, (elapsedTime / timeJuicy2));
            elapsedTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        this.transform.localPosition = juicyTarget2;

        yield return new WaitForSeconds(0.5f);
        isJucyRun = false;
    }
}
