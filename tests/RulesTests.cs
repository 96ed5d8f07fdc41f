/*
 * Drives a built game scene through GameTest helpers and checks game rules by reading scores,
 * PlayerPrefs keys, UI text and whether scene objects still exist. Each test starts its own scene,
 * then advances frame time with Wait or Step, so timed rules such as shots, countdowns and ad
 * delays are checked at set moments. GameRulesTests covers scoring, eggs, stars, unlocks, skips,
 * gifts, daily prizes, the shop and the one-more-chance panel. ServiceRulesTests inherits
 * ServiceJobsTests to reuse its NoAds id, cloud slot and Fetch helper for ad pacing, purchase and
 * cloud save rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BranoRio;
using EasyMobile.Internal.GameServices;
using Firebase.RemoteConfig;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The rules, branches and error paths that the game jobs rest on.</summary>
public class GameRulesTests : GameTest
{
    /// <summary>
    /// A ball of each width is fired at a ring of width 1f. The 0.9 row earns 1 gem, so 5 + 1 and 2
    /// + 1 are the master and hero bonuses on top of that gem. At 1.02 the ball is too wide: it is
    /// removed early, one mistake is counted and the ring stays. At 0.8 nothing is earned.
    /// </summary>
    [Theory]
    [InlineData(1f, 5 + 1, 0, true, "master!")]
    [InlineData(0.855f, 2 + 1, 0, true, "hero!")]
    [InlineData(0.9f, 1, 0, true, "")]
    [InlineData(1.02f, 0, 1, false, "")]
    [InlineData(0.8f, 0, 0, false, "")]
    public void FitWindowPaysMasterAndHeroAtItsEdgesAndCountsAnOversizeMistake(float ballWidth, int gems, int mistakes, bool removed, string master)
    {
        StartInLobby();
        PlayLevel(2);
        // The returned reference compares equal to null once Unity destroys the ring, which the
        // tuple assertion reads as "removed".
        var ring = Target(3, 1f);
        var ball = Shoot(ballWidth);
        Wait(1.6f);
        // At 1.6 s only the oversize ball is already gone; every fitting ball is still in flight.
        Assert.Equal(mistakes > 0, ball == null);
        // By 3 s in total every pass has settled, so gems, mistakes and the ring are final.
        Wait(1.4f);
        Assert.Equal((gems, mistakes, removed), (Score.LevelDiamonds, Play.mistakeCounter, ring == null));
        Assert.Equal(master, UI.panelInGame.txtMaster.text);
    }

    [Fact]
    public void ATappedBallFallsAndWallsDestroyBalls()
    {
        StartInLobby();
        PlayLevel(2);
        var ball = Shoot(0.3f);
        Wait(0.3f);
        // The press lands on the ball's screen point and is held for exactly one frame before
        // release.
        Input.Press(Camera.main.WorldToScreenPoint(ball.transform.position));
        Step();
        Input.Release();
        Wait(0.5f);
        // Half a second after the tap, the ball has dropped below y -3; one second later it has
        // been destroyed.
        Assert.True(ball.transform.position.y < -3f);
        Wait(1f);
        Assert.True(ball == null);
        // An untapped ball flies on and has been destroyed within 4 s.
        var flying = Shoot(0.3f);
        Wait(4f);
        Assert.True(flying == null);
    }

    [Fact]
    public void ARingHitAsItCrossesTheBlinkLineIsStillRemovedAndCounted()
    {
        StartInLobby();
        PlayLevel(2);
        var ring = Target(3, 1f);
        // Places the ring at local y -1 before the shot, so the hit happens while the ring is on
        // that line.
        ring.transform.localPosition = new Vector3(0f, -1f, 0f);
        Shoot(0.95f);
        Wait(2.5f);
        Assert.True(ring == null);
        // A single good pass is counted even though the ring was at the line when hit.
        Assert.Equal(1, Score.GoodPass);
    }

    /// <summary>Brings an egg to the station by its threshold, after a plain ball that passes every ring.</summary>
    Ball NextBall(string kind)
    {
        // All three thresholds are pushed to 100, so only the chosen kind falls due. Its threshold
        // is set to the next shot count, e.g. BallBlowCount 4 gives due 5.
        Score.exitCountEggNormal = Score.exitCountEgg2Color = Score.exitCountEgg5Color = 100;
        int due = Score.BallBlowCount + 1;
        if (kind == "EggNormal") Score.exitCountEggNormal = due;
        if (kind.StartsWith("Egg2")) Score.exitCountEgg2Color = due;
        if (kind.StartsWith("Egg5")) Score.exitCountEgg5Color = due;
        // A 0.1-wide shot passes every ring and raises the count, so the ball loaded next is the
        // egg.
        Shoot(0.1f);
        Wait(0.6f);
        // Single throws unless exactly one ball has its collider disabled.
        return Balls.Single(b => !b.colliderRef.enabled);
    }

    [Theory]
    [InlineData("EggNormal")]
    [InlineData("Egg2Color")]
    [InlineData("Egg5Color")]
    public void EggsClearTheRingsOfTheirColours(string kind)
    {
        StartInLobby();
        // Unlocks powers 1 and 3, the flags that Egg2Color and Egg5Color need.
        PlayerPrefs.SetInt(string.Format(Constant.prefasUnlockPower, 1), 1);
        PlayerPrefs.SetInt(string.Format(Constant.prefasUnlockPower, 3), 1);
        PlayLevel(10);
        var rings = Rings.OrderBy(r => r.transform.position.y).ToArray();
        // Moves the fourth-lowest ring 2.5 units sideways, away from the three rings checked
        // below.
        rings[3].transform.localPosition += new Vector3(2.5f, 0f, 0f);
        var egg = NextBall(kind);
        // Egg2Color reads its two kill colours from the egg's private field. The other kinds use
        // {0, 0}.
        var colours = kind == "Egg2Color" ? Get<int[]>(egg, "egg2ColorKillIndex") : new[] { 0, 0 };
        // The first index in 0..4 not among the egg colours; with {0, 0} it is 1.
        int other = Enumerable.Range(0, 5).First(t => !colours.Contains(t));
        rings[0].typeIndex = colours[0];
        rings[1].typeIndex = other;
        rings[2].typeIndex = colours[1];
        Shoot(0.5f);
        Wait(3f);
        // Rings 0 and 2 carry the egg's colours and are cleared by every kind. Ring 1 has a
        // different colour and is cleared only by Egg5Color.
        Assert.Equal(new[] { true, kind == "Egg5Color", true }, rings.Take(3).Select(r => r == null));
    }

    [Theory]
    [InlineData("EggNormal", 0, "EggNormal", 8)]
    [InlineData("Egg2Color", 0, "Ball", 12)]
    [InlineData("Egg2Color", 1, "Egg2Color", 12)]
    [InlineData("Egg5Color", 0, "Ball", 18)]
    [InlineData("Egg5Color", 1, "Egg5Color", 18)]
    public void EggsComeByShotCountAndColouredEggsOnlyWithTheirPower(string kind, int power, string spawned, int interval)
    {
        StartInLobby();
        // Egg2Color rests on power 1; EggNormal and Egg5Color both use the power-3 flag.
        string flag = string.Format(Constant.prefasUnlockPower, kind == "Egg2Color" ? 1 : 3);
        PlayerPrefs.SetInt(flag, power);
        PlayLevel(2);
        Target(3, 0.1f);
        var ball = NextBall(kind);
        // Without its power, a coloured egg's turn brings a plain Ball instead.
        Assert.Equal(spawned + "(Clone)", ball.gameObject.name);
        // Once the egg's turn has come, the power flag reads 0.
        Assert.Equal(0, PlayerPrefs.GetInt(flag));
        int threshold = kind == "EggNormal" ? Score.exitCountEggNormal : kind == "Egg2Color" ? Score.exitCountEgg2Color : Score.exitCountEgg5Color;
        // The next threshold is the current count plus the kind's interval, e.g. 8 shots later for
        // EggNormal.
        Assert.Equal(Score.BallBlowCount + interval, threshold);
    }

    /// <summary>
    /// 0–1 mistakes give 3 stars, 2–3 give 2, and 4 give 1. The last row shows that a stored best
    /// of 3 is not lowered by a 1-star win.
    /// </summary>
    [Theory]
    [InlineData(0, 0, 3)]
    [InlineData(1, 0, 3)]
    [InlineData(2, 0, 2)]
    [InlineData(3, 0, 2)]
    [InlineData(4, 0, 1)]
    [InlineData(4, 3, 3)]
    public void StarsComeFromMistakesAndTheBestIsKept(int mistakes, int best, int stars)
    {
        // Seeds the level's stored stars before the scene starts, so the win is compared against
        // it.
        StartInLobby(() => PlayerPrefs.SetInt(string.Format(Constant.prefasLevelsStar, 2), best));
        PlayLevel(2);
        Play.mistakeCounter = mistakes;
        Play.GameFinished(UIState.WIN);
        Assert.Equal(stars, PlayerPrefs.GetInt(string.Format(Constant.prefasLevelsStar, 2)));
    }

    /// <summary>
    /// Winning level 4 unlocks 5 and stores 5 as the last level. Winning level 2 afterwards leaves
    /// the unlock at 5. Winning 33 unlocks 33, and Next then replays 33.
    /// </summary>
    [Fact]
    public void WinningUnlocksOnlyFromTheHighestLevelAndTheLastLevelReplays()
    {
        StartInLobby();
        PlayLevel(4);
        Play.GameFinished(UIState.WIN);
        Assert.Equal((5, 5), (PlayerPrefs.GetInt(Constant.prefasOfUnlockLevel), PlayerPrefs.GetInt(Constant.prefasOfLastLevel)));
        PlayLevel(2);
        Play.GameFinished(UIState.WIN);
        Assert.Equal(5, PlayerPrefs.GetInt(Constant.prefasOfUnlockLevel));
        PlayLevel(33);
        Play.GameFinished(UIState.WIN);
        Assert.Equal(33, PlayerPrefs.GetInt(Constant.prefasOfUnlockLevel));
        Click("PanelWin.OnNextLevelClick");
        Assert.Equal(33, Play.lastLevel);
    }

    [Fact]
    public void SkipComesAfterSixLossesInARowAndUnlocksTheNextLevelWithOneStar()
    {
        StartInLobby();
        PlayLevel(3);
        // Six losses in a row, with Retry between them. Skip is absent before each loss and
        // appears only after the sixth.
        for (int loss = 1; loss <= 6; loss++)
        {
            Assert.False(GameObject.Find("Skip") != null);
            Play.GameFinished(UIState.LOST);
            if (loss < 6) Click("PanelLost.OnRetryClick");
        }
        Assert.True(GameObject.Find("Skip") != null);
        Click("PanelLost.OnClickSkipLevel");
        // Skipping gives level 3 one star, unlocks level 4 and goes straight into level 4.
        Assert.Equal(1, PlayerPrefs.GetInt(string.Format(Constant.prefasLevelsStar, 3)));
        Assert.Equal(4, PlayerPrefs.GetInt(Constant.prefasOfUnlockLevel));
        Assert.Equal((UIState.INGAME, 4), (UI.curentState, Play.lastLevel));

        // On level 33 a sixth loss in a row still shows no Skip.
        PlayLevel(33);
        Play.consecutiveLost = 6;
        Play.GameFinished(UIState.LOST);
        Assert.False(GameObject.Find("Skip") != null);
    }

    /// <summary>
    /// The key stores a DateTime as its ToBinary value in text. The result is the minutes from now
    /// until it, and is negative once that time has passed.
    /// </summary>
    static double MinutesUntil(string key) => (DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString(key))) - DateTime.Now).TotalMinutes;

    [Fact]
    public void TheFirstGiftWaitsHalfAnHourAndLaterGiftsSixHours()
    {
        StartInLobby();
        Click("PanelLobby.OnClickGift");
        // The first claim sets the next gift 30 minutes ahead; the 29.9 lower bound allows for
        // test time already elapsed.
        Assert.InRange(MinutesUntil(Constant.prefasTimeUnlockGift), 29.9, 30);
        Assert.Equal(1, PlayerPrefs.GetInt(Constant.prefasGiftTimeIndex));
        Wait(2f);
        UI.ScreenTransition(UIState.LOBBY);
        // Rewrites the stored unlock time with an offset of -1; the click after the 1.1 s wait is
        // then accepted as a claim.
        Utility.SaveCurentTime(Constant.prefasTimeUnlockGift, -1);
        Wait(1.1f);
        Click("PanelLobby.OnClickGift");
        Assert.InRange(MinutesUntil(Constant.prefasTimeUnlockGift), 359.9, 360);
        // The second claim counts down 6 hours, so one second in the clock shows 05 : 59.
        Assert.StartsWith("05 : 59", UI.panelLobby.txtGiftTime.text);
    }

    /// <summary>
    /// The stored day is day - 1 and the last claim is a day old, so startup advances to the day
    /// and grants its prize. Day 2 gives ring 1, day 3 gives ball 1, day 7 gives 1000 gems, and day
    /// 1 gives none of these three.
    /// </summary>
    [Theory]
    [InlineData(1, 0, 0, 0)]
    [InlineData(2, 1, 0, 0)]
    [InlineData(3, 0, 1, 0)]
    [InlineData(7, 0, 0, 1000)]
    public void EachDailyPrizeDayHasItsPrize(int day, int ring, int ball, int gems)
    {
        Start(() =>
        {
            PlayerPrefs.SetInt(Constant.prefasDailyPrizeDay, day - 1);
            PlayerPrefs.SetString(Constant.prefasTimeDailyPrize, DateTime.Now.AddDays(-1).ToBinary().ToString());
        });
        Assert.Equal(day, PlayerPrefs.GetInt(Constant.prefasDailyPrizeDay));
        Assert.Equal((ring, ball, gems), (PlayerPrefs.GetInt(string.Format(Constant.prefasPurchasedRing, 1)), PlayerPrefs.GetInt(string.Format(Constant.prefasPurchasedBall, 1)), Score.RealDiamonds));
    }

    [Fact]
    public void TheDailyPrizeWaitsForTheNextDay()
    {
        // With no stored claim time, the day stays at 2 and the game opens in the lobby.
        StartInLobby(() => PlayerPrefs.SetInt(Constant.prefasDailyPrizeDay, 2));
        Assert.Equal(UIState.LOBBY, UI.curentState);
        Assert.Equal(2, PlayerPrefs.GetInt(Constant.prefasDailyPrizeDay));
    }

    /// <summary>
    /// Ball1 costs 200 (500 → 300). With 100 gems it comes by video and the gems stay 100. Ball3
    /// leaves 500 untouched, and Ring4 costs 400.
    /// </summary>
    [Theory]
    [InlineData("CellBall", "Ball1", 500, 300)]
    [InlineData("CellBall", "Ball1", 100, 100)]
    [InlineData("CellBall", "Ball3", 500, 500)]
    [InlineData("CellRing", "Ring4", 1000, 600)]
    public void ShopCellsSellForGemsOrByVideoWhenGemsAreShortOrThePriceIsZero(string type, string cell, int gems, int left)
    {
        StartInLobby();
        Score.RealDiamonds = gems;
        Click("PanelLobby.OnClickShop");
        string tab = type == "CellBall" ? "0" : "1";
        Click("PanelShop.OnClickShop", tab);
        Click(type + ".OnClickMe", cell);
        Assert.Equal(left, Score.RealDiamonds);
        string key = type == "CellBall" ? Constant.prefasPurchasedBall : Constant.prefasPurchasedRing;
        // The cell's last digit is its index, e.g. "Ring4" gives 4.
        Assert.Equal(1, PlayerPrefs.GetInt(string.Format(key, cell.Last() - '0')));

        // Used, then the starting one is chosen again once the shop has reopened.
        Click(type + ".OnClickMe", cell);
        Click("PanelShop.OnClickBack");
        Click("PanelLobby.OnClickShop");
        Click("PanelShop.OnClickShop", tab);
        // Clicking the cell with the same prefix and index 0, e.g. "Ball0", makes index 0 the
        // active one again.
        Click(type + ".OnClickMe", cell[..^1] + "0");
        Assert.Equal(0, PlayerPrefs.GetInt(type == "CellBall" ? Constant.prefasOfActiveBall : Constant.prefasOfActiveRing));
    }

    [Fact]
    public void APowerNeedsGemsAndAVideoThenCountsDown()
    {
        StartInLobby();
        // With 180 gems, Power2 stays locked while Power1 costs 150 and leaves 30.
        Score.RealDiamonds = 180;
        Click("PanelLobby.OnClickShop");
        Click("PanelShop.OnClickShop", "2");
        Click("CellPower.OnClickMe", "Power2");
        Assert.Equal(0, PlayerPrefs.GetInt(string.Format(Constant.prefasUnlockPower, 2)));
        Click("CellPower.OnClickMe", "Power1");
        Assert.Equal(30, Score.RealDiamonds);
        Assert.Equal(1, PlayerPrefs.GetInt(string.Format(Constant.prefasUnlockPower, 1)));
        Wait(1.1f);
        // Power1 counts down 12 hours, so 1.1 s in, the clock shows 11 : 59.
        Assert.StartsWith("11 : 59", GameObject.Find("Power1").GetComponent<CellPower>().txtTimeClock.text);
        Score.RealDiamonds = 500;
        // Clicking the power again while its countdown runs charges nothing.
        Click("CellPower.OnClickMe", "Power1");
        Assert.Equal(500, Score.RealDiamonds);
    }

    [Fact]
    public void OnlyTheFirstRingAtTheEndLineOpensOneMoreChance()
    {
        StartInLobby();
        PlayLevel(2);
        // The first transition opens the panel. A second call 2 s later leaves its timer at 5.
        Play.GameLostTransition();
        Wait(2f);
        Play.GameLostTransition();
        Assert.Equal("5", UI.panelOneMoreChance.txtTimer.text);
        Click("PanelOneMoreChance.OnClickNo");
        Assert.Equal(UIState.LOST, UI.curentState);
        // After a retry, a new transition opens the one-more-chance panel again.
        Click("PanelLost.OnRetryClick");
        Play.GameLostTransition();
        Assert.Equal(UIState.ONEMORECHANCE, UI.curentState);
    }
}

/// <summary>The rules of the service layer: ad pacing, purchase paths, cloud save merges.</summary>
public class ServiceRulesTests : ServiceJobsTests
{
    /// <summary>
    /// The first interstitial shows. At 10 s it is too soon. At 31 s the pattern skips one request
    /// and shows the next. Right after a rewarded video, the next request is refused.
    /// </summary>
    [Fact]
    public void InterstitialsWaitTheDelayAndSkipByThePattern()
    {
        StartInLobby();
        Assert.True(ServiceProvider.Ads.ShowInter());
        Wait(10f);
        Assert.False(ServiceProvider.Ads.ShowInter());
        Wait(21f);
        Assert.False(ServiceProvider.Ads.ShowInter());
        Assert.True(ServiceProvider.Ads.ShowInter());
        Game.netWorkManager.adsHandler.ShowRewardedVideo("extra", result => { });
        Assert.False(ServiceProvider.Ads.ShowInter());
    }

    [Fact]
    public void ABadRemoteDelayIsLoggedAndKeepsTheDelayItHad()
    {
        StartInLobby();
        // Neither value parses, so both errors are logged. The later timings show the 30 s delay
        // still in force.
        Fetch("0;1;x", "soon");
        Assert.True(Logged("Was not able to parse _minInterDelay parameter"));
        Assert.True(Logged("Was not able to parse InterstitialPattern value"));
        Assert.True(ServiceProvider.Ads.ShowInter());
        Step();
        Assert.False(ServiceProvider.Ads.ShowInter());
        Step();
        Assert.False(ServiceProvider.Ads.ShowInter());
        Wait(30f);
        Assert.True(ServiceProvider.Ads.ShowInter());
    }

    [Fact]
    public void APurchaseNoSubscriberHandlesIsRetriedEveryFiveSeconds()
    {
        // Builds the scene without the lobby, so the store listener initialises here. Its purchase
        // is left Pending.
        Game = Scene.Build();
        var store = (IStoreListener)ServiceProvider.Purchases;
        UnityPurchasing.Initialize(store, ConfigurationBuilder.Instance(StandardPurchasingModule.Instance()).AddProduct("gems.pack", PurchaseType.Consumable));
        Assert.Equal(PurchaseProcessingResult.Pending, UnityPurchasing.CompletePurchase("gems.pack"));
        // The pending purchase is confirmed between 4.9 s and 5.1 s, and the product is then
        // owned.
        Wait(4.9f);
        Assert.Empty(UnityPurchasing.Confirmed);
        Wait(0.2f);
        Assert.Equal(new[] { "gems.pack" }, UnityPurchasing.Confirmed);
        Assert.True(ServiceProvider.Purchases.HasProduct("gems.pack"));
    }

    [Fact]
    public void LeaderboardsSignInOnDemandOnceOnline()
    {
        // Offline at start, a reported score does not sign the user in. Once the network is
        // reachable, the next report signs in and records 50.
        Start(() => Application.internetReachability = NetworkReachability.NotReachable);
        ServiceProvider.GameServices.ReportScore(50);
        Assert.False(Social.localUser.authenticated);
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        ServiceProvider.GameServices.ReportScore(50);
        Assert.Equal(50, GooglePlayGames.PlayGamesPlatform.Instance.BestScore("placeholder-leaderboard-id"));
    }

    [Fact]
    public void AnOwnedProductIsRestoredWhenTheStoreStartsAgain()
    {
        StartInLobby();
        UnityPurchasing.CompletePurchase(NoAds);
        string restored = null;
        ServiceProvider.Purchases.PurchaseReactivated += id => restored = id;
        // Initialising the store again raises PurchaseReactivated with the id that was already
        // bought.
        ServiceProvider.Purchases.Init();
        Assert.Equal(NoAds, restored);
    }

    [Fact]
    public void NoAdsStopsBannerAndInterstitialsButNotVideos()
    {
        StartInLobby();
        // Buy alone does not activate no-ads; the store's completion does.
        ServiceProvider.Purchases.Buy(NoAds);
        Assert.False(ServiceProvider.Ads.NoAdsActivated);
        UnityPurchasing.CompletePurchase(NoAds);
        ServiceProvider.Ads.ShowBanner();
        Assert.False(IronSource.Agent.bannerVisible);
        Wait(1f);
        Assert.False(ServiceProvider.Ads.ShowInter());
        string reward = null;
        // Rewarded videos still pay out with no-ads on.
        Game.netWorkManager.adsHandler.ShowRewardedVideo("extra", result => reward = result);
        Assert.Equal("extra", reward);
    }

    /// <summary>The cloud slot holds the listed entries, nothing (""), or bytes that are no list ("unreadable").</summary>
    static void SetCloud(string cloud) =>
        AndroidSavedGameClient.cloud[Slot] = cloud == "unreadable" ? new byte[] { 1, 2, 3 } : cloud == "" ? new byte[0] : cloud.Split(',').ToList().ObjectToByteArray();

    /// <summary>
    /// The written list is the cloud entries followed by local entries not yet present, e.g. b,c
    /// plus a,b gives b,c,a. An unreadable slot keeps only the local list, and an empty local list
    /// writes the cloud list back.
    /// </summary>
    [Theory]
    [InlineData("b,c", "a,b", "b,c,a")]
    [InlineData("unreadable", "a,b", "a,b")]
    [InlineData("b,c", "", "b,c")]
    public void SyncToCloudWritesTheUnionOverTheSlot(string cloud, string local, string written)
    {
        StartInLobby();
        SetCloud(cloud);
        if (local != "") StorageModule.SetSynchronizableHashSet(local.Split(',').ToList());
        ServiceProvider.GameServices.SyncToCloud(true);
        Assert.Equal(written, string.Join(",", Cloud));
    }

    /// <summary>
    /// Slot entries join the local a,b, giving a,b,c. An empty or unreadable slot logs its message
    /// and leaves a,b unchanged.
    /// </summary>
    [Theory]
    [InlineData("b,c", "a,b,c", "")]
    [InlineData("", "a,b", "SavedGame data was null or empty")]
    [InlineData("unreadable", "a,b", "SyncFromCloud_AcceptData thrown an Exception")]
    public void SyncFromCloudMergesTheSlotIntoTheLocalList(string cloud, string merged, string error)
    {
        StartInLobby();
        SetCloud(cloud);
        StorageModule.SetSynchronizableHashSet(new List<string> { "a", "b" });
        ServiceProvider.GameServices.SyncFromCloud();
        Assert.Equal(merged, string.Join(",", StorageModule.GetSynchronizableHashSet()));
        Assert.True(Logged(error));
    }
}
