/*
 * Builds the default key/value pairs that RemoteConfigProvider hands to Firebase, on first use of
 * Parameters. All values are strings, and later reads return the same dictionary instance.
 */
using System.Collections.Generic;

namespace BranoRio
{
    public class RemoteConfigSettings
    {
        private Dictionary<string, object> _parametersDictionary;

        private void InitParametersDictionary()
        {
            _parametersDictionary = new Dictionary<string, object>
            {
               {"InterstitialPattern", "0;2"},
               {"_minInterDelay", "30" },
               {"PromoPattern", "default"},
               {"PromoChangeTimer", "60" },
               {"ConfigPromoURL", "https://promo-config.example/config.json"}
            };
        }

        public Dictionary<string, object> Parameters
        {
            get
            {
                if(_parametersDictionary == null)
                {
                    InitParametersDictionary();
                }
                return _parametersDictionary;
            }
        }
    }

    
}
