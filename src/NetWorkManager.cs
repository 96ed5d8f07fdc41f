using UnityEngine;

/// <summary>
/// Called with the product ID or placement name on success, or with null when a newer request
/// replaces a pending one.
/// </summary>
public delegate void DelegateOfPurchase(string argResult);

public class NetWorkManager : MonoBehaviour
{
    public AdsHandler adsHandler;
    public PurchaseHandler purchaseHandler;
}
