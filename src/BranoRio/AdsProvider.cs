/*
 * Drives IronSource ads. Init reads settings and remote config, then wires the banner,
 * interstitial and rewarded video callbacks. ShowInter checks two things before showing an
 * interstitial: the skip count _interSkipsLeft, and the minimum delay since _lastShowTime. A
 * pattern from remote config sets how many requests are skipped between shows. Closing an
 * interstitial or a rewarded video restarts the delay and moves along the pattern. Owning or
 * buying the no-ads product sets _noAds, which hides the banner and blocks interstitials. Any
 * full-screen ad pauses game time until it closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BranoRio
{
    public class AdsProvider : BaseAdsProvider
    {
        [SerializeField] private AdsSettings _settings;

        private float _minInterDelay = 30;
        /// <summary>
        /// Default skip pattern. Entry 0 applies only at start, and later shows cycle from index 1.
        /// InterstitialPattern replaces it when that parses to two or more values.
        /// </summary>
        private List<int> _frequencies = new List<int> { 0, 3 };

        private string _lastRequestedPlacement;

        private bool _isShowBanner;
        /// <summary>
        /// True after a banner loaded successfully; while false, ShowBanner requests a new load
        /// before displaying.
        /// </summary>
        private bool _isShowLoaded;

        private float _lastShowTime;
        private int _frequenciesIndex;
        /// <summary>
        /// Interstitial requests still to refuse before one may show. It drops on every refused or
        /// unready request, so it can go below zero.
        /// </summary>
        private int _interSkipsLeft;
        public override bool RVAvailable => InternetChecker.InternetAvailable &&
                                            IronSource.Agent.isRewardedVideoAvailable();

        #region BaseProvider

        public override void Init()
        {
            InitAds();
            InitFromRemoteConfig();

            // Set after the remote config is read, so the first entry comes from it; with the
            // default {0, 3} nothing is skipped at first.
            _interSkipsLeft = _frequencies[0];
            // Backdates the last show by the full delay, so the first interstitial is allowed once
            // Time.time moves past its value here.
            _lastShowTime = Time.time - _minInterDelay;

            ServiceProvider.RemoteConfig.FetchComplete += InitFromRemoteConfig;
        }

        #endregion

        #region Params

        private void InitFromRemoteConfig()
        {
            ParseInterPattern(ServiceProvider.RemoteConfig.GetParameter("InterstitialPattern"));
            // If parsing fails, the previous delay is kept.
            if (!float.TryParse(ServiceProvider.RemoteConfig.GetParameter("_minInterDelay"), out var minInterDelay))
            {
                Debug.LogError("Was not able to parse _minInterDelay parameter", this);
            }
            else
            {
                _minInterDelay = minInterDelay;
            }
        }

        #endregion

        #region Init

        private void InitAds()
        {
            IronSource.Agent.init(_settings.appKey);
            
            // No-ads is checked first. An already owned purchase then sets _noAds before banner
            // and interstitial setup, which skip subscribing and loading.
            InitNoAds();
            InitBanner();
            InitInter();
            InitRewardedVideo();
        }
        
      
        #region NoAds

        private void InitNoAds()
        {
            // The handler returns true only when the finished purchase is the no-ads product and
            // no-ads was activated.
            ServiceProvider.Purchases.PurchaseFinish += s =>
            {
                if (s.Equals("blowupheroes.noads"))
                {
                    ActivateNoAds();
                    return true;
                }

                return false;
            };

            if (ServiceProvider.Purchases.InitializationFinished)
            {
                if (ServiceProvider.Purchases.HasProduct("blowupheroes.noads"))
                {
                    ActivateNoAds();
                    return;
                }
            }
            else
            {
                ServiceProvider.Purchases.PurchaseReactivated += s =>
                {
                    if (s.Equals("blowupheroes.noads")) ActivateNoAds();
                };
            }

            
        }

        protected override void ActivateNoAds()
        {
            _noAds = true;
            HideBanner();
        }

        #endregion

        #region Banner

        private void InitBanner()
        {
            if (!_noAds && !_settings.BannerDisabled)
            {
                IronSourceEvents.onBannerAdLoadedEvent += OnBannerLoad;
                IronSourceEvents.onBannerAdLoadFailedEvent += OnBannerLoadFailed;
                IronSource.Agent.loadBanner(IronSourceBannerSize.SMART, IronSourceBannerPosition.BOTTOM);
            }
        }

        private void OnBannerLoad()
        {
            _isShowLoaded = true;
        }

        private void OnBannerLoadFailed(IronSourceError err)
        {
            _isShowLoaded = false;
            Debug.LogError("Banner Failed to load: " + err.getDescription());
        }

        public override void ShowBanner()
        {
            if (!_noAds && !_settings.BannerDisabled)
            {
                _isShowBanner = true;
                if (!_isShowLoaded) IronSource.Agent.loadBanner(IronSourceBannerSize.SMART, IronSourceBannerPosition.BOTTOM);
                IronSource.Agent.displayBanner();
            }
        }

        public override void HideBanner()
        {
            _isShowBanner = false;
            IronSource.Agent.hideBanner();
        }

        #endregion

        #region Inter

        private void InitInter()
        {
            if (!_noAds)
            {
                IronSourceEvents.onInterstitialAdOpenedEvent += OnInterOpen;
                IronSourceEvents.onInterstitialAdClosedEvent += OnInterClose;
                IronSourceEvents.onInterstitialAdLoadFailedEvent += OnInterLoadFailed;
                IronSource.Agent.loadInterstitial();
            }
        }
        
        
        /// <summary>
        /// Returns true only when an ad was shown. Both a ready ad blocked by count or delay and an
        /// unready ad count as a skip, and the unready case also requests a load.
        /// </summary>
        public override bool ShowInter(string placement = "DefaultInterstitial")
        {
            if(_noAds) return false;

            if (IronSource.Agent.isInterstitialReady())
            {
                if (InterIsAvailable())
                {
                    IronSource.Agent.showInterstitial(placement);
                    return true;
                }

                _interSkipsLeft--;
                return false;
            }

            _interSkipsLeft--;
            IronSource.Agent.loadInterstitial();
            return false;
        }

        /// <summary>
        /// Example with {0, 3}: after a show the count is 3, so three requests are refused (3 to
        /// 0), and the fourth shows if _minInterDelay seconds have passed.
        /// </summary>
        private bool InterIsAvailable()
        {
            return Time.time > _lastShowTime + _minInterDelay && !(_interSkipsLeft > 0);
        }

        private void ResetInterAvailability()
        {
            _lastShowTime = Time.time;
            // Only a used-up count advances the pattern; a rewarded video closed mid-count
            // restarts the same entry instead.
            if (_interSkipsLeft <= 0)
            {
                _frequenciesIndex++;
            }
            // Also wraps an index that a shorter fetched pattern left past its end.
            if (_frequenciesIndex >= _frequencies.Count) _frequenciesIndex = 1;

            // Wrapping targets index 1, so with {0, 3} every show after the first is followed by
            // three skips.
            _interSkipsLeft = _frequencies[_frequenciesIndex];
        }

        private void ParseInterPattern(string pattern)
        {
            // Entries are separated by ';'. For example, "0;x;3" logs one error and yields {0, 3}.
            var patternSplit = pattern.Split(';');
            var patternList = new List<int>(patternSplit.Length);
            for (var i = 0; i < patternSplit.Length; i++)
            {
                if (int.TryParse(patternSplit[i], out var value))
                    patternList.Add(value);
                else
                    Debug.LogError("Was not able to parse InterstitialPattern value", this);
            }

            // Fewer than two valid values keep the current pattern, since the wrap in
            // ResetInterAvailability needs an index 1.
            if (patternList.Count > 1) _frequencies = patternList;
        }


        private void OnInterOpen()
        {
            Time.timeScale = 0f;
        }

        private void OnInterClose()
        {
            // Preloads the next interstitial so a later ShowInter can find one ready.
            IronSource.Agent.loadInterstitial();
            Time.timeScale = 1f;
            ResetInterAvailability();
        }

        private void OnInterLoadFailed(IronSourceError err)
        {
            Debug.LogError("Interstitial: Load Fail: " + err.getDescription());
        }

        #endregion

        #region Rewarded Video

        private void InitRewardedVideo()
        {
            IronSourceEvents.onRewardedVideoAdRewardedEvent += OnRVReward;
            IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += OnRVAvailabilityChange;
            IronSourceEvents.onRewardedVideoAdOpenedEvent += OnRVOpen;
            IronSourceEvents.onRewardedVideoAdClosedEvent += OnRVClose;
            InternetChecker.InternetAvailabilityChanged += OnRVAvailabilityChange;
        }

        public override void ShowRV()
        {
            if (RVAvailable)
            {
                IronSource.Agent.showRewardedVideo();
            }
        }

        public override void ShowRV(string placement)
        {
            if (RVAvailable)
            {
                IronSource.Agent.showRewardedVideo(placement);
            }
        }

      
        private void OnRVAvailabilityChange(bool available)
        {
            // Ignores the incoming flag and reports RVAvailable, because both internet and
            // IronSource readiness must hold.
            InvokeRVAvailabilityChanged(RVAvailable);
        }

        private void OnRVOpen()
        {
            Time.timeScale = 0f;
        }

        private void OnRVClose()
        {
            // A rewarded video also restarts the interstitial delay and pattern step, just as an
            // interstitial close does.
            ResetInterAvailability();
            Time.timeScale = 1f;
            InvokeRVAClosed();
        }

        private void OnRVReward(IronSourcePlacement placement)
        {
            InvokeRVRewardReceived(placement.getPlacementName());
        }

        #endregion

        #endregion
    }
}
