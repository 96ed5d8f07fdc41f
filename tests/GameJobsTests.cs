/*
 * Plays each job of the game end to end through the built scene, using simulated frames, clicks by
 * handler name and presses on the ball station. A test seeds PlayerPrefs before launch through
 * Start or StartInLobby, or between steps. It then moves time forward with Step, Wait and
 * WaitUntil and checks UI state, saved prefs, score and the objects under the level and ball
 * containers. Shots use Target to set up the lowest ring and Shoot to set the fired ball's width.
 * Each test runs on its own new save folder, so no saved progress carries over between tests.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test for each game job, played through the example's scene.</summary>
public class GameJobsTests : GameTest
{
    [Fact]
    public void FirstLaunchSetsDefaultsOpensTheDailyPrizeThenTheLobby()
    {
        // With no set-up the save folder is empty, so this start is a first launch.
        Start();
        Assert.Equal(UIState.DAILYPRIZE, UI.curentState);
        Assert.Equal(1, PlayerPrefs.GetInt(Constant.prefasDailyPrizeDay));
        // Powers 0 to 3 each get a saved unlock time on first launch; PlayerPrefs.GetString gives
        // an empty string for a key that was never written.
        for (int power = 0; power < 4; power++)
            Assert.NotEqual("", PlayerPrefs.GetString(string.Format(Constant.prefasUnlockPowerTime, power)));
        Click("PanelDailyPrize.OnClickClaim");
        Assert.Equal(UIState.LOBBY, UI.curentState);
        Assert.True(UI.panelLobby.gameObject.activeInHierarchy);
        Assert.False(UI.panelDailyPrize.gameObject.activeInHierarchy);

        // The next start on the same day finds the progress and opens the lobby.
        Click("PanelLobby.OnClickPlay");
        Step();
        Click("UITutorial.OnClickSkip");
        // The 1.2 s lets the rings settle. Shoot then scales the ball to 0.995 / 5 = 0.199, and
        // that shot wins level 1 within the 3 s that follow.
        Wait(1.2f);
        Shoot(0.995f);
        Wait(3f);
        int gems = Score.RealDiamonds;
        // Relaunch resets the engine and the game's statics but keeps this test's save folder, so
        // the next Start reads the progress and gems just saved.
        Relaunch();
        Start();
        // On the same day the daily prize stays on day 1, is not shown again and adds no gems.
        Assert.Equal((UIState.LOBBY, 1, gems), (UI.curentState, PlayerPrefs.GetInt(Constant.prefasDailyPrizeDay), Score.RealDiamonds));
        Assert.Equal("3/99", Get<Text>(UI.panelLobby, "txtTotalStar").text);
        Click("PanelLobby.OnClickPlay");
        // Winning level 1 made 2 the last level, so Play goes straight to it.
        Assert.Equal(2, Play.lastLevel);
    }

    [Fact]
    public void DailyPrizeOfTheFourthDayGivesGemsAndClaimGoesOn()
    {
        Start(() =>
        {
            // Day 3, claimed one day back, makes this launch the next day's: the counter moves to
            // 4 and 1000 gems are credited at launch, before Claim.
            PlayerPrefs.SetInt(Constant.prefasDailyPrizeDay, 3);
            PlayerPrefs.SetString(Constant.prefasTimeDailyPrize, DateTime.Now.AddDays(-1).ToBinary().ToString());
        });
        Assert.Equal(4, PlayerPrefs.GetInt(Constant.prefasDailyPrizeDay));
        Assert.Equal(1000, Score.RealDiamonds);
        Assert.True(UI.panelDailyPrize.objsHidden.All(o => o.gameObject.activeSelf));
        Click("PanelDailyPrize.OnClickClaim");
        Assert.Equal("1000", UI.panelLobby.txtDiamonds.text);
    }

    [Fact]
    public void LobbyShowsStarsOpensTheGiftAndPlaysTheLastLevel()
    {
        // Level 1's three stars are saved before launch, so the lobby total reads 3/99 from the
        // first frame.
        StartInLobby(() => PlayerPrefs.SetInt(string.Format(Constant.prefasLevelsStar, 1), 3));
        Assert.Equal("3/99", Get<Text>(UI.panelLobby, "txtTotalStar").text);

        Click("PanelLobby.OnClickGift");
        // Within 2 s the gift gives between 80 and 250 gems and opens the shop.
        Wait(2f);
        Assert.InRange(Score.RealDiamonds, 80, 250);
        Assert.Equal(UIState.SHOP, UI.curentState);
        Click("PanelShop.OnClickBack");
        // A second gift right after the first is refused, and only the locked-button animation
        // plays.
        Click("PanelLobby.OnClickGift");
        Assert.True(UI.buttonGiftLocked.isPlaying);

        Click("PanelLobby.OnClickSound");
        Assert.Equal(0f, AudioListener.volume);
        Click("PanelLobby.OnClickSound");
        Assert.Equal(1f, AudioListener.volume);
        Click("PanelLobby.OnClickRateus");
        // Logged finds the store link the rate button opened in the log.
        Assert.True(Logged("OpenURL: " + Constant.strRateusAndroid));

        // The last level is set after the lobby is up but is still read when Play is clicked, so
        // play starts on level 7.
        PlayerPrefs.SetInt(Constant.prefasOfLastLevel, 7);
        Click("PanelLobby.OnClickPlay");
        Assert.Equal((UIState.INGAME, 7), (UI.curentState, Play.lastLevel));
    }

    [Fact]
    public void LevelsScreenShowsLocksAndStarsAndLoadsOnlyUnlockedLevels()
    {
        StartInLobby();
        // Level 2 is unlocked and level 1 gets two stars before the click builds the levels
        // screen.
        PlayerPrefs.SetInt(Constant.prefasOfUnlockLevel, 2);
        PlayerPrefs.SetInt(string.Format(Constant.prefasLevelsStar, 1), 2);
        Click("PanelLobby.OnClickLevel");
        var levels = UI.panelLevels;
        // Of the first three cells, levels 1 and 2 show their numbers and level 3 shows a lock.
        // Level 1's star row has exactly 2 stars lit.
        Assert.Equal(new[] { false, false, true }, levels.locksObjects.Take(3).Select(o => o.activeSelf));
        Assert.Equal(new[] { true, true, false }, levels.textObjects.Take(3).Select(o => o.activeSelf));
        Assert.Equal(2, levels.starsObjects[0].transform.Cast<Transform>().Count(s => s.gameObject.activeSelf));
        Assert.Equal("2/99", Get<Text>(levels, "txtTotalStar").text);

        // A locked level plays the locked-button animation and leaves the levels screen open.
        Click("PanelLevels.OnClickLevel", "3");
        Assert.True(UI.buttonLocked.isPlaying);
        Assert.Equal(UIState.LEVEL, UI.curentState);
        Click("PanelLevels.OnClickBack");
        Assert.Equal(UIState.LOBBY, UI.curentState);
        Click("PanelLobby.OnClickLevel");
        Click("PanelLevels.OnClickLevel", "2");
        Assert.Equal((UIState.INGAME, 2), (UI.curentState, Play.lastLevel));
    }

    [Fact]
    public void HoldingAStationGrowsTheBallAndReleaseFiresItThenANewBallComes()
    {
        StartInLobby();
        PlayLevel(2);
        // Holding the station at world (0, -4) for 1 s grows the waiting ball to a width from 0.8
        // to 0.9.
        Input.Press(Camera.main.WorldToScreenPoint(new Vector3(0f, -4f, 0f)));
        Wait(1f);
        var ball = Balls.Single();
        Assert.InRange(ball.colliderRef.bounds.size.x, 0.8f, 0.9f);
        // 0.25 s after release the ball is above y = -3 and counts as one blow. The next ball
        // comes between 0.25 and 0.55 s after release.
        Input.Release();
        Wait(0.25f);
        Assert.True(ball.transform.position.y > -3f);
        Assert.Equal(1, Score.BallBlowCount);
        Assert.Single(Balls);
        Wait(0.3f);
        Assert.Equal(2, Balls.Length);

        // With fast blow on, the same 1 s hold reaches a width from 0.95 to 1.
        Play.isFastBlow = true;
        Play.LoadGame(2);
        Step();
        Input.Press(Camera.main.WorldToScreenPoint(new Vector3(0f, -4f, 0f)));
        Wait(1f);
        Assert.InRange(Balls.Single().colliderRef.bounds.size.x, 0.95f, 1f);
    }

    [Fact]
    public void AFittingBallRemovesTheRingAndItsGemsFlyToTheCounter()
    {
        StartInLobby();
        PlayLevel(2);
        // The lowest ring becomes type 3 at width 1. A 0.95 ball through it shows 95%.
        var ring = Target(3, 1f);
        Shoot(0.95f);
        Wait(1.5f);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType(typeof(Text)).Cast<Text>(), t => t.text == "95%");
        Wait(1f);
        // ring == null holds once the ring has been destroyed. Ring type 3 sets the gems won,
        // rewardDiamonds[3], which count for the level and show in the HUD.
        Assert.True(ring == null);
        Assert.Equal(Constant.rewardDiamonds[3], Score.LevelDiamonds);
        Assert.Equal(1, Score.GoodPass);
        Assert.Equal(Constant.rewardDiamonds[3].ToString(), UI.panelInGame.txtDiamonds.text);
    }

    [Fact]
    public void RingsEnterDescendBlinkNearTheEndLineAndRiseOnARowRemoval()
    {
        StartInLobby();
        PlayLevel(2);
        // After the 1.2 s that PlayLevel waits, the lowest ring sits at a local y from 0.85 to 1.
        var ring = Rings.OrderBy(r => r.transform.position.y).First();
        Assert.InRange(ring.transform.localPosition.y, 0.85f, 1f);
        float y = ring.transform.localPosition.y;
        Wait(1f);
        // ringMoveSpeed is the drop per second: one second later y is lower by that much, to 2
        // decimals.
        Assert.Equal(y - Constant.ringMoveSpeed, ring.transform.localPosition.y, 2);
        Assert.Null(Get<Coroutine>(ring, "blinkController"));
        // After 6.2 s more the ring is near the end line and its blink coroutine has started.
        Wait(6.2f);
        Assert.NotNull(Get<Coroutine>(ring, "blinkController"));
        y = ring.transform.localPosition.y;
        // Removing the bottom row for the ad lifts the other rings by 3 units at once.
        Play.BlastRingOnAds();
        Assert.Equal(y + 3f, ring.transform.localPosition.y, 3);

        // With slow rings on, the rings drop by ringSlowMoveSpeed per second instead.
        Play.isSlowDownRings = true;
        Play.LoadGame(2);
        Wait(1.2f);
        ring = Rings.First();
        y = ring.transform.localPosition.y;
        Wait(1f);
        Assert.Equal(y - Constant.ringSlowMoveSpeed, ring.transform.localPosition.y, 2);
    }

    [Fact]
    public void AFreezePickupCollectedByABallStopsTheRingsForThreeSeconds()
    {
        StartInLobby();
        PlayerPrefs.SetInt(string.Format(Constant.prefasUnlockPower, 2), 1);
        PlayLevel(2);
        UnityEngine.Random.InitState(37);
        Play.CreateFreezeInGame(new Vector3(0f, 0f, 0f));
        var freeze = Play.levelContainer.Cast<Transform>().Select(t => t.GetComponent<PowerFreeze>()).Single(p => p != null);
        // Creating the pickup uses up the unlocked power 2 and sets it back to 0.
        Assert.Equal(0, PlayerPrefs.GetInt(string.Format(Constant.prefasUnlockPower, 2)));
        // Target moved the other rings 2.5 to the right, and this moves the 0.3 target 2.5 to the
        // left, clearing the path at x = 0 where the pickup sits.
        Target(3, 0.3f).transform.localPosition += new Vector3(-2.5f, 0f, 0f);
        Shoot(0.5f);
        Wait(2.2f);
        Assert.True(freeze == null);
        Assert.True(Play.isFreezePowerRun);

        // A second pickup collected while the freeze runs gives three whole seconds again.
        PlayerPrefs.SetInt(string.Format(Constant.prefasUnlockPower, 2), 1);
        UnityEngine.Random.InitState(37);
        Play.CreateFreezeInGame(new Vector3(0f, 0f, 0f));
        freeze = Play.levelContainer.Cast<Transform>().Select(t => t.GetComponent<PowerFreeze>()).Single(p => p != null);
        Shoot(0.5f);
        WaitUntil(() => freeze == null);
        var ring = Rings.First();
        float y = ring.transform.position.y;
        // Three seconds after the second pickup the rings have not moved and the freeze is still
        // on, though well over 3 s have passed since the first. One second later it is off.
        Wait(3f);
        Assert.Equal(y, ring.transform.position.y);
        Assert.True(Play.isFreezePowerRun);
        Wait(1f);
        Assert.False(Play.isFreezePowerRun);
    }

    [Fact]
    public void HudCountsGemsFillsTheBarPastLevel32AndHomeGoesToTheLevels()
    {
        StartInLobby();
        PlayLevel(33);
        // From level 33 on, the HUD shows the upper bar with the current and next level.
        Assert.True(UI.panelInGame.objUpperBar.activeSelf);
        Assert.Equal(("33", "34"), (UI.panelInGame.txtLevelCurent.text, UI.panelInGame.txtNextLevel.text));
        Target(3, 1f);
        Shoot(0.9f, -1.3f);
        Wait(3f);
        // After the 0.9 ball fired from x = -1.3, the bar stands at 1 / RingCount.
        Assert.Equal(1f / Play.RingCount, UI.panelInGame.imgFillBar.fillAmount, 3);
        // Home from a level leads to the levels screen, not the lobby.
        Click("PanelInGame.OnHomeClick");
        Assert.Equal(UIState.LEVEL, UI.curentState);
        Assert.False(UI.panelInGame.gameObject.activeSelf);

        PlayLevel(32);
        Assert.False(UI.panelInGame.objUpperBar.activeSelf);
    }

    [Fact]
    public void WinningGivesStarsAndGemsUnlocksTheNextLevelAndOffersTripleGems()
    {
        StartInLobby();
        PlayLevel(1);
        // The test creates the tutorial ring directly, and a 0.995 ball fired 1.2 s later wins the
        // level.
        Play.CreateTutorialRing();
        Wait(1.2f);
        Shoot(0.995f);
        Wait(3f);
        Assert.Equal(UIState.WIN, UI.curentState);
        int levelGems = Score.LevelDiamonds;
        Assert.True(levelGems > 0);
        // On a new save, the level's gems are all the player owns. The win also gives 3 stars and
        // unlocks level 2.
        Assert.Equal(levelGems, Score.RealDiamonds);
        Assert.Equal(3, PlayerPrefs.GetInt(string.Format(Constant.prefasLevelsStar, 1)));
        Assert.Equal(2, PlayerPrefs.GetInt(Constant.prefasOfUnlockLevel));
        // The rewarded-video stub raises its reward inside the click. Two clicks still leave three
        // times the level's gems, not more.
        Click("PanelWin.OnClick3XDiamondsVideo");
        Click("PanelWin.OnClick3XDiamondsVideo");
        Assert.Equal(levelGems * 3, Score.RealDiamonds);
        Click("PanelWin.OnNextLevelClick");
        Assert.Equal((UIState.INGAME, 2), (UI.curentState, Play.lastLevel));
    }

    [Fact]
    public void ARingAtTheEndLineOffersOneMoreChanceWhoseVideoRemovesTheBottomRow()
    {
        StartInLobby();
        PlayLevel(2);
        // After the lowest ring passes y = -1.9, a tiny 0.1 ball is fired, and the one-more-chance
        // screen follows.
        WaitUntil(() => Rings.Min(r => r.transform.position.y) < -1.9f);
        Shoot(0.1f);
        WaitUntil(() => UI.curentState == UIState.ONEMORECHANCE);
        // No Thanks is hidden at first and shows after 1.1 s.
        Assert.False(UI.panelOneMoreChance.transformNoThanks.gameObject.activeSelf);
        Wait(1.1f);
        Assert.True(UI.panelOneMoreChance.transformNoThanks.gameObject.activeSelf);
        int rings = Rings.Length;
        // The video removes the bottom row: one ring fewer, counted as one good pass, and play is
        // back a frame later.
        Click("PanelOneMoreChance.OnClickYes");
        Step();
        Assert.Equal(UIState.INGAME, UI.curentState);
        Assert.Equal(rings - 1, Rings.Length);
        Assert.Equal(1, Score.GoodPass);
        Wait(0.6f);
        Assert.Single(Balls, b => !b.colliderRef.enabled);

        // The second time, left unanswered for 7.1 s, the screen ends in the lost state.
        WaitUntil(() => UI.curentState == UIState.ONEMORECHANCE);
        Wait(7.1f);
        Assert.Equal(UIState.LOST, UI.curentState);
    }

    [Fact]
    public void LostScreenRetriesOffersVideosAndTypesAMessage()
    {
        StartInLobby();
        PlayLevel(2);
        // GameFinished is called directly to reach the lost screen. The message it types within
        // 1.5 s is one of lostMessages.
        Play.GameFinished(UIState.LOST);
        Wait(1.5f);
        Assert.Contains(Get<Text>(UI.panelLost, "txtMessage").text, Play.lostMessages);
        // Fast blow and slow rings each restart play at once with their flag set.
        Click("PanelLost.OnClickFastBlow");
        Assert.True(Play.isFastBlow);
        Assert.Equal(UIState.INGAME, UI.curentState);
        Play.GameFinished(UIState.LOST);
        Click("PanelLost.OnClickSlowDownRing");
        Assert.True(Play.isSlowDownRings);
        Play.GameFinished(UIState.LOST);
        Click("PanelLost.OnPowerupClick");
        Assert.Equal(UIState.SHOP, UI.curentState);
        // ScreenTransition returns from the shop straight to the lost screen.
        UI.ScreenTransition(UIState.LOST);
        Click("PanelLost.OnRetryClick");
        Assert.Equal((UIState.INGAME, 2), (UI.curentState, Play.lastLevel));
        // Retry replays level 2 with slow rings turned off again.
        Assert.False(Play.isSlowDownRings);
        Play.GameFinished(UIState.LOST);
        Click("PanelLost.OnHomeClick");
        Assert.Equal(UIState.LEVEL, UI.curentState);
    }

    /// <summary>
    /// True when the cell's single child named ActiveMarker is active. Single throws if there is
    /// none or more than one.
    /// </summary>
    static bool Marked(string cell) =>
        GameObject.Find(cell).transform.Cast<Transform>().Single(t => t.gameObject.name == "ActiveMarker").gameObject.activeSelf;

    [Fact]
    public void ShopSellsABallForGemsAndMovesTheActiveMarkerWhenItIsUsed()
    {
        StartInLobby();
        Score.RealDiamonds = 500;
        Click("PanelLobby.OnClickShop");
        Click("PanelShop.OnClickShop", "1");
        // Tab 1 shows the rings list and hides the balls list, and tab 0 brings the balls back.
        Assert.True(GameObject.Find("Rings") != null && GameObject.Find("Balls") == null);
        Click("PanelShop.OnClickShop", "0");
        Click("CellBall.OnClickMe", "Ball1");
        // The first click on Ball1 buys it: 500 gems minus its price leaves 300, so it costs 200.
        Assert.Equal(300, Score.RealDiamonds);
        Assert.Equal("300", UI.panelShop.txtDiamoonds.text);
        // A second click on the owned ball makes it active, saved as 1, and moves the marker from
        // Ball0 to Ball1.
        Click("CellBall.OnClickMe", "Ball1");
        Assert.Equal(1, PlayerPrefs.GetInt(Constant.prefasOfActiveBall));
        Assert.True(Marked("Ball1"));
        Assert.False(Marked("Ball0"));
    }

    [Fact]
    public void Level1GuideStartsTheTutorialRingAndTheShootHintLeadsToIt()
    {
        // Only the daily prize time is saved, so, unlike in StartInLobby, no tutorial is marked
        // seen and level 1 opens with its guide and pauses.
        Start(() => Utility.SaveCurentTime(Constant.prefasTimeDailyPrize));
        Click("PanelLobby.OnClickPlay");
        Step();
        var guide = UI.panelInGame.uITutorial.gameObject;
        Assert.True(guide.activeSelf);
        Assert.Equal(UIState.PAUSE, UI.curentState);
        // Next then Prev returns to Page1. Two more Nexts reach Ready, which hides the guide, and
        // play resumes 0.6 s later with two rings and the hand hint.
        Click("UITutorial.OnClickNext");
        Click("UITutorial.OnClickPrev");
        Assert.True(GameObject.Find("Page1") != null);
        Click("UITutorial.OnClickNext");
        Click("UITutorial.OnClickNext");
        Click("UITutorial.OnClickReady");
        Assert.False(guide.activeSelf);
        Wait(0.6f);
        Assert.Equal(UIState.INGAME, UI.curentState);
        Assert.Equal(2, Rings.Length);
        Assert.True(Play.handObj.activeSelf);
        // Pressing the station swaps the hand hint for the shoot hint, and releasing hides the
        // shoot hint.
        Input.Press(Camera.main.WorldToScreenPoint(new Vector3(0f, -4f, 0f)));
        Step();
        Assert.False(Play.handObj.activeSelf);
        Assert.True(UI.panelInGame.tutorialShoot.activeSelf);
        Input.Release();
        Step();
        Assert.False(UI.panelInGame.tutorialShoot.activeSelf);

        // Replayed with the guide already seen, level 1 starts empty, and its two rings appear
        // between 2.9 and 3.1 s after the shot.
        PlayLevel(1);
        Assert.Empty(Rings);
        Shoot(0.5f);
        Wait(2.9f);
        Assert.Empty(Rings);
        Wait(0.2f);
        Assert.Equal(2, Rings.Length);

        // Closing level 3's tip saves prefasOfTutorial3 as 1, and play resumes 0.6 s later.
        PlayLevel(3);
        Assert.True(UI.panelInGame.tutorial3.activeSelf);
        Click("PanelInGame.OnClickTutorialClose", "Tutorial3");
        Wait(0.6f);
        Assert.Equal(UIState.INGAME, UI.curentState);
        Assert.Equal(1, PlayerPrefs.GetInt(Constant.prefasOfTutorial3));
    }

    [Fact]
    public void RatingPromptOpensTheStoreOnLikeAndPlayResumes()
    {
        StartInLobby();
        PlayLevel(6);
        // Level 6 opens the rating prompt and pauses play.
        Assert.True(UI.uiRateus.gameObject.activeSelf);
        Assert.Equal(UIState.PAUSE, UI.curentState);
        Click("UIRateus.OnClickLike");
        Assert.True(Logged("OpenURL: " + Constant.strRateusAndroid));
        Assert.False(UI.uiRateus.gameObject.activeSelf);
        Wait(0.6f);
        Assert.Equal(UIState.INGAME, UI.curentState);
    }

    [Fact]
    public void BackgroundFitsTheCanvasAndTheFrameRateIs60()
    {
        // The scene is built without Start, so the canvas can be resized before the first frame.
        Game = Scene.Build();
        ((RectTransform)UI.panelLobby.transform.parent).rect = new Rect(0f, 0f, 1440f, 1920f);
        Step();
        Assert.Equal(60, Application.targetFrameRate);
        // With a 1440 x 1920 canvas, the background's x scale is 1440 / 1080 ≈ 1.333 and its y
        // scale stays 1.
        Assert.Equal(1440f / 1080f, Play.spriteBG.transform.localScale.x, 3);
        Assert.Equal(1f, Play.spriteBG.transform.localScale.y, 3);
    }
}
