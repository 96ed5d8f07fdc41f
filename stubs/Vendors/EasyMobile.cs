// Stand-in for EasyMobile's saved-game clients: no Google cloud here. The Android client keeps
// each saved game's bytes by name in memory, in place of the cloud; the unsupported client
// answers every call with its message as the error.
using System;
using System.Collections.Generic;

namespace EasyMobile
{
    public class SavedGame
    {
        public string Name { get; }
        internal SavedGame(string name) => Name = name;
    }
}

namespace EasyMobile.Internal.GameServices
{
    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string name, Action<SavedGame, string> callback);
        void ReadSavedGameData(SavedGame savedGame, Action<SavedGame, byte[], string> callback);
        void WriteSavedGameData(SavedGame savedGame, byte[] data, Action<SavedGame, string> callback);
    }

    public class AndroidSavedGameClient : ISavedGameClient
    {
        /// <summary>The cloud's slots, by name.</summary>
        public static readonly Dictionary<string, byte[]> cloud = new Dictionary<string, byte[]>();

        public void OpenWithAutomaticConflictResolution(string name, Action<SavedGame, string> callback) =>
            callback(new SavedGame(name), null);

        public void ReadSavedGameData(SavedGame savedGame, Action<SavedGame, byte[], string> callback) =>
            callback(savedGame, cloud.TryGetValue(savedGame.Name, out var data) ? data : new byte[0], null);

        public void WriteSavedGameData(SavedGame savedGame, byte[] data, Action<SavedGame, string> callback)
        {
            cloud[savedGame.Name] = data;
            callback(savedGame, null);
        }
    }

    public class UnsupportedSavedGameClient : ISavedGameClient
    {
        private readonly string _message;

        public UnsupportedSavedGameClient(string message) => _message = message;

        public void OpenWithAutomaticConflictResolution(string name, Action<SavedGame, string> callback) => callback(null, _message);
        public void ReadSavedGameData(SavedGame savedGame, Action<SavedGame, byte[], string> callback) => callback(savedGame, null, _message);
        public void WriteSavedGameData(SavedGame savedGame, byte[] data, Action<SavedGame, string> callback) => callback(savedGame, _message);
    }
}

namespace EasyMobile.Internal.GameServices.iOS
{
    /// <summary>The iOS client has no place on Android; the namespace is named by a using.</summary>
    internal static class iOSSavedGameClient
    {
    }
}
