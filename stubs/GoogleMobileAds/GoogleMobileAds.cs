// Stand-in for the Google Mobile Ads plugin (GoogleMobileAds.Api, AdMob): headless, no ad is shown. A load succeeds at once
// (OnAdLoaded).
using System;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Bottom }
    public enum Gender { Male }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public class AdRequest
    {
        public const string TestDeviceSimulator = "SIMULATOR";

        public class Builder
        {
            public Builder AddTestDevice(string deviceId) => this;
            public Builder AddKeyword(string keyword) => this;
            public Builder SetGender(Gender gender) => this;
            public Builder SetBirthday(DateTime birthday) => this;
            public Builder TagForChildDirectedTreatment(bool tagForChildDirectedTreatment) => this;
            public Builder AddExtra(string key, string value) => this;
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class BannerView
    {
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }
        /// <summary>
        /// OnAdLoaded fires inside LoadAd, before it returns, so handlers must already be attached;
        /// the real plugin reports a load later.
        /// </summary>
        public void LoadAd(AdRequest request) => OnAdLoaded?.Invoke(this, EventArgs.Empty);
        public void Show() { }
        public void Hide() { }
    }

    public class InterstitialAd
    {
        bool _loaded;
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public InterstitialAd(string adUnitId) { }
        public void LoadAd(AdRequest request) { _loaded = true; OnAdLoaded?.Invoke(this, EventArgs.Empty); }
        public bool IsLoaded() => _loaded;
        /// <summary>
        /// No OnAdOpening or OnAdClosed is raised here, unlike the real plugin, so code waiting on
        /// the close never continues.
        /// </summary>
        public void Show() => _loaded = false;
    }

    public class RewardBasedVideoAd
    {
        bool _loaded;
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdStarted, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;
        public void LoadAd(AdRequest request, string adUnitId) { _loaded = true; OnAdLoaded?.Invoke(this, EventArgs.Empty); }
        public bool IsLoaded() => _loaded;
        /// <summary>
        /// OnAdRewarded and OnAdClosed are never raised here, so no reward is granted, unlike the
        /// real plugin after a watched video.
        /// </summary>
        public void Show() => _loaded = false;
    }
}
