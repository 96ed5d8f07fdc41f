using UnityEngine;

namespace BranoRio
{
    /// <summary>
    /// Base class for GameServices: leaderboards. achievements, etc.
    /// </summary>
    public class BaseGameServicesProvider : MonoBehaviour
    {
        public virtual void Init()
        {
        }

        public virtual void ShowLeaderboard(string id = null)
        {
            Debug.LogFormat("<color=yellow>Leaderboard is showing</color>");
        }

        /// <summary>
        /// Forwards null, which GameServicesProvider treats as the default leaderboard.
        /// </summary>
        public virtual void ShowLeaderboard()
        {
            ShowLeaderboard(null);
        }

        public virtual void ReportScore(long scrore, string leaderboardID = null)
        {
            Debug.LogFormat(string.Format("<color=yellow>Leaderboards: Reported Score = {0}</color>", scrore));
        }

        /// <summary>
        /// False here. GameServicesProvider returns the value from its settings asset.
        /// </summary>
        public virtual bool CloudSaveEnabled => false;

        /// <summary>
        /// Скачать данные из облака
        /// </summary>
        public virtual void SyncFromCloud()
        {
        }

        /// <summary>
        /// Загрузить данные в облако
        /// </summary>
        public virtual void SyncToCloud(bool forceSynchronization = false)
        {

        }
    }
}
