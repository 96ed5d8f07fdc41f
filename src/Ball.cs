/*
 * A launched ball or egg flies straight up and, when it hits a ring, compares its width with the
 * ring's to decide the outcome: the ring is cleared, the shot passes through, or the shot is too
 * big and counts as a mistake. It starts still; FiredBall begins the upward motion in Update, and
 * OnMouseDownDevice drops a flying ball under gravity as a trigger. Both the collision and the
 * trigger callbacks lead to SizeComparer. For eggs, SizeComparer hands off to EggKillCheck, whose
 * colour rules decide which rings an egg may clear.
 */
using UnityEngine;

public class Ball : MonoBehaviour
{
    #region Variables

    [SerializeField]
    private ShapeType shapeType;
    public Rigidbody2D rigidbody2D;
    public Collider2D colliderRef;
    public SpriteRenderer spriteOfBall;
    public SpriteRenderer spriteOfBallExtra;
    public ParticleSystem.ColorOverLifetimeModule colorOverLifetime;

    private GamePlayManager gamePlayManager;
    private UIManager uiManager;
    private ScoreManager scoreManager;
    private bool isFired;
    private int percentageValue;
    private int ringIndex;
    private float moveSpeed;
    /// <summary>
    /// -1 means no colour is locked yet. The first ring a normal egg reaches in EggKillCheck fixes
    /// its colour index here.
    /// </summary>
    private int eggNormalKillIndex = -1;
    /// <summary>
    /// The two ring colour indexes a two-colour egg may clear, both picked in Start.
    /// </summary>
    private int[] egg2ColorKillIndex = new int[2];

    #endregion


    #region Start & Update
    void Start()
    {
        gamePlayManager = GameManager.instance.gamePlayManager;
        uiManager = GameManager.instance.uiManager;
        scoreManager = GameManager.instance.scoreManager;

        if (shapeType == ShapeType.BALL)
        {
            moveSpeed = Constant.ballMoveSpeed;
            // The sprite comes from the saved active-ball index, so the chosen skin must exist in
            // ballSprite.
            spriteOfBall.sprite = gamePlayManager.ballSprite[PlayerPrefs.GetInt(Constant.prefasOfActiveBall)];
        }
        else
        {
            moveSpeed = Constant.eggMoveSpeed;
            if (shapeType == ShapeType.EGG_2_COLOR)
            {
                // The integer Random.Range excludes its max. The first index is 0 or 1 and the
                // second runs from 2 to Length-1, so the two colours never match.
                egg2ColorKillIndex[0] = Random.Range(0, 2);
                egg2ColorKillIndex[1] = Random.Range(2, Constant.ringColor.Length);
                spriteOfBall.color = Constant.ringColor[egg2ColorKillIndex[0]];
                spriteOfBallExtra.color = Constant.ringColor[egg2ColorKillIndex[1]];
            }
        }

    }

    void Update()
    {
        if (isFired)
        {
            // Moves along the ball's local up axis at moveSpeed units per second, scaled by frame
            // time so the speed does not depend on frame rate.
            this.transform.Translate(Vector3.up * Time.deltaTime * moveSpeed);
        }
    }
    #endregion

    #region Functions
    internal void FiredBall()
    {
        // Turns on hit detection and starts the upward motion that Update applies from the next
        // frame.
        colliderRef.enabled = true;
        isFired = true;
    }

    /// <summary>
    /// Only acts on a ball in flight. It stops the upward push, hands the ball to gravity and makes
    /// its collider a trigger, so it falls through rather than bouncing.
    /// </summary>
    internal void OnMouseDownDevice()
    {
        if (isFired)
        {
            isFired = false;
            rigidbody2D.mass = 1.0f;
            rigidbody2D.gravityScale = 1.0f;
            colliderRef.isTrigger = true;
        }
    }

    // if its not trigger
    private void OnCollisionEnter2D(Collision2D colObject)
    {
        // Walls destroy the ball with no scoring, mistake or effect.
        if (colObject.transform.tag == Constant.tagOfWall)
        {
            Destroy(this.gameObject);
        }
        else if (colObject.transform.tag == Constant.tagOfGoal)
        {
            SizeComparer(colObject.gameObject);
        }
    }

    // if its trigger
    void OnTriggerEnter2D(Collider2D colObject)
    {
        if (colObject.transform.tag == Constant.tagOfWall)
        {
            Destroy(this.gameObject);
        }
        else if (colObject.transform.tag == Constant.tagOfGoal)
        {
            SizeComparer(colObject.gameObject);
        }
    }

    /// <summary>
    /// Compares the ball's width to the ring's as an integer percentage, truncated: a 1.8 ball in a
    /// 2.0 ring gives 90. A value from the ring's minimum up to maxPercentage clears the ring.
    /// Above the maximum is a mistake. Below the minimum, eggs still try EggKillCheck and plain
    /// balls just pass.
    /// </summary>
    void SizeComparer(GameObject argObj)
    {
        // Hits are ignored in any state other than INGAME, for example while a lost game is being
        // shown.
        if (uiManager.curentState != UIState.INGAME)
        {
            return;
        }

        // Stored in a field because EggKillCheck and ParticleOnDestroy read ringIndex afterwards.
        ringIndex = argObj.GetComponent<Ring>().typeIndex;
        percentageValue = (int)((this.gameObject.GetComponent<Collider2D>().bounds.size.x * 100) / argObj.GetComponent<Collider2D>().bounds.size.x);
        // SizeCheck
        if ((percentageValue >= Constant.minPercentage[ringIndex]) && (percentageValue <= Constant.maxPercentage))
        {
            // The five-colour egg is not in this test, so in range it falls to the else branch and
            // clears the ring directly.
            if (shapeType == ShapeType.EGG_NORMAL || shapeType == ShapeType.EGG_2_COLOR)
            {
                EggKillCheck(argObj);
            }
            else
            {
                argObj.GetComponent<Ring>().RemoveOnPerfectShot();
            }

            // The popup text is sized from the ring's y scale times 200.
            gamePlayManager.TextAnimation(percentageValue, argObj.transform.position, gamePlayManager.colorGoodSizePercentage, argObj.transform.localScale.y * 200);
            gamePlayManager.sfxGood.Play();

            // The exact maximum is tested before the exact minimum, so if the two were equal the
            // 5-diamond master reward would win.
            if (percentageValue == Constant.maxPercentage)
            {
                uiManager.panelInGame.MasterAnimation("master!", Constant.ringColor[ringIndex]);
                uiManager.panelInGame.txtGiftDiamonds.text = string.Format("+{0}", 5);
                uiManager.panelInGame.txtGiftDiamonds.enabled = true;
                uiManager.panelInGame.txtGiftDiamonds.gameObject.GetComponent<Animation>().Play();
                scoreManager.LevelDiamonds += 5;
                gamePlayManager.sfxMaster.Play();
            }
            else if (percentageValue == Constant.minPercentage[ringIndex])
            {
                uiManager.panelInGame.MasterAnimation("hero!", Constant.ringColor[ringIndex]);
                uiManager.panelInGame.txtGiftDiamonds.text = string.Format("+{0}", 2);
                uiManager.panelInGame.txtGiftDiamonds.enabled = true;
                uiManager.panelInGame.txtGiftDiamonds.gameObject.GetComponent<Animation>().Play();
                scoreManager.LevelDiamonds += 2;
                gamePlayManager.sfxMaster.Play();
            }
        }
        else
        {
            // Too big: the mistake counter is incremented, the ring shakes, and the ball bursts in
            // the ring's colour and is destroyed.
            if (percentageValue > Constant.maxPercentage)
            {
                gamePlayManager.mistakeCounter += 1;
                argObj.GetComponent<Ring>().ShakeOnHit();
                ParticleOnDestroy();
                Destroy(this.gameObject);
                gamePlayManager.sfxBad.Play();
            }
            else if (percentageValue >= 75)
            {
                // Eggs of every type may still clear an undersized hit through their colour rule;
                // a plain ball shows the percentage in the bad colour and passes through.
                if (shapeType == ShapeType.EGG_NORMAL || shapeType == ShapeType.EGG_2_COLOR || shapeType == ShapeType.EGG_5_COLOR)
                {
                    EggKillCheck(argObj);
                }
                else
                {
                    gamePlayManager.TextAnimation(percentageValue, argObj.transform.position, gamePlayManager.colorBadSizePercentage, argObj.transform.localScale.y * 200);
                    gamePlayManager.sfxPass.Play();
                }
            }
            else
            {
                if (shapeType == ShapeType.EGG_NORMAL || shapeType == ShapeType.EGG_2_COLOR || shapeType == ShapeType.EGG_5_COLOR)
                {
                    EggKillCheck(argObj);
                }
                else
                {
                    // Below 75 a plain ball passes silently, with no percentage text.
                    gamePlayManager.sfxPass.Play();
                }
            }

        }

    }

    /// <summary>
    /// A normal egg locks onto the colour of the first ring it reaches and afterwards clears only
    /// rings of that colour. A two-colour egg clears rings matching either of its indexes. A
    /// five-colour egg clears any ring. A plain ball matches no case and does nothing here.
    /// </summary>
    void EggKillCheck(GameObject argRing)
    {
        switch (shapeType)
        {
            case ShapeType.EGG_NORMAL:
                if(eggNormalKillIndex < 0)
                {
                    eggNormalKillIndex = ringIndex;
                    // The egg is tinted to the colour it just locked onto.
                    spriteOfBall.color = Constant.ringColor[ringIndex];
                }

                if (eggNormalKillIndex == ringIndex)
                {
                    argRing.GetComponent<Ring>().RemoveOnPerfectShot();
                    gamePlayManager.sfxGood.Play();
                }

                break;

            case ShapeType.EGG_2_COLOR:
                if (egg2ColorKillIndex[0] == ringIndex || egg2ColorKillIndex[1] == ringIndex)
                {
                    argRing.GetComponent<Ring>().RemoveOnPerfectShot();
                    gamePlayManager.sfxGood.Play();
                }
                break;
            case ShapeType.EGG_5_COLOR:
                argRing.GetComponent<Ring>().RemoveOnPerfectShot();
                gamePlayManager.sfxGood.Play();
                break;
        }

    }

    void ParticleOnDestroy()
    {
        GameObject particle = Instantiate(gamePlayManager.particleBallBlast, transform.position, Quaternion.identity);
        // The burst takes the colour of the ring hit last, read through ringIndex.
        particle.GetComponent<ParticleSystem>().startColor = Constant.ringColor[ringIndex];
        // The particle object is removed after one second.
        Destroy(particle, 1f);
    }

    #endregion
}
