using UnityEngine;
using EasyMobile.Internal.GameServices;
using EasyMobile.Internal.GameServices.iOS;
using BranoRio;

namespace EasyMobile
{
    public class GameServices
    {

        private static ISavedGameClient sSavedGameClient;
        public static ISavedGameClient SavedGames
        {
            get
            {
                if (sSavedGameClient == null)
                    sSavedGameClient = GetSavedGameClient();

                return sSavedGameClient;
            }
        }

        private static ISavedGameClient GetSavedGameClient()
        {

#if UNITY_ANDROID
            if (ServiceProvider.GameServices.CloudSaveEnabled)
            {
                return new AndroidSavedGameClient();
            }
#endif

            return new UnsupportedSavedGameClient("Please enable Saved Game feature in the Game Services module settings first.");
        }
    }
}
