// Stand-in for Unity IAP: no store here. Initialize hands the listener the builder's products,
// none owned. The store answers unpaid: InitiatePurchase ends in OnPurchaseFailed. Only a
// test's own call (CompletePurchase, SetPrice) completes a purchase or gives a product a price.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace UnityEngine.Purchasing
{
    public enum PurchaseType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        PaymentDeclined,
        UserCancelled
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        /// <summary>
        /// The module is ignored. Unity IAP uses it to pick the store.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, PurchaseType type)
        {
            products.Add(new ProductDefinition { id = id, type = type });
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id;
        public PurchaseType type;
    }

    public class ProductMetadata
    {
        public decimal localizedPrice;
        public string localizedPriceString = "";
        public string isoCurrencyCode = "";
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        public string receipt { get; internal set; }
        public bool hasReceipt => !string.IsNullOrEmpty(receipt);
        /// <summary>
        /// This is always true here. In Unity IAP it depends on whether the store offers the
        /// product.
        /// </summary>
        public bool availableToPurchase => true;
    }

    public class ProductCollection
    {
        internal readonly List<Product> list = new List<Product>();
        public Product[] all => list.ToArray();
        public Product WithID(string id) => list.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public static class UnityPurchasing
    {
        private static StoreController _store;
        // The store account's receipts outlive the app, as after a reinstall.
        private static readonly Dictionary<string, string> receipts = new Dictionary<string, string>();

        internal static void Reset()
        {
            _store = null;
            receipts.Clear();
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            _store = new StoreController { listener = listener };
            foreach (var definition in builder.products)
                _store.products.list.Add(new Product { definition = definition, receipt = receipts.GetValueOrDefault(definition.id) });
            // OnInitialized runs within this call and OnInitializeFailed is never called. Unity
            // IAP calls one of them later, once the store answers.
            listener.OnInitialized(_store, _store);
        }

        /// <summary>For tests only: the store reports this product as paid for.</summary>
        public static PurchaseProcessingResult CompletePurchase(string productId)
        {
            var product = _store.products.WithID(productId);
            var payload = JsonSerializer.Serialize(new Dictionary<string, string>
            {
                ["json"] = JsonSerializer.Serialize(new { productId, purchaseToken = Guid.NewGuid().ToString("N") }),
                ["signature"] = Convert.ToBase64String(Guid.NewGuid().ToByteArray())
            });
            product.receipt = JsonSerializer.Serialize(new Dictionary<string, string>
            {
                ["Store"] = "GooglePlay",
                ["TransactionID"] = Guid.NewGuid().ToString("N"),
                ["Payload"] = payload
            });
            receipts[productId] = product.receipt;
            return _store.listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
        }

        /// <summary>For tests only: the store gives the product a price.</summary>
        public static void SetPrice(string productId, decimal price, string currencyCode)
        {
            var metadata = _store.products.WithID(productId).metadata;
            metadata.localizedPrice = price;
            // As a store shows it: the sign and separators of a country that pays in that currency.
            var culture = CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                .FirstOrDefault(c => new RegionInfo(c.Name).ISOCurrencySymbol == currencyCode) ?? CultureInfo.InvariantCulture;
            metadata.localizedPriceString = price.ToString("C", culture);
            metadata.isoCurrencyCode = currencyCode;
        }

        /// <summary>For tests only: the confirmations the store has had.</summary>
        public static IReadOnlyList<string> Confirmed => _store.confirmed;

        private class StoreController : IStoreController, IExtensionProvider, IAppleExtensions
        {
            internal IStoreListener listener;
            internal readonly List<string> confirmed = new List<string>();
            public ProductCollection products { get; } = new ProductCollection();

            public void InitiatePurchase(Product product) => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            public void ConfirmPendingPurchase(Product product) => confirmed.Add(product.definition.id);
            public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;
            /// <summary>
            /// The callback gets true at once without asking any store. On Apple the real call asks
            /// the App Store to restore past purchases.
            /// </summary>
            public void RestoreTransactions(Action<bool> callback) => callback(true);
        }
    }

    /// <summary>JSON text to Dictionary&lt;string, object&gt;, List&lt;object&gt;, string, double, bool or null.</summary>
    public static class MiniJson
    {
        public static object JsonDecode(string json)
        {
            try
            {
                return Convert(JsonDocument.Parse(json).RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value));
                case JsonValueKind.Array: return e.EnumerateArray().Select(Convert).ToList();
                case JsonValueKind.String: return e.GetString();
                // Every number comes back as double here, whole numbers too. Unity IAP's MiniJson
                // gives long for a number without a decimal point.
                case JsonValueKind.Number: return e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
