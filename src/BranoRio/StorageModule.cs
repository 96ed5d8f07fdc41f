/*
 * Wraps one ES3File named LocalSave.es3 in a singleton component and exposes static get, set and
 * key checks. Until Initialize has run, these checks log an error and fall back to the default
 * value, false or null. Initialize creates the instance if needed, opens the file once, and sets
 * the cloud-synced flag to true when the file does not have it yet. A list stored under its own
 * key records which keys are synchronizable; adding a new key to it sets the flag to false, which
 * also calls the game services' SyncToCloud. The whole save can also be read or written as raw
 * bytes, and the file is synced when the app gains focus, pauses or quits.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using ES3Internal;

namespace BranoRio
{
    public class StorageModule : MonoSingleton<StorageModule>
    {
        /// <summary>
        /// Key under which the list of synchronizable key names is stored, in the same file as the
        /// data.
        /// </summary>
        private const string SyncHashSet = "SyncHashSet";
        /// <summary>
        /// Key of the flag that SyncedToCloud reads and writes.
        /// </summary>
        private const string CloudSynced = "SyncedToCloud";

        /// <summary>
        /// Null until Initialize runs; every instance method uses it, so the static wrappers check
        /// IsInitialized first.
        /// </summary>
        private ES3File _file;
        private bool _isInitialized = false;

        protected override void Init()
        {
            // Initialize has its own guard too, so running it here after it has already run leaves
            // the open file untouched.
            if (_isInitialized == false)
            {
                Initialize();
            }
        }

        public static void Initialize()
        {
            if(!MonoSingleton<StorageModule>.HasInstance)
            {
                // An instance has to exist before its fields are read below.
                MonoSingleton<StorageModule>.CreateInstance(true);
            }

            if (!MonoSingleton<StorageModule>.Instance._isInitialized)
            {
                MonoSingleton<StorageModule>.Instance._file = new ES3File("LocalSave.es3");
                MonoSingleton<StorageModule>.Instance._isInitialized = true;

                // This runs after _isInitialized is set because SetValue refuses to write before
                // then. On later runs the stored value is kept.
                if(!HasKey(CloudSynced))
                {
                    SetValue(CloudSynced, true);
                }
            }
        }

        public static bool SyncedToCloud
        {
            get { return GetValue(CloudSynced, false); }
            set
            {
                SetValue(CloudSynced, value);

                // Only a change to false triggers the game services call; setting true just stores
                // the flag.
                if (!value)
                {
                    ServiceProvider.GameServices.SyncToCloud(false);
                }
            }
        }

        public static bool IsInitialized
        {
            // HasInstance is tested first, so reading this never touches a missing instance.
            get { return MonoSingleton<StorageModule>.HasInstance && MonoSingleton<StorageModule>.Instance._isInitialized; }
        }

        /// <summary>
        /// Get also returns defaultValue for an absent key, so callers get defaultValue both before
        /// initialization and for missing keys.
        /// </summary>
        public static T GetValue<T>(string key, T defaultValue)
        {
            if (StorageModule.IsInitialized)
            {
                return MonoSingleton<StorageModule>.Instance.Get<T>(key, defaultValue);
            }
            else
            {
                Debug.LogError("StorageModule->GetValue<T>: StorageModule is not initialized, make sure you initialize it before calling to it's functions!");
            }

            return defaultValue;
        }

        public static bool HasKey(string key)
        {
            if (StorageModule.IsInitialized)
            {
                return MonoSingleton<StorageModule>.Instance.HasKeyPrivate(key);
            }
            else
            {
                Debug.LogError("StorageModule->HasKey: StorageModule is not initialized, make sure you initialize it before calling to it's functions!");
            }

            return false;
        }

        public static void SetValue<T>(string key, T value)
        {
            if (StorageModule.IsInitialized)
            {
                MonoSingleton<StorageModule>.Instance.Set<T>(key, value);
            }
            else
            {
                Debug.LogError("StorageModule->SetValue: StorageModule is not initialized, make sure you initialize it before calling to it's functions!");
            }
        }

        public static void SetSynchronizableKey(string key)
        {
            if (StorageModule.IsInitialized)
            {
                MonoSingleton<StorageModule>.Instance.SetSynchronizable(key);
            }
            else
            {
                Debug.LogError("StorageModule->SetSynchronizableKey: StorageModule is not initialized, make sure you initialize it before calling to it's functions!");
            }
        }

        public static bool HasSynchronizableKey(string key)
        {
            if (StorageModule.IsInitialized)
            {
                return MonoSingleton<StorageModule>.Instance.HasSynchronizable(key);
            }
            else
            {
                Debug.LogError("StorageModule->HasSynchronizableKey: StorageModule is not initialized, make sure you initialize it before calling to it's functions!");
            }

            return false;
        }

        public static List<string> GetSynchronizableHashSet()
        {
            if (StorageModule.IsInitialized)
            {
                // Checking first avoids the log message that Get writes for a missing key.
                if (MonoSingleton<StorageModule>.Instance.HasKeyPrivate(SyncHashSet))
                {
                    return MonoSingleton<StorageModule>.Instance.Get<List<string>>(SyncHashSet, null);
                }
            }
            else
            {
                Debug.LogError("GetSynchronizableHashSet: StorageModule is not initialized, make sure you initialize it before calling to it's functions!");
                return null;
            }

            // Null also means no key has ever been marked synchronizable, so callers must check
            // for null.
            return null;
        }

        /// <summary>
        /// Replaces the whole list and, unlike SetSynchronizableKey, leaves SyncedToCloud
        /// unchanged.
        /// </summary>
        public static void SetSynchronizableHashSet(List<string> newSet)
        {
            if (StorageModule.IsInitialized)
            {
                SetValue(SyncHashSet, newSet);
            }
            else
            {
                Debug.LogError("SetSynchronizableHashSet: StorageModule is not initialized, make sure you initialize it before calling to it's functions!");
            }
        }

        /// <summary>
        /// Reads the entire file as one byte array instead of by key; WriteBytesToSave passes such
        /// an array back.
        /// </summary>
        public static byte[] ReadSaveAsBytes()
        {
            if(StorageModule.IsInitialized)
            {
                return MonoSingleton<StorageModule>.Instance._file.LoadRawBytes();
            }
            else
            {
                Debug.LogError("StorageModule->ReadSaveAsBytes: StorageModule is not initialized, make sure you initialize it before calling to it's functions!");
            }

            return null;
        }

        public static void WriteBytesToSave(byte[] data)
        {
            if (StorageModule.IsInitialized)
            {
                MonoSingleton<StorageModule>.Instance._file.SaveRaw(data);
            }
            else
            {
                Debug.LogError("StorageModule->WriteBytesToSave: StorageModule is not initialized, make sure you initialize it before calling to it's functions!");
            }
        }

        /// <summary>
        /// Goes through the static HasKey, which checks IsInitialized again, before loading; a
        /// missing key is logged at normal level and yields defaultValue.
        /// </summary>
        T Get<T>(string key, T defaultValue)
        {
            if (HasKey(key))
            {
                return _file.Load<T>(key, defaultValue);
            }
            else
            {
                Debug.Log("StorageModule: Key \"" + key + "\" not exists");
            }

            return defaultValue;
        }

        /// <summary>
        /// Adds key to the stored list at most once and sets SyncedToCloud to false only when the
        /// list changes. Example: with list [a], calling it with b stores [a, b] and clears the
        /// flag; calling it with a changes nothing.
        /// </summary>
        private void SetSynchronizable(string key)
        {
            List<string> currentSyncHashSet;

            if (!HasKeyPrivate(SyncHashSet))
            {
                currentSyncHashSet = new List<string>() { key };

                SetValue(SyncHashSet, currentSyncHashSet);

                SyncedToCloud = false;

                return;
            }

            // The list is stored as a single value, so it is read in full, changed and written
            // back in full.
            currentSyncHashSet = GetValue<List<string>>(SyncHashSet, null);

            if (currentSyncHashSet.Contains(key))
            {
                return;
            }
            else
            {
                currentSyncHashSet.Add(key);

                SetValue(SyncHashSet, currentSyncHashSet);

                SyncedToCloud = false;
            }
        }

        /// <summary>
        /// With no stored list, no key counts as synchronizable.
        /// </summary>
        bool HasSynchronizable(string key)
        {
            if (HasKeyPrivate(SyncHashSet))
            {
                if (GetValue<List<string>>(SyncHashSet, null).Contains(key))
                {
                    return true;
                }
            }

            return false;
        }

        void Sync()
        {
            // ES3File keeps Save calls in memory; this writes them to storage.
            _file.Sync();
        }

        void Set<T>(string key, T value)
        {
            _file.Save(key, value);
        }

        bool HasKeyPrivate(string key)
        {
            return _file.KeyExists(key);
        }

        void OnApplicationFocus(bool hasFocus)
        {
            // Syncs when the app regains focus, not when it loses focus.
            if (hasFocus)
                Sync();
        }

        void OnApplicationPause(bool pauseStatus)
        {
            // Syncs on entering pause, not on resume.
            if (pauseStatus)
                Sync();
        }

        void OnApplicationQuit()
        {
            Sync();
        }
    }
}
