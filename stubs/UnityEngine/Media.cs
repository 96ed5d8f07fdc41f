// Stand-in for Unity's audio, animation, sprites, particles, UI Text/Image, Social and the
// Android bridge: they keep their state and draw or play nothing. Sprites are blank placeholders.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Play only sets the flag, which stays true until Stop, unlike Unity, where isPlaying
        /// turns false once a non-looping clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }
        public bool Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    /// <summary>Blank placeholder art: a sprite is only a name.</summary>
    public class Sprite : Object
    {
        public Sprite(string name) => this.name = name;
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class ParticleSystem : Component
    {
        public Color startColor = Color.white;

        public struct ColorOverLifetimeModule
        {
        }
    }

    public static class Social
    {
        /// <summary>
        /// Null until set, so the calls below throw here, unlike Unity, whose Social.Active falls
        /// back to a built-in local platform.
        /// </summary>
        public static ISocialPlatform Active;
        public static ILocalUser localUser => Active.localUser;
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
        public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
    }

    /// <summary>No Java VM here: each call goes to the log.</summary>
    public class AndroidJavaObject : IDisposable
    {
        private readonly string _className;

        public AndroidJavaObject(string className, params object[] args) => _className = className;

        public void CallStatic(string method, params object[] args) => Debug.Log("AndroidJavaObject: " + _className + "." + method);

        /// <summary>
        /// Returns the type's default without calling anything, while Unity calls the Java method
        /// and returns its result.
        /// </summary>
        public T CallStatic<T>(string method, params object[] args)
        {
            CallStatic(method, args);
            return default;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>A Java class, for its static calls; no Java VM here either.</summary>
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowLeaderboardUI();
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
        public int fontSize = 14;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string name, IDictionary<string, object> data = null) =>
            Debug.Log("Unity Analytics: " + name + (data == null ? "" : " " + string.Join(", ", data)));
    }
}
