using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BranoRio;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game afresh in a save folder of its own: the engine and the game's statics
/// are reset, the example's scene is built and its first frame runs.
/// </summary>
public abstract class GameTest
{
    protected GameManager Game;
    protected GamePlayManager Play => Game.gamePlayManager;
    protected UIManager UI => Game.uiManager;
    protected ScoreManager Score => Game.scoreManager;

    protected GameTest()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Relaunch();
    }

    /// <summary>As a new start of the program: the engine and the game's statics are reset; the save folder stays.</summary>
    protected static void Relaunch()
    {
        Engine.Reset();
        foreach (var type in typeof(GameManager).Assembly.GetTypes())
            foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
                if (typeof(Delegate).IsAssignableFrom(field.FieldType)) field.SetValue(null, null);
        typeof(EasyMobile.GameServices).GetField("sSavedGameClient", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        UnityEngine.Random.InitState(7);
    }

    /// <summary>Builds the scene; the given set-up runs first, as saved data would be there before launch.</summary>
    protected void Start(Action before = null)
    {
        before?.Invoke();
        Game = Scene.Build();
        Step();
    }

    /// <summary>Starts past the daily prize, in the lobby, with the tutorials of levels 1 to 5 seen.</summary>
    protected void StartInLobby(Action before = null)
    {
        Start(() =>
        {
            before?.Invoke();
            for (int level = 1; level <= 5; level++) PlayerPrefs.SetInt("TUT_lvl" + level, 1);
            Utility.SaveCurentTime(Constant.prefasTimeDailyPrize);
        });
    }

    protected static void Step() => Engine.Step(Host.FrameTime);
    protected static void Wait(float seconds) => Engine.Run(seconds, Host.FrameTime);
    protected static void Click(string target, string arg = null) => Host.Click(target, arg);
    protected static void WaitUntil(Func<bool> condition, float max = 30f)
    {
        for (float t = 0f; !condition(); t += Host.FrameTime)
        {
            Assert.True(t < max, "waited too long");
            // Task callbacks run on other threads; they get their turn.
            System.Threading.Thread.Sleep(1);
            Step();
        }
    }

    protected static bool Logged(string text)
    {
        lock (UnityEngine.Debug.lines) return UnityEngine.Debug.lines.Any(l => l.Contains(text));
    }

    /// <summary>Loads a level from the levels screen, unlocked first, and lets its rings settle.</summary>
    protected void PlayLevel(int level)
    {
        PlayerPrefs.SetInt(Constant.prefasOfUnlockLevel, Math.Max(level, PlayerPrefs.GetInt(Constant.prefasOfUnlockLevel, 1)));
        UI.ScreenTransition(UIState.LEVEL);
        Click("PanelLevels.OnClickLevel", level.ToString());
        Wait(1.2f);
    }

    protected Ring[] Rings => Play.levelContainer.Cast<Transform>().Select(t => t.GetComponent<Ring>()).Where(r => r != null).ToArray();
    protected Ball[] Balls => Play.firedBallsContainer.transform.Cast<Transform>().Select(t => t.GetComponent<Ball>()).ToArray();

    /// <summary>Makes the lowest ring the target of the given type and width; the others move out of the ball's path.</summary>
    protected Ring Target(int type, float width)
    {
        var rings = Rings.OrderBy(r => r.transform.position.y).ToArray();
        foreach (var other in rings.Skip(1)) other.transform.localPosition += new Vector3(2.5f, 0f, 0f);
        rings[0].typeIndex = type;
        rings[0].transform.localScale = new Vector3(width, width, 1f);
        return rings[0];
    }

    /// <summary>A press and release on the station; the fired ball is then given the width asked for.</summary>
    protected Ball Shoot(float width, float x = 0f)
    {
        Input.Press(Camera.main.WorldToScreenPoint(new Vector3(x, -4f, 0f)));
        Step();
        Input.Release();
        Step();
        var ball = Balls.Last(b => b.colliderRef.enabled);
        ball.transform.localScale = Vector3.one * (width / 5f);
        return ball;
    }

    protected static T Get<T>(object target, string field) =>
        (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
}
