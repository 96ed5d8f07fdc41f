/*
 * The level select panel. On enable it reads the highest unlocked level (default 1) from
 * PlayerPrefs. It hides the locks and shows the number and star holder for each unlocked level,
 * then lights each level's stars from its saved count. It also shows earned stars over possible
 * stars, three per entry in levelCreator.levelData. Clicking an unlocked level clears two gameplay
 * flags, loads the level and switches to INGAME; a locked level only plays the locked feedback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelLevels : MonoBehaviour
{
    public List<GameObject> locksObjects;
    public List<GameObject> textObjects;
    public List<GameObject> starsObjects;

    private UIManager uiManager;
    private GamePlayManager gamePlayManager;
    private LevelCreator levelCreator;

    private int unlockLevel;
    private int starLevel;

    [SerializeField] private Text txtTotalStar;
    private int totalLevelStar;
    private int totalEarnStar;

    private void Awake()
    {
        uiManager = GameManager.instance.uiManager;
        gamePlayManager = GameManager.instance.gamePlayManager;
        levelCreator = GameManager.instance.levelCreator;
    }

    private void OnEnable()
    {
        // TextVisibility must run before StarVisibility, which only fills star holders that are
        // active.
        LockVisibility();
        TextVisibility();
        StarVisibility();
        TotalStarCalculate();
    }

    private void LockVisibility()
    {
        unlockLevel = PlayerPrefs.GetInt(Constant.prefasOfUnlockLevel, 1);

        for (int a = 0; a < locksObjects.Count; a++) {
            // List index a is level a + 1. With unlockLevel 3, indices 0 to 2 are open and 3
            // onward show locks.
            locksObjects[a].SetActive(a >= unlockLevel);
        }        
    }

    private void TextVisibility()
    {
        unlockLevel = PlayerPrefs.GetInt(Constant.prefasOfUnlockLevel, 1);

        for (int a = 0; a < textObjects.Count; a++) {
            textObjects[a].SetActive(a < unlockLevel);
            // starsObjects is indexed by the textObjects count, so it needs at least as many
            // entries.
            starsObjects[a].SetActive(a < unlockLevel);
        }
    }

    private void StarVisibility()
    {
        for (int a = 0; a < starsObjects.Count; a++) {
            if (starsObjects[a].activeInHierarchy) {
                starLevel = PlayerPrefs.GetInt(string.Format(Constant.prefasLevelsStar, a + 1));
                foreach (Transform star in starsObjects[a].transform)
                {
                    // With 2 saved and three star children, the first two are shown and the third
                    // is hidden.
                    if (starLevel > 0) {
                        starLevel--;
                        star.gameObject.SetActive(true);
                    }
                    else {
                        star.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    private void TotalStarCalculate()
    {
        // Assumes at most three stars per level.
        totalLevelStar = levelCreator.levelData.Count * 3;

        totalEarnStar = 0;

        for (int a = 0; a < levelCreator.levelData.Count; a++) {
            totalEarnStar += PlayerPrefs.GetInt(string.Format(Constant.prefasLevelsStar, a + 1));
        }

        txtTotalStar.text = string.Format("{0}/{1}", totalEarnStar, totalLevelStar);
    }

    public void OnClickBack()
    {        
        uiManager.ScreenTransition(UIState.LOBBY);
    }

    public void OnClickLevel(int argLevel)
    {
        // argLevel is 1-based and is compared with the unlockLevel read at the last OnEnable.
        if (argLevel <= unlockLevel) {

            gamePlayManager.isSlowDownRings = false;
            gamePlayManager.isFastBlow = false;

            gamePlayManager.LoadGame(argLevel);
            uiManager.ScreenTransition(UIState.INGAME);
            uiManager.ButtonSound();
        }
        else {
            uiManager.ButtonLocked();
        }
    }
}   
