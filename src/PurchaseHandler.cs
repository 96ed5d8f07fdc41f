/*
 * Connects the game to the platform purchase service and keeps at most one pending result
 * callback. BuyProduct first calls any earlier callback with null and drops it, then stores the
 * new one and starts the purchase. When the service reports a finished purchase, the stored
 * callback gets the product id and is cleared, so each callback fires only once.
 */
using UnityEngine.Purchasing;

public class PurchaseHandler : UnityEngine.MonoBehaviour
{
    #region Init
    /// <summary>
    /// Holds the callback of the purchase now in progress, or null when no purchase is waiting.
    /// </summary>
    private event DelegateOfPurchase OnDelegateOfPurchase;

    void Start()
    {
        BranoRio.ServiceProvider.Purchases.InitializeComplete += OnInitializeComplete;
        BranoRio.ServiceProvider.Purchases.PurchaseFinish += OnPurchaseFinish;
    }

    private void OnInitializeComplete()
    {
    }

    private bool OnPurchaseFinish(string argProductId)
    {
        if (OnDelegateOfPurchase != null)
        {
            OnDelegateOfPurchase(argProductId);
            OnDelegateOfPurchase = null;
        }
        // Reports true to the service whether or not a callback was waiting.
        return true;
    }
    #endregion

    // Custom function 
    internal void BuyProduct(string argProduct, DelegateOfPurchase argCallback)
    {

        if (OnDelegateOfPurchase != null)
        {
            // A caller replaced by a new purchase gets null, so its wait still ends.
            OnDelegateOfPurchase(null);
            OnDelegateOfPurchase = null;
        }

        OnDelegateOfPurchase += argCallback;

        BranoRio.ServiceProvider.Purchases.Buy(argProduct);
    }
}
