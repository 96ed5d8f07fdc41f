/*
 * Editor-created asset holding the Tenjin API key that AnalyticsProvider uses when it connects.
 */
using UnityEngine;

namespace BranoRio
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "AnalyticsSettings", menuName = "ConfigObjects/AnalyticsSettings", order = 0)]
    public class AnalyticsSettings : ScriptableObject
    {
        public string TenjinApiKey => _tenjinApiKey;
        
        [Header("Analytics Settings")]
        [SerializeField] private string _tenjinApiKey = "";
    }
}
