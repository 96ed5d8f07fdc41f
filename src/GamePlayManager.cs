using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sprites of every ring skin, one array of the five ring types per skin.
/// </summary>
[Serializable]
public class RingsSprites
{
    public List<RingSpriteLevel> spriteLevel = new List<RingSpriteLevel>();
}

[Serializable]
public class RingSpriteLevel
{
    public Sprite[] sprites;
}

/// <summary>
/// Plays a level: builds it from the level data, passes touches to the stations and balls, and
/// decides win and loss.
/// </summary>
public class GamePlayManager : MonoBehaviour
{
    #region Variables

    public static event Action del_OnRowRemoved;
    public static event Action del_OnBallShoped;
    public static event Action del_OnRingShoped;

    [Header("Art")]
    public List<Sprite> ballSprite;
    public RingsSprites upperRingsSprites;
    public RingsSprites lowerRingsSprites;
    public List<Sprite> spritesOfBG;
    public SpriteRenderer spriteBG;
    public List<string> lostMessages;

    [Header("Sounds")]
    public AudioSource sfxGood;
    public AudioSource sfxMaster;
    public AudioSource sfxBad;
    public AudioSource sfxPass;
    public AudioSource sfxBlow;
    public AudioSource sfxRelease;
    public AudioSource sfxLoss;
    public AudioSource sfxFreeze;
    public AudioSource sfxLetter;

    [Header("Prefabs")]
    public GameObject prefabBall;
    public GameObject prefabEggNormal;
    public GameObject prefabEgg2Color;
    public GameObject prefabEgg5Color;
    public GameObject prefabRing;
    public GameObject prefabBlowStation;
    public GameObject prefabFreeze;
    public GameObject particleBallBlast;
    public GameObject prefabPercentageText;

    [Header("Scene")]
    public GameObject firedBallsContainer;
    public Transform levelContainer;
    public GameObject handObj;

    public Color colorGoodSizePercentage;
    public Color colorBadSizePercentage;
    public Color colorMaster;

    // The rating prompt opens while this level is played.
    [SerializeField] private int rateusLevel = 6;

    internal int lastLevel;
    internal int blowStationCount;
    internal bool isFastBlow;
    internal bool isSlowDownRings;
    internal bool isFreezePowerRun;
    internal int mistakeCounter;
    internal int consecutiveLost;
    internal int lastLostLevel;

    private UIManager uiManager;
    private ScoreManager scoreManager;
    private LevelData levelData;
    private bool isRingsCreated;
    private BlowStation pressedStation;

    #endregion

    #region Start & Update

    void Start()
    {
        uiManager = GameManager.instance.uiManager;
        scoreManager = GameManager.instance.scoreManager;
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Collider2D touched = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));
            if (touched != null && touched.tag == Constant.tagOfBall)
            {
                touched.GetComponent<Ball>().OnMouseDownDevice();
            }
            else if (touched != null && touched.tag == Constant.tagOfBlowStation)
            {
                pressedStation = touched.GetComponent<BlowStation>();
                pressedStation.OnMouseDown();
            }
        }
        else if (Input.GetMouseButtonUp(0) && pressedStation != null)
        {
            pressedStation.OnMouseUp();
            pressedStation = null;
        }
    }

    #endregion

    #region Level

    internal int RingCount
    {
        get { return levelData.rings.Count; }
    }

    internal void LoadGame(int argLevel)
    {
        StopAllCoroutines();
        lastLevel = argLevel;
        levelData = GameManager.instance.levelCreator.levelData[argLevel - 1];

        foreach (Transform child in levelContainer)
        {
            Destroy(child.gameObject);
        }
        foreach (Transform child in firedBallsContainer.transform)
        {
            Destroy(child.gameObject);
        }

        scoreManager.ResetScore();
        mistakeCounter = 0;
        uiManager.panelInGame.ResetUpperBar();
        spriteBG.sprite = spritesOfBG[(argLevel - 1) % spritesOfBG.Count];

        blowStationCount = levelData.blowStations.Count;
        foreach (BlowStationData station in levelData.blowStations)
        {
            Place(prefabBlowStation, station.position, station.scale);
        }

        // Level 1 keeps its rings back until the tutorial brings them; the hand shows where to
        // press.
        isRingsCreated = false;
        handObj.SetActive(argLevel == 1);
        if (argLevel != 1)
        {
            CreateRings();
        }

        GameObject[] tutorials = { uiManager.panelInGame.tutorial1, uiManager.panelInGame.tutorial2, uiManager.panelInGame.tutorial3, uiManager.panelInGame.tutorial4, uiManager.panelInGame.tutorial5 };
        string[] tutorialKeys = { Constant.prefasOfTutorial1, Constant.prefasOfTutorial2, Constant.prefasOfTutorial3, Constant.prefasOfTutorial4, Constant.prefasOfTutorial5 };
        if (argLevel <= tutorials.Length && PlayerPrefs.GetInt(tutorialKeys[argLevel - 1]) == 0)
        {
            PlayerPrefs.SetInt(tutorialKeys[argLevel - 1], 1);
            StartCoroutine(OpenPopup(tutorials[argLevel - 1], true));
        }
        else if (argLevel == rateusLevel)
        {
            StartCoroutine(OpenPopup(uiManager.uiRateus.gameObject, false));
        }
    }

    /// <summary>
    /// Opens a popup over play once the in-game screen shows, and holds play until it closes.
    /// </summary>
    IEnumerator OpenPopup(GameObject argPopup, bool argHideBack)
    {
        yield return null;
        uiManager.curentState = UIState.PAUSE;
        if (argHideBack)
        {
            uiManager.panelInGame.objBackButton.SetActive(false);
        }
        argPopup.SetActive(true);
    }

    private GameObject Place(GameObject argPrefab, Vector3 argPosition, Vector3 argScale)
    {
        GameObject placed = Instantiate(argPrefab, argPosition, Quaternion.identity);
        placed.transform.SetParent(levelContainer, false);
        placed.transform.localScale = argScale;
        return placed;
    }

    private void CreateRings()
    {
        isRingsCreated = true;
        foreach (RingsData ring in levelData.rings)
        {
            Place(prefabRing, ring.position, ring.scale).GetComponent<Ring>().typeIndex = ring.type;
        }
    }

    /// <summary>
    /// Closes the level 1 guide if it is open and brings level 1's rings, once per load.
    /// </summary>
    internal void CreateTutorialRing()
    {
        if (uiManager.panelInGame.uITutorial.gameObject.activeSelf)
        {
            uiManager.panelInGame.OnClickTutorialClose(uiManager.panelInGame.uITutorial.gameObject);
        }
        if (!isRingsCreated)
        {
            CreateRings();
        }
    }

    internal void TextAnimation(int argPercent, Vector3 argPosition, Color argColor, float argSize)
    {
        GameObject textObj = Instantiate(prefabPercentageText, argPosition, Quaternion.identity);
        textObj.transform.SetParent(levelContainer, true);
        Text text = textObj.GetComponent<Text>();
        text.text = string.Format("{0}%", argPercent);
        text.color = argColor;
        text.fontSize = (int)argSize;
        Destroy(textObj, 1f);
    }

    /// <summary>
    /// Power 2 is the freeze: once unlocked, a removed ring may leave a pickup, which uses the
    /// unlock up.
    /// </summary>
    internal void CreateFreezeInGame(Vector3 argPosition)
    {
        string key = string.Format(Constant.prefasUnlockPower, 2);
        if (PlayerPrefs.GetInt(key) != 0 && UnityEngine.Random.Range(0, 100) < Constant.FreezeGotValue)
        {
            PlayerPrefs.SetInt(key, 0);
            GameObject freeze = Instantiate(prefabFreeze, argPosition, Quaternion.identity);
            freeze.transform.SetParent(levelContainer, true);
        }
    }

    #endregion

    #region Win & Loss

    internal void CheckForWin()
    {
        if ((uiManager.curentState == UIState.INGAME || uiManager.curentState == UIState.PAUSE) && scoreManager.GoodPass >= RingCount)
        {
            GameFinished(UIState.WIN);
        }
    }

    /// <summary>
    /// Several rings can reach the end line; only the first call for a level opens the
    /// one-more-chance panel, until that panel resets lastLostLevel.
    /// </summary>
    internal void GameLostTransition()
    {
        if (lastLostLevel == lastLevel)
        {
            return;
        }
        lastLostLevel = lastLevel;
        uiManager.ScreenTransition(UIState.ONEMORECHANCE);
    }

    internal void GameFinished(UIState argState)
    {
        sfxBlow.Stop();
        uiManager.ScreenTransition(argState);
    }

    /// <summary>
    /// The one-more-chance reward: the rings below the remove line count as passed and go, and
    /// the others rise.
    /// </summary>
    internal void BlastRingOnAds()
    {
        int removed = 0;
        foreach (Transform child in levelContainer)
        {
            if (child.GetComponent<Ring>() != null && child.localPosition.y < Constant.endYRemoveRow)
            {
                Destroy(child.gameObject);
                removed++;
            }
            // A ball that fell due during the loss was skipped: every station readies one again.
            else if (child.GetComponent<BlowStation>() != null)
            {
                child.GetComponent<BlowStation>().StartCoroutine("ReadyForNewBall");
            }
        }
        scoreManager.GoodPass += removed;
        del_OnRowRemoved?.Invoke();
    }

    #endregion

    #region Shop events

    internal static void FireOnBallShoped()
    {
        del_OnBallShoped?.Invoke();
    }

    internal static void FireOnRingShoped()
    {
        del_OnRingShoped?.Invoke();
    }

    #endregion
}
