/*
 * Checks each service reached through ServiceProvider in a started scene: startup order, storage,
 * cloud save, leaderboards, remote config, purchases, analytics and ads. Effects are read back
 * from platform-class state such as UnityPurchasing, the cloud slot bytes, IronSource.Agent and
 * the Debug log lines. The protected members give ServiceRulesTests the no-ads product id, the
 * cloud slot name and a remote-config fetch helper.
 */
using System.Collections.Generic;
using System.Linq;
using BranoRio;
using EasyMobile.Internal.GameServices;
using Firebase.RemoteConfig;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>One test for each service job, through the scene's ServiceProvider.</summary>
public class ServiceJobsTests : GameTest
{
    /// <summary>
    /// The first product listed in a new PurchasesSettings.
    /// </summary>
    protected static readonly string NoAds = new PurchasesSettings().Products[0].Id;
    protected const string Slot = "CloudSaveDefaultSlot";

    /// <summary>
    /// Deserialises the slot's bytes afresh on every read.
    /// </summary>
    protected static List<string> Cloud => AndroidSavedGameClient.cloud[Slot].ByteArrayToObject<List<string>>();

    /// <summary>A remote config fetch that brings these values, as a server would; it ends on a later frame.</summary>
    protected static void Fetch(string pattern, string delay)
    {
        int fetches = 0;
        // The handler stays subscribed after Fetch returns and counts every fetch that completes
        // later.
        ServiceProvider.RemoteConfig.FetchComplete += () => fetches++;
        do
        {
            // A fetch that ends within Init has read the values before they are set: ask again.
            fetches = 0;
            ServiceProvider.RemoteConfig.Init();
        } while (fetches > 0);
        // Set after Init returns, so the fetch still in flight completes with these values.
        FirebaseRemoteConfig.SetDefaults(new Dictionary<string, object> { ["InterstitialPattern"] = pattern, ["_minInterDelay"] = delay });
        // Advances frames until that fetch has reported completion.
        WaitUntil(() => fetches > 0);
    }

    [Fact]
    public void ServiceProviderStartsEveryServiceInOrder()
    {
        StartInLobby();
        Assert.True(StorageModule.IsInitialized);
        Assert.True(Social.localUser.authenticated);
        // Remote config holds its default pattern once startup has finished.
        Assert.Equal("0;2", ServiceProvider.RemoteConfig.GetParameter("InterstitialPattern"));
        Assert.True(ServiceProvider.Purchases.InitializationFinished);
        // Holds the shared log list's lock while searching it.
        lock (Debug.lines)
        {
            // Requires the Tenjin connect line to come before the IronSource init line.
            Assert.True(Debug.lines.FindIndex(l => l.StartsWith("Tenjin: connect")) < Debug.lines.FindIndex(l => l.StartsWith("IronSource: init")));
            Assert.DoesNotContain(Debug.lines, l => l.StartsWith("Error") || l.StartsWith("Exception"));
        }
    }

    [Fact]
    public void StorageKeepsValuesAndKeysAndSyncsToItsFileOnPauseFocusAndQuit()
    {
        StartInLobby();
        StorageModule.SetValue("coins", 40);
        Assert.True(StorageModule.HasKey("coins"));
        Assert.Equal(40, StorageModule.GetValue("coins", 0));
        Assert.Equal(7, StorageModule.GetValue("missing", 7));
        StorageModule.SetSynchronizableKey("coins");
        Assert.True(StorageModule.HasSynchronizableKey("coins"));
        Assert.Equal(new[] { "coins" }, StorageModule.GetSynchronizableHashSet());

        // Pausing with false writes nothing. Pausing with true writes the file, and focus writes
        // it again with the new value.
        Engine.SendToAll("OnApplicationPause", false);
        Assert.Empty(StorageModule.ReadSaveAsBytes());
        Engine.SendToAll("OnApplicationPause", true);
        var saved = StorageModule.ReadSaveAsBytes();
        StorageModule.SetValue("coins", 90);
        Engine.SendToAll("OnApplicationFocus", true);
        Assert.NotEqual(saved, StorageModule.ReadSaveAsBytes());
        // Loading the earlier bytes brings back 40, and the save on quit keeps 60.
        StorageModule.WriteBytesToSave(saved);
        Assert.Equal(40, StorageModule.GetValue("coins", 0));
        StorageModule.SetValue("coins", 60);
        Engine.SendToAll("OnApplicationQuit");
        StorageModule.WriteBytesToSave(StorageModule.ReadSaveAsBytes());
        Assert.Equal(60, StorageModule.GetValue("coins", 0));
    }

    [Fact]
    public void CloudSaveUploadsNewSynchronizableKeysAndMergesTheSlotBack()
    {
        StartInLobby();
        // Marking a key synchronizable uploads the set at once.
        StorageModule.SetSynchronizableKey("a");
        Assert.Equal(new[] { "a" }, Cloud);
        Assert.True(StorageModule.SyncedToCloud);
        AndroidSavedGameClient.cloud[Slot] = new List<string> { "b", "a", "c" }.ObjectToByteArray();
        // The slot's b,a,c merges into the local set, which lists a,b,c.
        ServiceProvider.GameServices.SyncFromCloud();
        Assert.Equal(new[] { "a", "b", "c" }, StorageModule.GetSynchronizableHashSet());
    }

    [Fact]
    public void LeaderboardsShowAndKeepTheBestReportedScore()
    {
        StartInLobby();
        ServiceProvider.GameServices.ShowLeaderboard();
        Assert.True(Logged("Play Games: leaderboard placeholder-leaderboard-id"));
        ServiceProvider.GameServices.ReportScore(120);
        // A lower later report does not replace the best score of 120.
        ServiceProvider.GameServices.ReportScore(80);
        Assert.Equal(120, PlayGamesPlatform.Instance.BestScore("placeholder-leaderboard-id"));
    }

    [Fact]
    public void RemoteConfigKeepsItsDefaultsWhenTheFetchFailsAndReportsTheFetch()
    {
        StartInLobby();
        int fetches = 0;
        ServiceProvider.RemoteConfig.FetchComplete += () => fetches++;
        ServiceProvider.RemoteConfig.Init();
        WaitUntil(() => fetches > 0);
        // With no server, the fetch fails and the default delay of "30" stays.
        Assert.Equal(LastFetchStatus.Failure, FirebaseRemoteConfig.Info.LastFetchStatus);
        Assert.Equal("30", ServiceProvider.RemoteConfig.GetParameter("_minInterDelay"));

        // The ads take their pacing from each fetch, also a pattern shorter than the one in use.
        Fetch("0;1;1", "0");
        Assert.True(ServiceProvider.Ads.ShowInter());
        Step();
        Assert.False(ServiceProvider.Ads.ShowInter());
        Step();
        Assert.True(ServiceProvider.Ads.ShowInter());
        // Under "0;5", after a rewarded video, five requests are refused and the sixth is shown.
        Fetch("0;5", "0");
        Game.netWorkManager.adsHandler.ShowRewardedVideo("extra", result => { });
        Step();
        for (int skip = 0; skip < 5; skip++) Assert.False(ServiceProvider.Ads.ShowInter());
        Assert.True(ServiceProvider.Ads.ShowInter());
    }

    [Fact]
    public void APurchaseTheStoreCompletesIsConfirmedAndOwned()
    {
        StartInLobby();
        string bought = "none";
        // The callback does not run until the store completes the purchase.
        Game.netWorkManager.purchaseHandler.BuyProduct(NoAds, id => bought = id);
        Assert.False(ServiceProvider.Purchases.HasProduct(NoAds));
        Assert.Equal("none", bought);
        // The display price is empty until the store has a price, then it is formatted from amount
        // and currency.
        Assert.Equal("", ServiceProvider.Purchases.GetPriceDisplay(NoAds));
        UnityPurchasing.SetPrice(NoAds, 1.99m, "USD");
        Assert.Equal((1.99, "$1.99"), (ServiceProvider.Purchases.GetPrice(NoAds), ServiceProvider.Purchases.GetPriceDisplay(NoAds)));

        Assert.Equal(PurchaseProcessingResult.Complete, UnityPurchasing.CompletePurchase(NoAds));
        Assert.Equal(NoAds, bought);
        Assert.True(ServiceProvider.Purchases.HasProduct(NoAds));
        // Restore activates no-ads from the owned product.
        ServiceProvider.Purchases.Restore();
        Assert.True(ServiceProvider.Ads.NoAdsActivated);
    }

    [Fact]
    public void EventsGoToFirebaseUnityAnalyticsAndTenjin()
    {
        StartInLobby();
        // The event name loses its space. Events with a parameter reach all three analytics
        // services; a plain event is not sent to Tenjin.
        ServiceProvider.Analytics.SendEvent("level won", "level", 3, true);
        Assert.True(Logged("Firebase Analytics: levelwon level=3"));
        Assert.True(Logged("Unity Analytics: levelwon [level, 3]"));
        Assert.True(Logged("Tenjin: event levelwon 3"));
        ServiceProvider.Analytics.SendEvent("opened");
        Assert.True(Logged("Firebase Analytics: opened "));
        Assert.False(Logged("Tenjin: event opened"));
        Assert.False(Logged("user property"));

        UnityPurchasing.SetPrice(NoAds, 2.49m, "EUR");
        UnityPurchasing.CompletePurchase(NoAds);
        // A completed purchase is logged to Tenjin with its price and currency.
        Assert.True(Logged("Tenjin: transaction " + NoAds + " 1 x 2.49 EUR"));
    }

    [Fact]
    public void BannerShowsAndHidesInterstitialsArePacedAndVideosReward()
    {
        StartInLobby();
        ServiceProvider.Ads.ShowBanner();
        Assert.True(IronSource.Agent.bannerVisible);
        ServiceProvider.Ads.HideBanner();
        Assert.False(IronSource.Agent.bannerVisible);

        // Showing an interstitial leaves Time.timeScale at 1, and a second request at once is
        // refused.
        Assert.True(ServiceProvider.Ads.ShowInter());
        Assert.Equal(1f, Time.timeScale);
        Assert.False(ServiceProvider.Ads.ShowInter());

        string reward = null;
        int closed = 0;
        ServiceProvider.Ads.RVClosed += () => closed++;
        Game.netWorkManager.adsHandler.ShowRewardedVideo("extra", result => reward = result);
        // The video pays its placement name, fires RVClosed once and leaves timeScale at 1.
        Assert.Equal(("extra", 1, 1f), (reward, closed, Time.timeScale));
    }
}
