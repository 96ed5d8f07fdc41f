/*
 * Gives one access point to the five service providers assigned in the inspector. Each static
 * property returns null when no singleton instance exists, instead of reading Instance.
 */
namespace BranoRio
{
	public class ServiceProvider : MonoSingleton<ServiceProvider>
	{
		public static BaseAnalyticsProvider Analytics
		{
			get
			{
				return HasInstance ? Instance._analytics : null;
			}
		}

		public static BaseAdsProvider Ads
		{
			get
			{
				return HasInstance ? Instance._ads : null;
			}
		}

        public static BaseRemoteConfigProvider RemoteConfig
        {
            get
            {
                return HasInstance ? Instance._remoteConfig : null;
            }
        }

        public static BaseGameServicesProvider GameServices
        {
            get 
            {
                return HasInstance ? Instance._gameServices : null;
            }
        }
        public static BasePurchasesProvider Purchases
        {
            get 
            {
                return HasInstance ? Instance._purchases : null;
            }
        }

        [UnityEngine.SerializeField]
        BaseAnalyticsProvider _analytics;
		[UnityEngine.SerializeField]
		private BaseAdsProvider _ads;
        [UnityEngine.SerializeField]
        private BaseRemoteConfigProvider _remoteConfig;
        [UnityEngine.SerializeField]
        private BaseGameServicesProvider _gameServices;
        [UnityEngine.SerializeField]
        private BasePurchasesProvider _purchases;


        /// <summary>
        /// Storage starts first because game services and purchases read and write StorageModule in
        /// their callbacks. The providers then start in this fixed order.
        /// </summary>
        protected override void Init()
        {
            StorageModule.Initialize();
            _gameServices.Init();
            _remoteConfig.Init();
            _purchases.Init();
            _analytics.Init();
            _ads.Init();
        }
    }
}
