/*
 * Holds game-wide tuning numbers, tag names, PlayerPrefs key strings and small lookup arrays as
 * static fields, so any script can read them without an instance. Several key strings contain a
 * {0} format slot, so one template can give a separate key for each index. The two ball-size
 * vectors are private and are read only through the two getter methods.
 */
using UnityEngine;

public class Constant : MonoBehaviour {

	public static float raiseBallSize = 1;
	public static float raiseFastBallSize = 1.5f; 
	public static float ballMoveSpeed = 3.2f;
	public static float eggMoveSpeed = 4.5f;
	public static float ringMoveSpeed = 0.35f;
	public static float ringSlowMoveSpeed = 0.25f;

	/// <summary>
	/// Both arrays hold five entries, as does ringColor; at index 4, for example, they give 99 and
	/// 5.
	/// </summary>
	public static int[] minPercentage = { 97, 90, 95, 85, 99 };
	public static int[] rewardDiamonds = { 4, 2, 3, 1, 5 };

	/// <summary>
	/// Channels are 0–255 values scaled to 0–1, e.g. 192f / 255f ≈ 0.753. The alpha 255 / 255f
	/// gives exactly 1.
	/// </summary>
	public static Color[] ringColor = new Color[]{
		new Color(192f / 255f, 65f / 255f, 65f / 255f, 255 / 255f),
		new Color(182f / 255f, 180f / 255f, 94f / 255f, 255 / 255f),
		new Color(192f / 255f, 109f / 255f, 65f / 255f, 255 / 255f),
		new Color(65f / 255f, 192f / 255f, 106f / 255f, 255 / 255f),
		new Color(80f / 255f, 145f /255f, 197f / 255f , 255 / 255f)
	};

	/// <summary>
	/// Every minPercentage entry (85 to 99) lies below this value.
	/// </summary>
	public static int maxPercentage = 100;

	public static float endYRemoveRow = -1.7f;
	public static float ringJuicyY = 50f;

	/// <summary>
	/// Vector3 is a struct, so the getters return copies and callers cannot change these stored
	/// sizes.
	/// </summary>
	static Vector3 minSizeOfBall=new Vector3(0.02f,0.02f,0.02f);
	static Vector3 maxSizeOfBall=new Vector3(0.25f,0.25f,0.25f);

	public static string tagOfWall = "wall";
	public static string tagOfGoal = "goal";
	public static string tagOfEndLine = "EndLine";
	public static string tagOfBlowStation = "BlowStation";
	public static string tagOfBall="Ball";

	public static string prefasOfLastLevel="LAST_LEVEL";
	public static string prefasOfUnlockLevel="UNLOCK_LEVEL";
	/// <summary>
	/// The {0} slot takes a level number through string.Format, giving one key per level.
	/// </summary>
	public static string prefasLevelsStar="LEVEL_{0}_STAR";

	public static string prefasFirstUser="NEW_USER";

	public static string prefasOfTutorial1 = "TUT_lvl1";
	public static string prefasOfTutorial2 = "TUT_lvl2";
	public static string prefasOfTutorial3 = "TUT_lvl3";
    public static string prefasOfTutorial4 = "TUT_lvl4";
    public static string prefasOfTutorial5 = "TUT_lvl5";


    public static string prefasOfDiamonds="REAL_DIAMOND";

	public static string prefasOfShopOpen = "IsShopOpened";
	public static string prefasTimeUnlockGift="TIME_GIFT_UNLOCK";
	/// <summary>
	/// UnlockGiftTime and rewardOfGift each hold two entries.
	/// </summary>
	public static int[] UnlockGiftTime = new int[]{ 30, 360 };
	public static int[] rewardOfGift = new int[]{ 80, 251 };
	public static string prefasGiftTimeIndex="GIFT_TIME_INDEX";

	public static string prefasTimeDailyPrize="DAILY_PRIZE_UNLOCK";
	public static string prefasDailyPrizeDay="DAILY_PRIZE_DAY";


	public static string iosAppID = "";

	public static string strRateusAndroid = "market://details?id=blowup.masters";
	/// <summary>
	/// Static initializers run in the order they are written, so iosAppID is already set here. The
	/// string is built only once, so later changes to iosAppID do not update it.
	/// </summary>
	public static string strRateusIOS = "itms-apps://itunes.apple.com/app/" + iosAppID;

	public static string androidAFdevKey = "YOUR_APPSFLYER_DEV_KEY";
	public static string iosAFdevKey = "";

	public static int FreezeGotValue=20;

	public static string prefasUnlockPower = "POWER_{0}_UNLOCK";
	public static string prefasUnlockPowerTime="POWER_{0}_UNLOCK_TIME";
	/// <summary>
	/// Holds four entries, one for each index used in the POWER_{0} key templates above.
	/// </summary>
	public static int[] powerUnlockTime=new int[]{720,720,720,1440};

	public static string prefasOfActiveBall="ACTIVE_BALL";
	public static string prefasOfActiveRing = "ACTIVE_RING";

	public static string prefasPurchasedBall="PURCHASED_{0}_BALL";
	public static string prefasPurchasedRing="PURCHASED_{0}_RING";

	public static int barVisibilityLevel = 32;





	/// <summary>
	/// The caller gets a copy of the private vector.
	/// </summary>
	public static Vector3 GetMinBallSize(){
		return minSizeOfBall;
	}
	public static Vector3 GetMaxBallSize(){
		return maxSizeOfBall;
	}

}
