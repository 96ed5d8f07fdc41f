/*
 * Editor-created asset holding the ad app keys and a banner switch. appKey returns the Android
 * key, and BannerDisabled stops AdsProvider loading or showing banners.
 */
using UnityEngine;

namespace BranoRio
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "AdsSettings", menuName = "ConfigObjects/AdsSettings", order = 1)]
    public class AdsSettings : ScriptableObject
    {
        [Header("Ads Settings")]
        [SerializeField] private string _iosAppKey;
        [SerializeField] private string _androidAppKey;
        [Space]
        [SerializeField] private bool _bannerDisabled;

        public string appKey => _androidAppKey;
        public bool BannerDisabled => _bannerDisabled;
    }
}
