/*
 * Counts sessions and ad views in DataController and reports them to both Firebase and Facebook.
 * Each counter sends a running-total event, plus a milestone event when it lands exactly on one of
 * the fixed thresholds. Each days-in-game milestone is sent once, remembered through a stored
 * preference per milestone. The summary of a finished game try goes to Firebase only, with its
 * fields as parameters.
 */
using System.Collections.Generic;

using Firebase.Analytics;

using UnityEngine;

public class AnalyticsController
{
	/// <summary>
	/// These are the milestone values. A counter that equals one of them sends an event ending in
	/// that number. Values between them, or above 500, send no milestone.
	/// </summary>
	static int[] thresoldValues = new int[] { 5, 10, 20, 50, 100, 200, 500 };
	/// <summary>
	/// These are day thresholds. Each one fires once, tracked by the preference "daysInGame_N".
	/// </summary>
	static int[] daysInGame = new int[] { 3, 5 };

	public static void SessionPlayed()
	{
		DataController.sessionsTotalPlayed++;
		// For example, the 10th session matches 10 and sends "user_gameplays_10". The 11th session
		// matches nothing. The total event is sent on every call.
		for (int i = 0; i < thresoldValues.Length; i++)
		{
			if (DataController.sessionsTotalPlayed == thresoldValues[i])
			{
				SendTotalFixedSessionsPlayed(DataController.sessionsTotalPlayed);

				break;
			}
		}
		SendTotalSessionsPlayed();
	}

	public static void CheckDaysInGame()
	{
		for (int i = 0; i < daysInGame.Length; i++)
		{
			// The check uses >=, so a player jumping from 2 to 6 days gets both the 3-day and
			// 5-day events in one call.
			if(DataController.daysInGame >= daysInGame[i])
			{
				// A stored 0 means the event has not been sent. The flag is set to 1 before
				// sending.
				if(DataController.GetPrefIntValue("daysInGame_" + daysInGame[i]) == 0)
				{
					DataController.SetPrefIntValue("daysInGame_" + daysInGame[i], 1);
					SendDaysInGame(daysInGame[i]);
				}
			}
		}
	}

	public static void RewardedAdsWatched()
	{
		// Every rewarded, banner and interstitial view also adds to the shared total through
		// AdsShown.
		AdsShown();

		DataController.adsRewardedTotalWatched++;

		// The milestone is sent when the updated count equals a threshold. For example, the 5th
		// reward sends "user_AM_rewarded_video_5".
		for (int i = 0; i < thresoldValues.Length; i++)
		{
			if (DataController.adsRewardedTotalWatched == thresoldValues[i])
			{
				SendTotalFixedRewadedAdsWatched(DataController.adsRewardedTotalWatched);

				break;
			}
		}
	}

	public static void RewardedAdsFailedToLoad()
	{
		FirebaseController.SendEvent("user_AM_rewarded_video_total_failed");
		FacebookController.SendEvent("user_AM_rewarded_video_total_failed");
	}

	public static void RewardedAdsLoaded()
	{
		FirebaseController.SendEvent("user_AM_rewarded_video_total_shown");
		FacebookController.SendEvent("user_AM_rewarded_video_total_shown");
	}

	public static void BannerAdsWatched()
	{
		AdsShown();

		DataController.adsBannerTotalWatched++;

		// Each banner show counts here, including every re-show after each death.
		for (int i = 0; i < thresoldValues.Length; i++)
		{
			if (DataController.adsBannerTotalWatched == thresoldValues[i])
			{
				SendTotalFixedBannerAdsWatched(DataController.adsBannerTotalWatched);

				break;
			}
		}
	}

	public static void BannerAdsFailedToLoad()
	{
		FirebaseController.SendEvent("user_AM_footerbanner_total_failed");
		FacebookController.SendEvent("user_AM_footerbanner_total_failed");
	}

	public static void BannerAdsLoaded()
	{
		FirebaseController.SendEvent("user_AM_footerbanner_total_shown");
		FacebookController.SendEvent("user_AM_footerbanner_total_shown");
	}

	public static void InterstetialAdsWatched()
	{
		AdsShown();

		DataController.adsInterstetialTotalWatched++;

		for (int i = 0; i < thresoldValues.Length; i++)
		{
			if (DataController.adsInterstetialTotalWatched == thresoldValues[i])
			{
				SendTotalFixedInterstetialAdsWatched(DataController.adsInterstetialTotalWatched);

				break;
			}
		}
	}

	public static void InterstetialAdsFailedToLoad()
	{
		FirebaseController.SendEvent("user_AM_show_interstitial_total_failed");
		FacebookController.SendEvent("user_AM_show_interstitial_total_failed");
	}

	public static void InterstetialAdsLoaded()
	{
		FirebaseController.SendEvent("user_AM_interstitial_total_shown");
		FacebookController.SendEvent("user_AM_interstitial_total_shown");
	}

	/// <summary>
	/// Shared by the three "watched" methods, so adsTotalWatched counts all ad types together.
	/// </summary>
	public static void AdsShown()
	{
		DataController.adsTotalWatched++;
		SendTotalAdsShown();
	}

	static void SendTotalFixedRewadedAdsWatched(int value)
	{
		FirebaseController.SendEvent("user_AM_rewarded_video_" + value, "amount", value);
		FacebookController.SendEvent("user_AM_rewarded_video_" + value, "amount", value);
	}

	static void SendTotalFixedBannerAdsWatched(int value)
	{
		FirebaseController.SendEvent("user_AM_footerbanner_" + value, "amount", value);
		FacebookController.SendEvent("user_AM_footerbanner_" + value, "amount", value);
	}

	static void SendTotalFixedInterstetialAdsWatched(int value)
	{
		FirebaseController.SendEvent("user_AM_interstitial_" + value, "amount", value);
		FacebookController.SendEvent("user_AM_interstitial_" + value, "amount", value);
	}

	static void SendTotalFixedSessionsPlayed(int value)
	{
		FirebaseController.SendEvent("user_gameplays_" + value, "amount", value);
		FacebookController.SendEvent("user_gameplays_" + value, "amount", value);
	}

	static void SendTotalSessionsPlayed()
	{
		FirebaseController.SendEvent("user_gameplays_total");
		FacebookController.SendEvent("user_gameplays_total");
	}

	static void SendTotalAdsShown()
	{
		FirebaseController.SendEvent("user_AM_adviews_total_shown");
		FacebookController.SendEvent("user_AM_adviews_total_shown");
	}

	static void SendDaysInGame(int daysAmount)
	{
		FirebaseController.SendEvent("users_" + daysAmount + "day");
		FacebookController.SendEvent("users_" + daysAmount + "day");
	}

	public static void SendTutorialFinished()
	{
		FirebaseController.SendEvent("user_completed_tutorial");
		FacebookController.SendEvent("user_completed_tutorial");
	}

	public static void SendFirebaseGameTryFinished(GameTryData tryData)
	{
		List<Parameter> parameterList = new List<Parameter>();
		parameterList.Add(new Parameter("try_time_seconds", tryData.tryTimeSeconds));
		parameterList.Add(new Parameter("bottles_picked_up", tryData.bottlesPickedUp));
		parameterList.Add(new Parameter("ash_clouds_interacted", tryData.ashCloudInteracted));
		// The boolean is sent as the text "true" or "false".
		parameterList.Add(new Parameter("revive_used", tryData.isReviveUsed ? "true" : "false"));

		// Sent only to Firebase, with no Facebook counterpart.
		FirebaseController.SendEvent("user_game_try_completed", parameterList.ToArray());
	}
}
