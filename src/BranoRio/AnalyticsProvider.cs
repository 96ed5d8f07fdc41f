/*
 * Sends analytics events to Firebase and Unity Analytics, and optionally to Tenjin, and reports
 * store purchases to Tenjin. Tenjin is connected only while internet is reported available, which
 * is checked at Init, on each connectivity change and on resume from pause. Until then _tenjin
 * stays null, and Tenjin sends from SendEvent are skipped. Each connect also requests a deep link,
 * whose fields are copied into Firebase user properties.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;

namespace BranoRio
{
    public class AnalyticsProvider : BaseAnalyticsProvider
    {
        [SerializeField] private AnalyticsSettings _settings;

        private BaseTenjin _tenjin;

        public override void Init()
        {
            InternetChecker.InternetAvailabilityChanged += ActivateTenjin;
            ActivateTenjin(InternetChecker.InternetAvailable);
        }

        void OnApplicationPause(bool paused)
        {
            if (!paused)
            {
                ActivateTenjin(InternetChecker.InternetAvailable);
            }
        }

        private void ActivateTenjin(bool hasInternet)
        {
            if (hasInternet)
            {
                _tenjin = Tenjin.getInstance(_settings.TenjinApiKey);
                _tenjin.Connect();
                _tenjin.GetDeeplink(HandleTenjinDeepLink);
            }
        }

        /// <summary>
        /// Strips spaces and adds a one-entry payload only for a non-empty key and non-null value.
        /// The other overload therefore always gets a dictionary, empty if nothing was added.
        /// </summary>
        public override void SendEvent(string name, string payloadKey, object payloadValue, bool sendToTenjin = false)
        {
            name = name.Replace(" ", string.Empty);
            var payload = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(payloadKey) && payloadValue != null) payload.Add(payloadKey, payloadValue);

            if (name.Contains(" "))
            {
                Debug.LogError("Event should be without spaces");
                return;
            }

            SendEvent(name, payload, sendToTenjin);
        }

        public override void SendEvent(string name, Dictionary<string, object> payload = null, bool sendToTenjin = false)
        {
            name = name.Replace(" ", string.Empty);

            Debug.Log("Analytics: Log: {0} " + name);

            if (payload == null)
            {
                Firebase.Analytics.FirebaseAnalytics.LogEvent(name);
                Analytics.CustomEvent(name);
                if (sendToTenjin && _tenjin != null) _tenjin.SendEvent(name);
            }
            else
            {
                // Firebase gets each value converted with ToString, while Unity Analytics receives
                // the original objects.
                var firebasePayload = new Firebase.Analytics.Parameter[payload.Count];
                var it = 0;
                foreach (KeyValuePair<string, object> valuePair in payload)
                {
                    firebasePayload[it] =
                        new Firebase.Analytics.Parameter(valuePair.Key, valuePair.Value.ToString());
                    it++;
                }
                Firebase.Analytics.FirebaseAnalytics.LogEvent(name, firebasePayload);

                Analytics.CustomEvent(name, payload);
                // Tenjin gets only the values joined by commas, with keys dropped. For example,
                // {level: 3, mode: hard} becomes "3,hard" in the dictionary's enumeration order.
                if (sendToTenjin && _tenjin != null) _tenjin.SendEvent(name, string.Join(",", payload.Values));
            }
        }

        /// <summary>
        /// Copies up to three known deep-link keys into Firebase user properties with a tenjin_
        /// prefix; absent keys are left unset.
        /// </summary>
        private void HandleTenjinDeepLink(Dictionary<string, string> data)
        {
            if (data.ContainsKey("ad_network"))
                SetUserProperty("tenjin_ad_network", data["ad_network"]);

            if (data.ContainsKey("campaign_id"))
                SetUserProperty("tenjin_campaign_id", data["campaign_id"]);

            if (data.ContainsKey("is_first_session"))
                SetUserProperty("tenjin_is_first_session", data["is_first_session"]);
        }

        private static void SetUserProperty(string key, string value)
        {
            Firebase.Analytics.FirebaseAnalytics.SetUserProperty(key, value);
        }

        /// <summary>
        /// The receipt is JSON whose Payload field is itself a JSON string holding json and
        /// signature. These go to Tenjin as one Android purchase at the localized price. A null
        /// outer decode returns silently, and any exception, including from the Tenjin call, is
        /// caught and logged with the product id.
        /// </summary>
        public void LogPurchase(Product product)
        {
            try
            {
                var ProductCurrencyCode = product.metadata.isoCurrencyCode;
                var TransactionReceiptJsonDecoded =
                    (Dictionary<string, object>) MiniJson.JsonDecode(product.receipt);
                if (TransactionReceiptJsonDecoded == null)
                    return;
                var TransactionPayloadJsonString = (string) TransactionReceiptJsonDecoded["Payload"];
                
                

                string ProductId = product.definition.id;
                double ProductPriceDouble = (double) product.metadata.localizedPrice;
                Dictionary<string, object> TransactionPayloadJsonDecoded =
                    (Dictionary<string, object>) MiniJson.JsonDecode(TransactionPayloadJsonString);
                var Receipt = (string) TransactionPayloadJsonDecoded["json"];
                var Signature = (string) TransactionPayloadJsonDecoded["signature"];
                LogTenjinAndroidPurchase(ProductId, ProductCurrencyCode, 1, ProductPriceDouble, Receipt, Signature);
            }
            catch
            {
                Debug.LogError("LogPurchase Exception" + product.definition.id, this);
            }
        }

        private void LogTenjinAndroidPurchase(string ProductId, string CurrencyCode, int Quantity,
            double UnitPrice,
            string Receipt, string Signature)
        {
                
            _tenjin.Transaction(ProductId, CurrencyCode, Quantity, UnitPrice, null, Receipt, Signature);
        }

        /// <summary>
        /// Unlike the Android variant, this passes a transaction id and a receipt with no
        /// signature.
        /// </summary>
        private void LogTenjinIOSPurchase(string ProductId, string CurrencyCode, int Quantity, double UnitPrice,
            string TransactionId, string Receipt)
        {
            _tenjin.Transaction(ProductId, CurrencyCode, Quantity, UnitPrice, TransactionId, Receipt, null);
        }
    }
}
