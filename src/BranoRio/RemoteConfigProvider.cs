/*
 * Reads remote settings through Firebase Remote Config. Init installs the defaults from
 * RemoteConfigSettings, starts a fetch, and starts a coroutine. The fetch continuation handles the
 * outcome and raises a flag that the coroutine polls every frame, so InvokeFetchComplete is raised
 * from the coroutine rather than from the continuation. GetParameter returns a key's current
 * string value, or null if reading it throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Firebase.RemoteConfig;
using UnityEngine;

namespace BranoRio
{
    public class RemoteConfigProvider : BaseRemoteConfigProvider
    {
        private bool _fetchOperationFinished = false;

        public override string GetParameter(string key)
        {
            try
            {
                ConfigValue configValue = FirebaseRemoteConfig.GetValue(key);
                return configValue.StringValue;
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogException(e, this);
            }
            return null;
        }

        public override void Init()
        {
            _settings = new RemoteConfigSettings();
            FirebaseRemoteConfig.SetDefaults(_settings.Parameters);
            _fetchOperationFinished = false;
            // A zero cache expiration asks for fresh values. They are activated only later, in
            // CompleteFetch, and only on success.
            FirebaseRemoteConfig.FetchAsync(TimeSpan.Zero).ContinueWith(CompleteFetch);
            StartCoroutine(FetchStatusMonitor());
        }

        private void CompleteFetch(Task task)
        {
            ConfigInfo info = FirebaseRemoteConfig.Info;
            // Only Success activates the fetched values; Failure and Pending keep the defaults or
            // the earlier values. Every branch still ends by setting the finished flag.
            switch (info.LastFetchStatus)
            {
                case LastFetchStatus.Success:
                    FirebaseRemoteConfig.ActivateFetched();
                    break;
                case LastFetchStatus.Failure:
                    switch (info.LastFetchFailureReason)
                    {
                        case FetchFailureReason.Throttled:
                            Debug.LogFormat("RemoteConfigurator: FireBaseRemoteConfig: Fetch failed <color=red>FetchFailureReason.Throttled</color>");
                            break;
                        case FetchFailureReason.Error:
                            Debug.LogFormat("RemoteConfigurator: FireBaseRemoteConfig: Fetch failed <color=red>FetchFailureReason.Error</color>");
                            break;
                    }
                    break;
                case LastFetchStatus.Pending:
                    Debug.LogFormat("RemoteConfigurator: FireBaseRemoteConfig: <color=red>LastFetchStatus.Pending</color>");
                    break;
            }
            _fetchOperationFinished = true;
        }

        IEnumerator FetchStatusMonitor()
        {
            while(!_fetchOperationFinished)
            {
                yield return null;
            }
            InvokeFetchComplete();
        }
    }
}
