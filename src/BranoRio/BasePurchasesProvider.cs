using System;
using UnityEngine;

namespace BranoRio
{
    /// <summary>
    /// Base class for purchase providers. Log-only defaults; PurchasesProvider talks to the store.
    /// </summary>
    public class BasePurchasesProvider : MonoBehaviour
    {
        public event Action InitializeComplete;
        /// <summary>
        /// Asked for each completed purchase; a subscriber returns true when it has handled the
        /// product, which confirms the purchase.
        /// </summary>
        public event Func<string, bool> PurchaseFinish;
        public event Action<string> PurchaseReactivated;

        protected bool _initializationFinished;

        public bool InitializationFinished { get { return _initializationFinished; } }

        public virtual void Init()
        {
        }

        public virtual bool HasProduct(string productId)
        {
            return false;
        }

        public virtual void Buy(string productId)
        {
            Debug.LogFormat("<color=yellow>Buy " + productId + " Stub</color>" + this.name);
        }

        public virtual void Restore()
        {
            Debug.LogFormat("<color=yellow>Restore Stub</color>" + this.name);
        }

        public virtual double GetPrice(string productId)
        {
            return -1;
        }

        public virtual string GetPriceDisplay(string productId)
        {
            return "";
        }

        protected void InvokeInitializeComplete()
        {
            InitializeComplete?.Invoke();
        }

        protected void InvokePurchaseReactivated(string productId)
        {
            PurchaseReactivated?.Invoke(productId);
        }

        /// <summary>
        /// The PurchaseFinish subscribers; empty when there are none.
        /// </summary>
        protected Delegate[] GetInvocationList()
        {
            return PurchaseFinish == null ? new Delegate[0] : PurchaseFinish.GetInvocationList();
        }
    }
}
