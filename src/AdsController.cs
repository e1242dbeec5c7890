/*
 * Wraps Google Mobile Ads for the game's banner, rewarded video and interstitial ads. Initialize
 * runs once: it always sets up the rewarded video, and only sets up the banner, the interstitial
 * and the banner's game-event subscriptions while ads are not deactivated. Each ad requests a new
 * ad whenever loading fails, and the rewarded video and interstitial also request one after they
 * close. The banner is shown when the player dies and hidden when gameplay or a revive starts. The
 * interstitial shows on every second call, and the rewarded video runs a stored callback when the
 * player earns the reward.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Purchasing;

using GoogleMobileAds.Api;

public class AdsController
{
	private static BannerView bannerView;
	private static RewardBasedVideoAd rewardBasedVideo;
	private static InterstitialAd interstitial;

	/// <summary>
	/// Set by ShowRewarded and run, then cleared, by OnSuccessRewardedVideo. It holds one callback
	/// at a time, so a second ShowRewarded before a reward replaces the first.
	/// </summary>
	private static Action rewardedCallback;

	/// <summary>
	/// Holds the banner subscriptions made in SubscribeToEvents, so NoAdsPurchased can unsubscribe
	/// them.
	/// </summary>
	private static List<Subscription> subscriptionList = new List<Subscription>();

	/// <summary>
	/// Reads and writes the flag stored in DataController, so the choice carries across launches.
	/// </summary>
	public static bool isAdsDeactivated
	{
		get { return DataController.isAdsDeactivated; }
		set { DataController.isAdsDeactivated = value; }
	}

	public static bool isAdsReviveUsed { get; set; }

	/// <summary>
	/// Reports false until InitializeRewarded has assigned the instance.
	/// </summary>
	public static bool isRewardedLoaded { get { return rewardBasedVideo == null ? false : rewardBasedVideo.IsLoaded(); } }

	private static bool isInitialized = false;

	/// <summary>
	/// With 2, the first ShowInterstetial call raises the counter to 1 and returns. The second call
	/// raises it to 2, resets it to 0 and tries to show.
	/// </summary>
	private const int AMOUNT_OF_DEATHS_TO_SHOW_INTERSTETIAL = 2;

	static int currentAmountOfDeaths = 0;

	public static void Initialize()
	{
		// The guard makes repeated calls no-ops, so the SDK initializes once and no ad handler is
		// registered twice.
		if (isInitialized)
		{
			return;
		}

		isInitialized = true;

		string appID = "ADMOB_APP_ID_PLACEHOLDER";

		MobileAds.Initialize(appID);

		// The rewarded video is set up before the deactivation check, so revive ads still work
		// after ads have been turned off.
		InitializeRewarded();

		// With ads switched off, the banner, the interstitial and the banner event subscriptions are
		// skipped.
		if (isAdsDeactivated)
		{
			return;
		}

		InitializeBanner();
		InitializeInterstetial();
		SubscribeToEvents();
	}

	private static void SubscribeToEvents()
	{
		// The banner appears on the death screen.
		subscriptionList.Add(EventAggregator.PlayerHasDied.Subscribe(() =>
		{
			SetBannerActive(true);
		}));

		// The banner is hidden as soon as play resumes, whether through new gameplay or a revive.
		subscriptionList.Add(EventAggregator.GameplayRequested.Subscribe(() =>
		{
			SetBannerActive(false);
		}));

		subscriptionList.Add(EventAggregator.PlayerReviveRequested.Subscribe(() =>
		{
			SetBannerActive(false);
		}));
	}

	private static void InitializeBanner()
	{
		bannerView = new BannerView("ADMOB_BANNER_ID_PLACEHOLDER", AdSize.SmartBanner, AdPosition.Bottom);

		// A failed load immediately requests another banner and reports the failure.
		bannerView.OnAdFailedToLoad += (sender, args) =>
		{
			LoadBanner(sender, args);
			AnalyticsController.BannerAdsFailedToLoad();
		};
		bannerView.OnAdLoaded += OnBannerLoaded;

		// The first request. OnBannerLoaded then decides whether the banner is visible.
		LoadBanner(null, null);
	}

	private static void InitializeRewarded()
	{
		// Uses the SDK's shared singleton instance instead of creating one.
		rewardBasedVideo = RewardBasedVideoAd.Instance;

		rewardBasedVideo.OnAdFailedToLoad += (sender, args) =>
		{
			LoadRewarded(sender, args);
			AnalyticsController.RewardedAdsFailedToLoad();
		};
		rewardBasedVideo.OnAdRewarded += OnSuccessRewardedVideo;
		// Requests a new ad after closing, so the next ShowRewarded has one ready.
		rewardBasedVideo.OnAdClosed += (sender, args) =>
		{
			LoadRewarded(null, null);
		};

		LoadRewarded(null, null);
	}

	private static void InitializeInterstetial()
	{
		interstitial = new InterstitialAd("ADMOB_INTERSTITIAL_ID_PLACEHOLDER");
		// LoadInterstitial matches the failure event's signature, so a failure retries it
		// directly.
		interstitial.OnAdFailedToLoad += LoadInterstitial;
		interstitial.OnAdClosed += (sender, args) =>
		{
			LoadInterstitial(null, null);
		};

		LoadInterstitial(null, null);
	}

	/// <summary>
	/// The sender and args are ignored. Manual calls pass null for both.
	/// </summary>
	private static void LoadInterstitial(object sender, AdFailedToLoadEventArgs e)
	{
		AdRequest request = new AdRequest.Builder().Build();

		interstitial.LoadAd(request);
	}

	public static void ShowInterstetial()
	{
		if (isAdsDeactivated)
		{
			return;
		}

		currentAmountOfDeaths++;
		if (currentAmountOfDeaths < AMOUNT_OF_DEATHS_TO_SHOW_INTERSTETIAL)
		{
			return;
		}

		// The counter resets even when no ad is loaded, so a missed show waits another two calls.
		currentAmountOfDeaths = 0;
		// The interstitial stays null if Initialize has not run or ads were off at startup.
		if (interstitial != null && interstitial.IsLoaded())
		{
			AnalyticsController.InterstetialAdsLoaded();
			interstitial.Show();
			AnalyticsController.InterstetialAdsWatched();
		}
		else
		{
			AnalyticsController.InterstetialAdsFailedToLoad();
		}
	}

	private static void OnBannerLoaded(object sender, EventArgs e)
	{
		// A banner that loads during gameplay stays hidden until PlayerHasDied shows it.
		SetBannerActive(!GameController.isGameplaying);
		AnalyticsController.BannerAdsLoaded();
	}

	private static void LoadBanner(object sender, AdFailedToLoadEventArgs e)
	{
		AdRequest request = new AdRequest.Builder().Build();

		bannerView.LoadAd(request);
	}

	private static void LoadRewarded(object sender, AdFailedToLoadEventArgs e)
	{
		string adID = "ADMOB_REWARDED_ID_PLACEHOLDER";

		AdRequest request = new AdRequest.Builder().Build();

		rewardBasedVideo.LoadAd(request, adID);
	}

	public static void ShowRewarded(Action successCallback)
	{
		// The callback is stored before Show, so the reward event can find it.
		rewardedCallback = successCallback;

		rewardBasedVideo.Show();
	}

	private static void OnSuccessRewardedVideo(object sender, Reward e)
	{
		AnalyticsController.RewardedAdsWatched();

		rewardedCallback();
		rewardedCallback = null;

		LoadRewarded(null, null);
	}

	public static void SetBannerActive(bool active)
	{
		// The banner is null before InitializeBanner runs or when ads were deactivated at startup.
		if (bannerView == null)
		{
			return;
		}

		if (active)
		{
			bannerView.Show();
			// Every show counts as one banner view in analytics.
			AnalyticsController.BannerAdsWatched();
		}
		else
		{
			bannerView.Hide();
		}
	}

	public static void NoAdsPurchased(Product product)
	{
		// Persisted flag; on the next start Initialize skips the banner, the interstitial and the banner
		// subscriptions.
		DataController.isAdsDeactivated = true;

		SetBannerActive(false);
		if (bannerView != null)
		{
			bannerView.Destroy();
		}

		// After this, death and gameplay events no longer toggle the banner.
		foreach (Subscription subscription in subscriptionList)
		{
			subscription.Unsubscribe();
		}
	}
}
