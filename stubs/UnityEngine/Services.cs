// Stand-in for Unity's engine services: Time, PlayerPrefs (a file), Debug (console),
// Application, JsonUtility, Input (set by the host), Camera, and the attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale = 1f;
    }

    /// <summary>Kept in a file under Application.persistentDataPath: read at first use, written at each change.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, object> values => _values ??= Read();

        private static Dictionary<string, object> Read()
        {
            if (!File.Exists(FilePath)) return new Dictionary<string, object>();
            return JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                .ToDictionary(p => p.Key, p => p.Value.ValueKind == JsonValueKind.Number ? (object)p.Value.GetInt32() : p.Value.GetString());
        }

        /// <summary>Forgets what was read, as a new start of the program does; the file stays.</summary>
        internal static void Unload() => _values = null;

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => Set(key, value);

        private static void Set(string key, object value)
        {
            values[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }
    }

    public static class Debug
    {
        /// <summary>Every line logged, in order, for the host to print.</summary>
        public static readonly List<string> lines = new List<string>();

        private static void Write(string level, object message)
        {
            // Callbacks of tasks log from other threads.
            lock (lines)
            {
                lines.Add(level + message);
                Console.WriteLine(level + message);
            }
        }

        public static void Log(object message, Object context = null) => Write("", message);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogError(object message, Object context = null) => Write("Error: ", message);
        public static void LogErrorFormat(string format, params object[] args) => Write("Error: ", string.Format(format, args));
        public static void LogException(Exception exception, Object context = null) => Write("Exception: ", exception);
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        IPhonePlayer = 8,
        Android = 11
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        /// <summary>The game is built for Android.</summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate = -1;
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-persistent");

        /// <summary>No browser or store app here: the address goes to the log.</summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Public fields and public properties are filled, but private fields are not; Unity's
        /// JsonUtility also fills private fields marked SerializeField and ignores properties.
        /// </summary>
        public static T FromJson<T>(string json) =>
            JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
    }

    public static class Input
    {
        private static bool _pressed;
        private static int _downFrame = -1, _upFrame = -1;
        public static Vector3 mousePosition;

        /// <summary>The host presses at a screen point; the next frame sees the button go down.</summary>
        public static void Press(Vector3 screenPosition)
        {
            mousePosition = screenPosition;
            _pressed = true;
            _downFrame = Engine.frameCount + 1;
        }

        internal static void Reset()
        {
            _pressed = false;
            _downFrame = _upFrame = -1;
        }

        public static void Release()
        {
            if (_pressed) _upFrame = Engine.frameCount + 1;
            _pressed = false;
        }

        /// <summary>
        /// Only button 0 is modelled, and any other button always gives false, unlike Unity, which
        /// also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && _downFrame == Engine.frameCount;
        public static bool GetMouseButtonUp(int button) => button == 0 && _upFrame == Engine.frameCount;
    }

    /// <summary>An orthographic camera over a 1080 by 1920 screen.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        /// <summary>
        /// These sizes are fixed and can be set, while in Unity they are read-only and come from
        /// the screen or render target.
        /// </summary>
        public int pixelWidth = 1080, pixelHeight = 1920;

        public static Camera main => System.Linq.Enumerable.LastOrDefault(Engine.Live<Camera>(), c => c.tag == "MainCamera" && c.isActiveAndEnabled);

        private float UnitsPerPixel => orthographicSize * 2f / pixelHeight;

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var offset = (position - transform.position) / UnitsPerPixel;
            return new Vector3(offset.x + pixelWidth / 2f, offset.y + pixelHeight / 2f, position.z - transform.position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var world = transform.position + new Vector3(position.x - pixelWidth / 2f, position.y - pixelHeight / 2f) * UnitsPerPixel;
            return new Vector3(world.x, world.y, transform.position.z + position.z);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class SpaceAttribute : Attribute
    {
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName, menuName;
        public int order;
    }
}
