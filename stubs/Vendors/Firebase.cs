// Stand-in for Firebase Analytics (events go to the log) and Firebase Remote Config (defaults
// only: no server can be reached here, so every fetch ends in Failure / Error).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string name, value;

        public Parameter(string name, string value)
        {
            this.name = name;
            this.value = value;
        }

        public override string ToString() => name + "=" + value;
    }

    public static class FirebaseAnalytics
    {
        /// <summary>
        /// Events are only written to the log, while the real LogEvent and SetUserProperty send
        /// them to Analytics.
        /// </summary>
        public static void LogEvent(string name, params Parameter[] parameters) =>
            Debug.Log("Firebase Analytics: " + name + " " + string.Join(", ", parameters.Select(p => p.ToString())));

        public static void SetUserProperty(string name, string property) =>
            Debug.Log("Firebase Analytics: user property " + name + "=" + property);
    }
}

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus
    {
        Success,
        Failure,
        Pending
    }

    public enum FetchFailureReason
    {
        Invalid,
        Throttled,
        Error
    }

    public struct ConfigValue
    {
        public string StringValue { get; internal set; }
    }

    public class ConfigInfo
    {
        public LastFetchStatus LastFetchStatus { get; internal set; } = LastFetchStatus.Pending;
        public FetchFailureReason LastFetchFailureReason { get; internal set; } = FetchFailureReason.Invalid;
    }

    public static class FirebaseRemoteConfig
    {
        private static Dictionary<string, string> _defaults = new Dictionary<string, string>();
        public static ConfigInfo Info { get; private set; } = new ConfigInfo();

        internal static void Reset()
        {
            _defaults.Clear();
            Info = new ConfigInfo();
        }

        public static void SetDefaults(IDictionary<string, object> defaults) =>
            _defaults = defaults.ToDictionary(p => p.Key, p => Convert.ToString(p.Value));

        public static ConfigValue GetValue(string key) =>
            new ConfigValue { StringValue = _defaults.TryGetValue(key, out var value) ? value : "" };

        /// <summary>No server here: the fetch completes as failed and the defaults stay.</summary>
        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            Info = new ConfigInfo { LastFetchStatus = LastFetchStatus.Failure, LastFetchFailureReason = FetchFailureReason.Error };
            return Task.CompletedTask;
        }

        public static bool ActivateFetched() => false;
    }
}
