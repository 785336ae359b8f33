using System;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;

public class AdMob : MonoBehaviour 
{
	private BannerView _banner;
	private InterstitialAd _interstitial;
    private RewardBasedVideoAd _rewardBasedVideo;

	private float deltaTime = 0.0f;

	private static AdMob _instance;
	private static string outputMessage = string.Empty;

	public static BannerView Banner { get { return Instance._banner; } }
	public static InterstitialAd Interstitial
    {
        get
        {
            if (!Instance._interstitial.IsLoaded()) {
                print("Interstitial is not ready yet.");
                return null;
            }

            return Instance._interstitial;
        }
    }
    public static RewardBasedVideoAd RewardBasedVideo
    {
        get
        {
            if (!Instance._rewardBasedVideo.IsLoaded()) {
                print("Reward based video ad is not ready yet.");
                return null;
            }

            return Instance._rewardBasedVideo;
        }
    }
	
	public static AdMob Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject _go = new GameObject("AdMob (Singleton)");
				_instance = _go.AddComponent<AdMob>();
			}

			return _instance;
		}
	}

	public static string OutputMessage
	{
		set { outputMessage = value; }
	}

	public void Initialize()
	{
		SetupBanner();
		SetupInterstitial();
		SetupRewardBasedVideo();
	}

    void Update()
    {
        // Calculate simple moving average for time to render screen. 0.1 factor used as smoothing
        // value.
        this.deltaTime += (Time.deltaTime - this.deltaTime) * 0.1f;
    }

	private void SetupBanner()
	{
#if UNITY_EDITOR
        string adUnitId = "unused";
#elif UNITY_ANDROID
		string adUnitId = "YOUR_BANNER_AD_UNIT_ID";
#elif UNITY_IPHONE
        string adUnitId = "YOUR_BANNER_AD_UNIT_ID";
#endif
		_banner = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Bottom);
		_banner.OnAdLoaded += HandleAdLoaded;
		_banner.OnAdFailedToLoad += HandleAdFailedToLoad;
		_banner.OnAdOpening += HandleAdOpened;
		_banner.OnAdClosed += HandleAdClosed;
		_banner.OnAdLeavingApplication += HandleAdLeftApplication;
        _banner.LoadAd(createAdRequest());
        _banner.Hide();
	}

	private void SetupInterstitial()
	{
#if UNITY_EDITOR
        string adUnitId = "unused";
#elif UNITY_ANDROID
		string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";
#elif UNITY_IPHONE
        string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";
#endif
		_interstitial = new InterstitialAd(adUnitId);
		_interstitial.OnAdLoaded += HandleInterstitialLoaded;
		_interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
		_interstitial.OnAdOpening += HandleInterstitialOpened;
		_interstitial.OnAdClosed += HandleInterstitialClosed;
		_interstitial.OnAdLeavingApplication += HandleInterstitialLeftApplication;
    }

    private void SetupRewardBasedVideo()
    {
        _rewardBasedVideo = RewardBasedVideoAd.Instance;
        _rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
        _rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        _rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
        _rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
        _rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        _rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
        _rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
    }
	
	// Returns an ad request with custom ad targeting.
    private AdRequest createAdRequest()
    {
        return new AdRequest.Builder()
            .AddTestDevice(AdRequest.TestDeviceSimulator)
            .AddTestDevice("0123456789ABCDEF0123456789ABCDEF")
            .AddKeyword("game")
            .SetGender(Gender.Male)
            .SetBirthday(new DateTime(1985, 1, 1))
            .TagForChildDirectedTreatment(false)
            .AddExtra("color_bg", "9B30FF")
            .Build();
    }

	public static void Show(Ad.Type type)
    {
        switch (type)
        {
            case Ad.Type.Banner:
                Instance._banner.Show();
                break;
            case Ad.Type.Interstitial:
                Instance.SendRequest(Ad.Type.Interstitial);
                break;
            case Ad.Type.RewardBasedVideo:
                Instance.SendRequest(Ad.Type.RewardBasedVideo);
                break;
        }
    }

	public static void Hide(Ad.Type type)
	{
		switch(type)
        {
            case Ad.Type.Banner:
                Instance._banner.Hide();
                break;
        }
	}

	private void SendRequest(Ad.Type type)
	{
        AdRequest _request = new AdRequest.Builder()
            .AddTestDevice(AdRequest.TestDeviceSimulator)
            .AddTestDevice("YOUR_TEST_DEVICE_ID")
            .Build();

        switch (type)
        {
            case Ad.Type.Interstitial:
                _interstitial.LoadAd(_request);
                break;
            case Ad.Type.RewardBasedVideo:
                string adUnitId = "YOUR_REWARDED_VIDEO_AD_UNIT_ID";
                _rewardBasedVideo.LoadAd(_request, adUnitId);
                break;
        }
        StartCoroutine(Loader(type));
	}

    private IEnumerator Loader(Ad.Type type)
    {
        bool loaded = false;
        bool timeout = false;
        float time = 0;
        do
        {
            time += Time.deltaTime;
            if (time >= 5.0f)
                timeout = true;
            switch (type)
            {
                case Ad.Type.Interstitial:
                    loaded = _interstitial.IsLoaded();
                    break;
                case Ad.Type.RewardBasedVideo:
                    loaded = _rewardBasedVideo.IsLoaded();
                    break;
            }
            yield return null;
        } while (!timeout && !loaded);

        switch (type)
        {
            case Ad.Type.Interstitial:
                _interstitial.Show();
                break;
            case Ad.Type.RewardBasedVideo:
                _rewardBasedVideo.Show();
                break;
        }
    }

	#region Banner callback handlers
	
	public void HandleAdLoaded(object sender, EventArgs args)
	{
		print("HandleAdLoaded event received.");
	}

	public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		print("HandleFailedToReceiveAd event received with message: " + args.Message);
	}

	public void HandleAdOpened(object sender, EventArgs args)
	{
		print("HandleAdOpened event received");
	}

	private void HandleAdClosing(object sender, EventArgs args)
	{
		print("HandleAdClosing event received");
	}

	public void HandleAdClosed(object sender, EventArgs args)
	{
		print("HandleAdClosed event received");
	}

	public void HandleAdLeftApplication(object sender, EventArgs args)
	{
		print("HandleAdLeftApplication event received");
	}
	
	#endregion
	
	#region Interstitial callback handlers
	
	public void HandleInterstitialLoaded(object sender, EventArgs args)
	{
		print("HandleInterstitialLoaded event received.");
	}

	public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		print("HandleInterstitialFailedToLoad event received with message: " + args.Message);
	}

	public void HandleInterstitialOpened(object sender, EventArgs args)
	{
		print("HandleInterstitialOpened event received");
	}

	private void HandleInterstitialClosing(object sender, EventArgs args)
	{
		print("HandleInterstitialClosing event received");
	}

	public void HandleInterstitialClosed(object sender, EventArgs args)
	{
		print("HandleInterstitialClosed event received");
	}

	public void HandleInterstitialLeftApplication(object sender, EventArgs args)
	{
		print("HandleInterstitialLeftApplication event received");
	}

    #endregion

    #region RewardBasedVideo callback handlers

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoLoaded event received.");
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("HandleRewardBasedVideoFailedToLoad event received with message: " + args.Message);
    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoOpened event received");
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoStarted event received");
    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoClosed event received");
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;
        print("HandleRewardBasedVideoRewarded event received for " + amount.ToString() + " " + type);
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoLeftApplication event received");
    }

    #endregion
}
