/*
 * Holds inspector-edited game service switches in a ScriptableObject asset, created from the
 * ConfigObjects menu, and exposes them through read-only properties.
 */
using UnityEngine;

namespace BranoRio
{
    [CreateAssetMenu(fileName = "GameServicesSettings", menuName = "ConfigObjects/GameServicesSettings", order = 1)]
    [System.Serializable]
    public class GameServicesSettings : ScriptableObject
    {
        [Header("GameServices")]
        [SerializeField] private bool _authenticateOnStart;
        [Header("Leaderboards")]
        [SerializeField] private string _leaderboardIDAndroid;
        [SerializeField] private string _leaderboardIDIOS;
        [SerializeField, Tooltip("If enabled user will see Leaderboard selection UI")] private bool _showLeaderboardUI;
        
        [Header("CloudSave")] 
        [SerializeField] private bool _enableCloudSave;

        /// <summary>
        /// Picks the id by runtime platform: Android and iPhone return their configured ids, and
        /// every other platform, the Editor included, returns the literal "Editor".
        /// </summary>
        public string DefaultLeaderboardsId
        {
            get
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    return _leaderboardIDAndroid;
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    return _leaderboardIDIOS;
                }
                else
                {
                    return "Editor";
                }
            }
        }

        public bool AuthenticateOnStart
        {
            get { return _authenticateOnStart; }
        }

        /// <summary>
        /// GameServicesProvider reads this only when a leaderboard is opened without an explicit
        /// id.
        /// </summary>
        public bool ShowLeaderboardUI
        {
            get { return _showLeaderboardUI; }
        }

        public bool CloudSaveEnabled
        {
            get { return _enableCloudSave; }
        }
    }
}
