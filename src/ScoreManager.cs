using UnityEngine;

/// <summary>
/// The gem total, this level's gems and passed rings, and the shot count that brings the eggs.
/// </summary>
public class ScoreManager : MonoBehaviour
{
    #region Variables

    // The shot count at which each egg is next due.
    public int exitCountEggNormal;
    public int exitCountEgg2Color;
    public int exitCountEgg5Color;

    [SerializeField] private int intervalEggNormal = 8;
    [SerializeField] private int intervalEgg2Color = 12;
    [SerializeField] private int intervalEgg5Color = 18;

    private UIManager uiManager;
    private int levelDiamonds;
    private int goodPass;
    private int ballBlowCount;

    #endregion

    #region Properties

    /// <summary>
    /// The saved gem total, shown on the lobby and shop counters.
    /// </summary>
    public int RealDiamonds
    {
        get { return PlayerPrefs.GetInt(Constant.prefasOfDiamonds); }
        set
        {
            PlayerPrefs.SetInt(Constant.prefasOfDiamonds, value);
            ShowDiamonds();
        }
    }

    /// <summary>
    /// Gems won in this level, shown on the in-game counter.
    /// </summary>
    public int LevelDiamonds
    {
        get { return levelDiamonds; }
        set
        {
            levelDiamonds = value;
            uiManager.panelInGame.txtDiamonds.text = levelDiamonds.ToString();
        }
    }

    /// <summary>
    /// Rings passed in this level; the progress bar fills with it while it is shown.
    /// </summary>
    public int GoodPass
    {
        get { return goodPass; }
        set
        {
            goodPass = value;
            if (uiManager.panelInGame.objUpperBar.activeInHierarchy)
            {
                uiManager.panelInGame.FillBar((float)goodPass / GameManager.instance.gamePlayManager.RingCount);
            }
        }
    }

    /// <summary>
    /// Shots fired in this level. Setting adds: BallBlowCount = 1 counts one more shot.
    /// </summary>
    public int BallBlowCount
    {
        get { return ballBlowCount; }
        set { ballBlowCount += value; }
    }

    #endregion

    #region Functions

    void Awake()
    {
        uiManager = GameManager.instance.uiManager;
    }

    void Start()
    {
        ShowDiamonds();
    }

    private void ShowDiamonds()
    {
        uiManager.panelLobby.txtDiamonds.text = RealDiamonds.ToString();
        uiManager.panelShop.txtDiamoonds.text = RealDiamonds.ToString();
    }

    internal void ResetScore()
    {
        LevelDiamonds = 0;
        goodPass = 0;
        ballBlowCount = 0;
        exitCountEggNormal = intervalEggNormal;
        exitCountEgg2Color = intervalEgg2Color;
        exitCountEgg5Color = intervalEgg5Color;
    }

    internal void ResetEggNormal()
    {
        exitCountEggNormal += intervalEggNormal;
    }

    internal void ResetEgg2Color()
    {
        exitCountEgg2Color += intervalEgg2Color;
    }

    internal void ResetEgg5Color()
    {
        exitCountEgg5Color += intervalEgg5Color;
    }

    #endregion
}
