/*
 * Handles in-app purchases with Unity IAP. Init registers each product from PurchasesSettings and
 * starts store initialization with this object as the listener. Once the store is ready, products
 * that already have receipts are announced again and recorded in StorageModule, which HasProduct
 * consults instead of the store. Each new purchase is offered to the delegates from
 * GetInvocationList. If one accepts it, the purchase is recorded and completed; otherwise it stays
 * pending while a coroutine retries every five seconds until a delegate accepts it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace BranoRio
{
    public class PurchasesProvider : BasePurchasesProvider, IStoreListener
    {
        private PurchasesSettings _settings;
        private IStoreController _storeController;
        private IExtensionProvider _storeProvider;
        
        /// <summary>
        /// Non-null while the retry coroutine runs, so only one coroutine is started however many
        /// purchases go pending.
        /// </summary>
        private Coroutine _unhandledPurchaseCoroutine = null;
        /// <summary>
        /// Purchases returned as Pending that still wait for a delegate to accept them and for
        /// ConfirmPendingPurchase.
        /// </summary>
        private List<Product> _unhandledPurchases = new List<Product>();
        
        public override void Init()
        {
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            _settings = new PurchasesSettings();
            for (int i = 0; i < _settings.Products.Length; i++)
            {
                builder.AddProduct(_settings.Products[i].Id, _settings.Products[i].Type);
            }

            UnityPurchasing.Initialize(this, builder);
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            _storeController = controller;
            _storeProvider = extensions;
            
            // Subscribers hear that initialization is complete before the receipt scan, so
            // reactivation events arrive afterwards; _initializationFinished is set last.
            InvokeInitializeComplete();
            CheckForBoughtProducts();
            _initializationFinished = true;
        }


        /// <summary>
        /// Если подтвержденый продукт был обнаружен - продублировать информацию в StorageModule и вызвать соответсвующие события
        /// </summary>
        private void CheckForBoughtProducts()
        {
            foreach (var item in _storeController.products.all)
            {
                if (item.hasReceipt)
                {
                    InvokePurchaseReactivated(item.definition.id);
                    // HasProduct tests only whether this key exists, so storing 1 under the
                    // product id is what marks it as owned.
                    StorageModule.SetValue<int>(item.definition.id, 1);
                }
            }
        }

        public override bool HasProduct(string productId)
        {
            // Ownership rests only on StorageModule, so this answers even before the store has
            // initialized.
            if (StorageModule.HasKey(productId))
            {
                return true;
            }
            return false;
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.LogError(string.Format("IAP: OnInitializeFailed, reason: {0}", error.ToString()));
        }

        private bool IsStoreInit()
        {
            return _storeController != null && _storeProvider != null;
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            bool confirmPending = false;
            // Every delegate is called, even after one has returned true; a single true is enough
            // to mark the purchase as handled.
            foreach (Func<string, bool> del in GetInvocationList())
            {
                if(del.Invoke(args.purchasedProduct.definition.id))
                {
                    confirmPending = true;
                }
            }

            if(confirmPending)
            {
                StorageModule.SetValue<int>(args.purchasedProduct.definition.id, 1);
                var analytics = ServiceProvider.Analytics as AnalyticsProvider;
                if(analytics != null)
	            {
		            analytics.LogPurchase(args.purchasedProduct);
	            }
                // Complete finishes the transaction now. Pending below keeps it open so the
                // coroutine can confirm it later.
                return PurchaseProcessingResult.Complete;
            }else
            {
                _unhandledPurchases.Add(args.purchasedProduct);
                if (_unhandledPurchaseCoroutine == null)
                {
                    _unhandledPurchaseCoroutine = StartCoroutine(UnhandledPurchasesProcessor());
                }

                return PurchaseProcessingResult.Pending;
            }
        }

        IEnumerator UnhandledPurchasesProcessor()
        {
            while (_unhandledPurchases.Count > 0)
            {
                // Waits five seconds before every pass, the first included, and the loop ends only
                // after every queued product has been accepted.
                yield return new WaitForSeconds(5);
                // Iterates backwards so that RemoveAt(i) does not shift entries that have not been
                // visited yet.
                for (int i = _unhandledPurchases.Count - 1; i >= 0; i--)
                {
                    bool confirmPending = false;
                    foreach (Func<string, bool> del in GetInvocationList())
                    {
                        if(del.Invoke(_unhandledPurchases[i].definition.id))
                        {
                            StorageModule.SetValue<int>(_unhandledPurchases[i].definition.id, 1);
                            confirmPending = true;
                        }
                    }
                    if(confirmPending)
                    {
                        // Closes the transaction that ProcessPurchase left Pending.
                        _storeController.ConfirmPendingPurchase(_unhandledPurchases[i]);
                        var analytics = ServiceProvider.Analytics as AnalyticsProvider;
                        if(analytics != null)
                        {
                            analytics.LogPurchase(_unhandledPurchases[i]);
                        }
                        _unhandledPurchases.RemoveAt(i);
                    }
                } 
            }
            // Cleared so that the next unhandled purchase starts a new coroutine.
            _unhandledPurchaseCoroutine = null;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {

        }

        public override void Buy(string productId)
        {
            if (IsStoreInit())
            {
                var product = _storeController.products.WithID(productId);

                // An uninitialized store or an unknown or unavailable product makes Buy return
                // silently, with no callback.
                if (product != null && product.availableToPurchase)
                {
                    _storeController.InitiatePurchase(product);
                }
            }
        }

        public override void Restore()
        {
            if (IsStoreInit())
            {
                // Restore acts only on iPhone and macOS players and ignores the restore result; on
                // other platforms it does nothing.
                if (Application.platform == RuntimePlatform.IPhonePlayer || 
                    Application.platform == RuntimePlatform.OSXPlayer)
                {
                    _storeProvider.GetExtension<IAppleExtensions>().RestoreTransactions((result) =>
                    {
                    });
                }
            }
        }

        public override double GetPrice(string productId)
        {
            if(IsStoreInit() && _storeController.products != null)
            {
                var product = _storeController.products.WithID(productId);
                if(product!= null &&
                   product.availableToPurchase &&
                   product.metadata != null)
                {
                    return (double)product.metadata.localizedPrice;
                }
            }

            // -1 means the store is not initialized, the product is unknown or unavailable, or its
            // metadata is missing. GetPriceDisplay returns an empty string in the same cases.
            return -1;
        }

        public override string GetPriceDisplay(string productId)
        {
            if (IsStoreInit() && _storeController.products != null)
            {
                var product = _storeController.products.WithID(productId);
                if (product != null &&
                   product.availableToPurchase &&
                   product.metadata != null)
                {
                    return product.metadata.localizedPriceString;
                }
            }

            return "";
        }
    }
}
