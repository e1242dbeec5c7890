// Stand-in for the Google Mobile Ads service (GoogleMobileAds.Api): every load succeeds and raises
// the loaded event; an ad is loaded from its load to its next Show; a rewarded video's Show raises
// the reward, then the close; each Show, Hide and Destroy prints one line.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) { Debug.Log("Ads: initialized"); }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition { Top, Bottom }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    /// <summary>What the three ad kinds share: loading and the events it raises.</summary>
    public abstract class LoadableAd
    {
        private bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;

        protected void Load()
        {
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() { return loaded; }

        /// <summary>Shows a loaded ad: it is no longer loaded, and the caller raises what follows.</summary>
        protected bool Show(string kind)
        {
            if (!loaded)
                return false;
            loaded = false;
            Debug.Log("Ads: " + kind + " shown");
            return true;
        }

        protected void Close() { OnAdClosed?.Invoke(this, EventArgs.Empty); }
    }

    public class BannerView : LoadableAd
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }

        public void LoadAd(AdRequest request)
        {
            Debug.Log("Ads: banner loaded");
            Load();
        }

        public void Show() { Debug.Log("Ads: banner shown"); }
        public void Hide() { Debug.Log("Ads: banner hidden"); }
        public void Destroy() { Debug.Log("Ads: banner destroyed"); }
    }

    public class InterstitialAd : LoadableAd
    {
        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request) { Load(); }

        public void Show()
        {
            if (Show("interstitial"))
                Close();
        }
    }

    public class RewardBasedVideoAd : LoadableAd
    {
        private static RewardBasedVideoAd instance = new RewardBasedVideoAd();

        public static RewardBasedVideoAd Instance { get { return instance; } }

        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId) { Load(); }

        public void Show()
        {
            if (!Show("rewarded video"))
                return;
            OnAdRewarded?.Invoke(this, new Reward { Type = "revive", Amount = 1 });
            Close();
        }
    }
}
