/*
 * Gives ad providers a default that only logs: every show method writes a yellow stub message
 * followed by the component's name, RVAvailable reports false and ShowInter reports false.
 * Subclasses raise the three RV events through the protected Invoke helpers, because C# lets only
 * the declaring class invoke an event. Each helper does nothing when no one has subscribed.
 * NoAdsActivated exposes the protected _noAds flag, which this class itself never sets.
 */
using System;
using UnityEngine;

namespace BranoRio
{
    /// <summary>
    /// Base class for all ADs providers.
    /// Their MonoBehavior will be connected to Service Provider GameObject as Component.
    /// </summary>
    public class BaseAdsProvider : MonoBehaviour
    {
        /// <summary>
        /// Written only by subclasses; outside code reads it through NoAdsActivated.
        /// </summary>
        protected bool _noAds;
        public event Action<string> RVRewardReceived;
        public event Action RVClosed;
        public event Action<bool> RVAvailabilityChanged;

        public bool NoAdsActivated { get { return _noAds; } }
        public virtual bool RVAvailable { get { return false; } }
        public virtual void Init()
        {
        }

        protected virtual void ActivateNoAds()
        {
        }

        protected void InvokeRVRewardReceived(string placement)
        {
            RVRewardReceived?.Invoke(placement);
        }

        protected void InvokeRVAvailabilityChanged(bool available)
        {
            RVAvailabilityChanged?.Invoke(available);
        }

        protected void InvokeRVAClosed()
        {
            RVClosed?.Invoke();
        }

        public virtual void ShowRV()
        {
            Debug.LogFormat("<color=yellow>Show Default RV Stub</color>" + this.name);
        }
        public virtual void ShowRV(string placement)
        {
            Debug.LogFormat("<color=yellow>Show" + placement + " RV Stub</color>" + this.name);
        }

        /// <summary>
        /// Returns true if Interstitial was displayed
        /// </summary>
        /// <param name="placement"></param>
        /// <returns></returns>
        public virtual bool ShowInter(string placement = "DefaultInterstitial")
        {
            Debug.LogFormat("<color=yellow>Show" + placement + " Inter Stub</color>" + this.name);
            // The stub reports that nothing was shown, so a caller that relies on the result
            // treats every interstitial request as skipped.
            return false;
        }

        public virtual void ShowBanner()
        {
            Debug.LogFormat("<color=yellow>Show Banner Stub</color>" + this.name);
        }

        public virtual void HideBanner()
        {
            Debug.LogFormat("<color=yellow>Hide Banner Stub</color>" + this.name);
        }

    }
}
