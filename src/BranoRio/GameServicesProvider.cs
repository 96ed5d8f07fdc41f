/*
 * Connects the game to Google Play Games for sign-in, leaderboards and cloud saves, using switches
 * from a GameServicesSettings asset. Init hooks reconnection to an upload, configures and
 * activates the platform, then optionally signs in. Each cloud sync is a chain of callbacks: open
 * one fixed slot, read its bytes, then either merge the cloud entries into local storage
 * (download) or merge the local entries into the cloud and write them back (upload). The data is a
 * list of strings from StorageModule and both directions merge by set union, so repeated syncs add
 * no duplicates. Leaderboard and score calls made while signed out first authenticate, then call
 * themselves again on success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EasyMobile;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace BranoRio
{
    public class GameServicesProvider : BaseGameServicesProvider
    {
        [SerializeField] private GameServicesSettings _settings;   
        public override bool CloudSaveEnabled => _settings.CloudSaveEnabled;

        public override void Init()
        {
            
            // Attempts an upload whenever connectivity comes back. SyncToCloud returns early when
            // cloud save is off, the user is signed out or the data is already synced.
            InternetChecker.InternetAvailabilityChanged += (state) =>
            {
                if (state)
                {
                    SyncToCloud();
                }
            };
            // Activate makes Play Games the active Social platform, so it must run before
            // Authenticate and before any Social.localUser check below.
            ConfigureAndroid();
            
            if(_settings.AuthenticateOnStart)
            {
                Authenticate(OnAuthenticateFinished);
            }
        }

        private void ConfigureAndroid()
        {
            PlayGamesClientConfiguration.Builder builder = new PlayGamesClientConfiguration.Builder();

            // Requests saved-game access only when the settings enable cloud save, matching the
            // CloudSaveEnabled checks in the sync methods.
            if (_settings.CloudSaveEnabled)
            {
                builder.EnableSavedGames();
            }
            PlayGamesPlatform.InitializeInstance(builder.Build());

            PlayGamesPlatform.Activate();
        }

        private void Authenticate(Action<bool> OnAuth)
        {
            // Offline, sign-in is skipped and OnAuth is never called, so a pending leaderboard or
            // score retry is simply dropped.
            if (InternetChecker.InternetAvailable)
            {
                Social.localUser.Authenticate(OnAuth);
            }
        }

        private void OnAuthenticateFinished(bool success)
        {
            if (success)
            {
                SyncToCloud(false);
            }
            else
            {
                Debug.LogError("Authentication fail");
            }
        }

        /// <summary>
        /// Unity passes false when the app returns to the foreground, and each resume triggers a
        /// non-forced upload.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            if (!pauseStatus)
            {
                SyncToCloud(false);
            }
        }

        void OpenCloudSave(Action<SavedGame, string> callback)
        {
            try
            {
                // Every sync uses this one slot name. The callback gets either an opened SavedGame
                // or an error string, and a synchronous exception is logged and ends the chain.
                GameServices.SavedGames.OpenWithAutomaticConflictResolution("CloudSaveDefaultSlot", callback);
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("OpenWithAutomaticConflictResolution throw an Exception: {0}", e.Message);

            }
        }
        public override void SyncFromCloud()
        {
            // A download needs cloud save enabled and a signed-in user; otherwise nothing happens
            // and no callback fires.
            if (!_settings.CloudSaveEnabled || !Social.localUser.authenticated)
            {
                return;
            }
            OpenCloudSave(SyncFromCloud_Read);
        }
        void SyncFromCloud_Read(SavedGame savedGame, string error)
        {
            if (string.IsNullOrEmpty(error))
            {
                GameServices.SavedGames.ReadSavedGameData(savedGame, SyncFromCloud_AcceptData);
            }
            else
            {
                Debug.LogError("Open Cloud Save failed with error: " + error);
                return;
            }
        }
        void SyncFromCloud_AcceptData(SavedGame savedGame, byte[] data, string error)
        {
            if (string.IsNullOrEmpty(error))
            {
                
                // An empty cloud slot leaves local data untouched.
                if (data == null || data.Length == 0)
                {
                    Debug.LogError("SyncFromCloud_AcceptData: SavedGame data was null or empty");
                    return;
                }
                try
                {
                    // The union keeps every local entry and appends cloud entries that are not yet
                    // present. For example, local [a,b] and cloud [b,c] give [a,b,c]. A
                    // deserialization failure is caught below and leaves local storage unchanged.
                    List<string> cloudData = data.ByteArrayToObject<List<string>>();
                    List<string> localData = StorageModule.GetSynchronizableHashSet();
                    if (localData == null)
                    {
                        localData = new List<string>();
                    }

                    localData = localData.Union(cloudData).ToList();
                    StorageModule.SetSynchronizableHashSet(localData);
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("SyncFromCloud_AcceptData thrown an Exception: {0}", e.Message);
                }
            }
            else
            {
                Debug.LogError("Reading Cloud Save file failed with error: " + error);
                return;
            }
        }

        

        /// <summary>
        /// Загрузить 
        /// </summary>
        public override void SyncToCloud(bool forceSynchronization = false)
        {
            // Returns when cloud save is disabled, when the user is signed out, or when the data
            // is already synced and the call is not forced. && binds tighter than ||, so
            // forceSynchronization overrides only the already-synced check.
            if (!_settings.CloudSaveEnabled || !Social.localUser.authenticated || StorageModule.SyncedToCloud && !forceSynchronization)
            {
                return;
            }
            OpenCloudSave(SyncToCloud_Read);
        }
        void SyncToCloud_Read(SavedGame savedGame, string error)
        {
            if (string.IsNullOrEmpty(error))
            {
                GameServices.SavedGames.ReadSavedGameData(savedGame, SyncToCloud_AcceptData);
            }
            else
            {
                Debug.LogError("Open Cloud Save failed with error: " + error);
                return;
            }
        }

        void SyncToCloud_AcceptData(SavedGame savedGame, byte[] data, string error)
        {
            if (string.IsNullOrEmpty(error))
            {
                // With no local entries there is nothing to upload, so the slot is not written and
                // SyncedToCloud stays as it was.
                List<string> localData = StorageModule.GetSynchronizableHashSet();
                if (localData == null || localData.Count == 0)
                {
                    return;
                }
                
                List<string> cloudData = null;
                if (data != null && data.Length > 0)
                {
                    try
                    {
                        // If the existing cloud bytes fail to deserialize, cloudData stays null
                        // and the local list alone overwrites the slot.
                        cloudData = data.ByteArrayToObject<List<string>>();
                    }
                    catch (Exception e)
                    {
                        Debug.LogErrorFormat("SyncToCloud_AcceptData thrown an Exception: {0}", e.Message);

                    }
                }

                byte[] dataToSave = null;
                if (cloudData == null)
                {
                    dataToSave = localData.ObjectToByteArray();
                }
                else
                {
                    // Cloud entries come first, followed by local ones that are not yet present,
                    // so nothing already stored in the cloud is lost.
                    cloudData = cloudData.Union(localData).ToList();
                    dataToSave = cloudData.ObjectToByteArray();
                }
                GameServices.SavedGames.WriteSavedGameData(savedGame, dataToSave , SyncToCloud_WriteCallback);
            }
            else
            {
                Debug.LogError("Reading Cloud Save file failed with error: " + error);
                return;
            }
        }
        void SyncToCloud_WriteCallback(SavedGame updatedSavedGame, string error)
        {
            if (string.IsNullOrEmpty(error))
            {
                // Only a successful write marks storage as synced, which makes later non-forced
                // SyncToCloud calls return early.
                StorageModule.SyncedToCloud = true;
                Debug.Log("Saved game data has been written successfully!");
            }
            else
            {
                Debug.LogError("Writing saved game data failed with error: " + error);
                return;
            }
        }

        public override void ShowLeaderboard(string id = null)
        {
            if(Social.localUser.authenticated)
            {
                // The generic UI opens only when the setting allows it and no id was passed.
                // Otherwise the leaderboard for the given id, or the platform default from
                // settings, is shown directly.
                if (_settings.ShowLeaderboardUI && id == null)
                {
                    Social.ShowLeaderboardUI();
                }
                else
                {
                    PlayGamesPlatform.Instance.ShowLeaderboardUI(id == null ? _settings.DefaultLeaderboardsId : id);
                }
            }
            else
            {
                // While signed out, this authenticates first and on success calls itself again
                // with the same id; a failed sign-in drops the request.
                Authenticate((success) =>
                {
                    if (success)
                    {
                        ShowLeaderboard(id);
                    }
                });
            }
        }

        public override void ReportScore(long score, string leaderboardID = null)
        {
            if(Social.localUser.authenticated)
            {
                // A null leaderboardID falls back to the platform default. The report callback is
                // null, so the outcome is never observed.
                Social.ReportScore(score, leaderboardID == null ? _settings.DefaultLeaderboardsId : leaderboardID, null);
            }
            else
            {
                Authenticate((success) =>
                {
                    if (success)
                    {
                        ReportScore(score, leaderboardID);
                    }
                });
            }
        }
    }
}
