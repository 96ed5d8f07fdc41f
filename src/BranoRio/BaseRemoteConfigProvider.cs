using System;
using UnityEngine;

namespace BranoRio
{
    /// <summary>
    /// Base class for remote config providers. Without a provider, parameters are the defaults of
    /// RemoteConfigSettings.
    /// </summary>
    public class BaseRemoteConfigProvider : MonoBehaviour
    {
        protected RemoteConfigSettings _settings;

        /// <summary>
        /// Raised once a fetch has finished, whether it succeeded or not.
        /// </summary>
        public event Action FetchComplete;

        public virtual void Init()
        {
        }

        public virtual string GetParameter(string key)
        {
            if (_settings == null)
            {
                _settings = new RemoteConfigSettings();
            }
            object value;
            return _settings.Parameters.TryGetValue(key, out value) ? value.ToString() : null;
        }

        protected void InvokeFetchComplete()
        {
            FetchComplete?.Invoke();
        }
    }
}
