public class AdsHandler : UnityEngine.MonoBehaviour
{
    #region Init
    private event DelegateOfPurchase OnDelegateOfReward;

    void Start()
    {
        BranoRio.ServiceProvider.Ads.RVRewardReceived += OnRewardReceived;
    }

    private void OnRewardReceived(string argPlacement)
    {
        if (OnDelegateOfReward != null)
        {
            OnDelegateOfReward(argPlacement);
            // Cleared after the call, so each callback runs at most once.
            OnDelegateOfReward = null;
        }
    }
    #endregion

    internal void ShowRewardedVideo(string argPlacement, DelegateOfPurchase argCallback)
    {
        // A callback still waiting from an earlier video is called with null before it is
        // replaced, so at most one callback is ever pending.
        if (OnDelegateOfReward != null)
        {
            OnDelegateOfReward(null);
            OnDelegateOfReward = null;
        }

        OnDelegateOfReward += argCallback;

        BranoRio.ServiceProvider.Ads.ShowRV(argPlacement);
    }
}
