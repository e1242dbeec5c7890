/*
 * Static store for two kinds of values: tuning numbers parsed from the BaseConfig text resource
 * into a string dictionary, and player progress kept in PlayerPrefs. RetrieveData runs once, loads
 * the config and copies saved prefs into static fields. The public properties then read those
 * fields and write through to PlayerPrefs on every set, so the cache and the prefs stay equal.
 * Config getters call RetrieveData themselves if it has not run, while the PlayerPrefs helpers
 * work without it. Booleans are stored as int 1 or 0.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Purchasing;

public class DataController
{
  private const string BEST_SCORE_SAVE = "bestScoreSave";
  private const string TUTORIAL_STATUS_SAVE = "tutorialSave";
  private const string SOUND_STATUS_SAVE = "soundEnabledSave";
  private const string HEARTS_SAVE = "heartsAmountSave";
  private const string ADS_DEACTIVATED_SAVE = "adsDeactivatedSave";
  private const string ADS_TOTAL_WATCHED = "adsTotalWatched";
  private const string SESSIONS_TOTAL_PLAYED = "sessionsTotalPlayed";
  private const string ADS_INTERSTETIAL_WATCHED = "adsInterstetialWatched";
  private const string ADS_BANNER_WATCHED = "adsBannerWatched";
  private const string ADS_REWARDED_WATCHED = "adsRewardedWatched";
  private const string FIRST_LAUNCH_SAVE = "firstLaunchDateSave";
  public const int HEART_PACK_1_AMOUNT = 10;
  /// <summary>
  /// Config key to raw string value; replaced wholesale by RetrieveData, and every config getter
  /// parses from it on each call.
  /// </summary>
  private static Dictionary<string, string> data = new Dictionary<string, string>();
  /// <summary>
  /// Guards RetrieveData so the config is parsed and prefs are cached only once per process; it is
  /// set before loading begins.
  /// </summary>
  private static bool isInitialized = false;
  private static bool _isAudioEnabled = false;
  private static bool _isAdsDeactivated = false;
  /// <summary>
  /// Hearts a player gets on first run.
  /// </summary>
  private const int HEART_START_AMOUNT = 3;
  private static int _heartsAmount;
  private static int _adsTotalWatched;
  private static int _adsBannerTotalWatched;
  private static int _adsInterstetialTotalWatched;
  private static int _adsRewardedTotalWatched;
  private static int _sessionsTotalPlayed;
  /// <summary>
  /// Holds the DateTime default until RetrieveData runs LoadDate.
  /// </summary>
  private static DateTime _firstLaunchDate;

  public static bool isAudioEnabled
  {
    get
    {
      return DataController._isAudioEnabled;
    }
    set
    {
      DataController._isAudioEnabled = value;
      DataController.SetBoolValue(DataController.SOUND_STATUS_SAVE, DataController._isAudioEnabled);
    }
  }

  public static bool isAdsDeactivated
  {
    get
    {
      return DataController._isAdsDeactivated;
    }
    set
    {
      DataController._isAdsDeactivated = value;
      DataController.SetBoolValue(DataController.ADS_DEACTIVATED_SAVE, DataController._isAdsDeactivated);
    }
  }

  public static int heartsAmount
  {
    get
    {
      return DataController._heartsAmount;
    }
    set
    {
      // Clamps at zero, so subtracting 5 from 3 hearts stores 0 rather than -2.
      DataController._heartsAmount = Mathf.Max(0, value);
      DataController.SetPrefIntValue(DataController.HEARTS_SAVE, DataController._heartsAmount);
    }
  }

  public static int adsTotalWatched
  {
    get
    {
      return DataController._adsTotalWatched;
    }
    set
    {
      DataController._adsTotalWatched = value;
      DataController.SetPrefIntValue(DataController.ADS_TOTAL_WATCHED, DataController._adsTotalWatched);
    }
  }

  public static int adsBannerTotalWatched
  {
    get
    {
      return DataController._adsBannerTotalWatched;
    }
    set
    {
      DataController._adsBannerTotalWatched = value;
      DataController.SetPrefIntValue(DataController.ADS_BANNER_WATCHED, DataController._adsBannerTotalWatched);
    }
  }

  public static int adsInterstetialTotalWatched
  {
    get
    {
      return DataController._adsInterstetialTotalWatched;
    }
    set
    {
      DataController._adsInterstetialTotalWatched = value;
      DataController.SetPrefIntValue(DataController.ADS_INTERSTETIAL_WATCHED, DataController._adsInterstetialTotalWatched);
    }
  }

  public static int adsRewardedTotalWatched
  {
    get
    {
      return DataController._adsRewardedTotalWatched;
    }
    set
    {
      DataController._adsRewardedTotalWatched = value;
      DataController.SetPrefIntValue(DataController.ADS_REWARDED_WATCHED, DataController._adsRewardedTotalWatched);
    }
  }

  public static int sessionsTotalPlayed
  {
    get
    {
      return DataController._sessionsTotalPlayed;
    }
    set
    {
      DataController._sessionsTotalPlayed = value;
      DataController.SetPrefIntValue(DataController.SESSIONS_TOTAL_PLAYED, DataController._sessionsTotalPlayed);
    }
  }

  /// <summary>
  /// Whole days since first launch, truncated: 36 hours after first launch gives 1.
  /// </summary>
  public static int daysInGame
  {
    get
    {
      return (DateTime.Now - DataController._firstLaunchDate).Days;
    }
  }

  /// <summary>
  /// Until this runs, the cached properties return field defaults (false, 0, DateTime default).
  /// Later calls return at once.
  /// </summary>
  public static void RetrieveData()
  {
    if (DataController.isInitialized)
      return;
    DataController.isInitialized = true;
    DataController.data = JSONUtils.GetJSObjectParamsData(Resources.Load<TextAsset>("BaseConfig").text);
    DataController._isAudioEnabled = DataController.GetSoundStatus();
    DataController._isAdsDeactivated = DataController.GetBoolValue(DataController.ADS_DEACTIVATED_SAVE);
    DataController._heartsAmount = DataController.LoadHeartsAmount();
    DataController._adsTotalWatched = DataController.GetPrefIntValue(DataController.ADS_TOTAL_WATCHED);
    DataController._sessionsTotalPlayed = DataController.GetPrefIntValue(DataController.SESSIONS_TOTAL_PLAYED);
    DataController._adsBannerTotalWatched = DataController.GetPrefIntValue(DataController.ADS_BANNER_WATCHED);
    DataController._adsInterstetialTotalWatched = DataController.GetPrefIntValue(DataController.ADS_INTERSTETIAL_WATCHED);
    DataController._adsRewardedTotalWatched = DataController.GetPrefIntValue(DataController.ADS_REWARDED_WATCHED);
    DataController._firstLaunchDate = DataController.LoadDate();
  }

  /// <summary>
  /// Returns saved hearts, or on first run seeds the key with HEART_START_AMOUNT so later loads
  /// take the saved branch.
  /// </summary>
  public static int LoadHeartsAmount()
  {
    if (PlayerPrefs.HasKey(DataController.HEARTS_SAVE))
      return DataController.GetPrefIntValue(DataController.HEARTS_SAVE);
    DataController.SetPrefIntValue(DataController.HEARTS_SAVE, DataController.HEART_START_AMOUNT);
    return DataController.HEART_START_AMOUNT;
  }

  /// <summary>
  /// A missing key logs and yields 0 instead of throwing; the invariant culture makes "1.5" read as
  /// 1.5 on any device locale.
  /// </summary>
  public static float GetFloatValue(string key)
  {
    if (!DataController.isInitialized)
      DataController.RetrieveData();
    if (!DataController.data.ContainsKey(key))
    {
      Debug.Log("No such key: " + key);
      return 0.0f;
    }
    return float.Parse(DataController.data[key], CultureInfo.InvariantCulture);
  }

  /// <summary>
  /// A missing key logs and yields 0; a present but non-numeric value throws from int.Parse.
  /// </summary>
  public static int GetIntValue(string key)
  {
    if (!DataController.isInitialized)
      DataController.RetrieveData();
    if (!DataController.data.ContainsKey(key))
    {
      Debug.Log("No such key: " + key);
      return 0;
    }
    return int.Parse(DataController.data[key]);
  }

  /// <summary>
  /// PlayerPrefs returns 0 for a key never saved, which is where the ad and session counters start.
  /// </summary>
  public static int GetPrefIntValue(string key)
  {
    return PlayerPrefs.GetInt(key);
  }

  public static void SetPrefIntValue(string key, int value)
  {
    PlayerPrefs.SetInt(key, value);
  }

  /// <summary>
  /// Returns the raw config string, or null when the key is absent.
  /// </summary>
  public static string GetStringValue(string key)
  {
    if (!DataController.isInitialized)
      DataController.RetrieveData();
    if (!DataController.data.ContainsKey(key))
    {
      Debug.Log("No such key: " + key);
      return null;
    }
    return DataController.data[key];
  }

  /// <summary>
  /// Any stored value other than 1 reads as false, including an absent key.
  /// </summary>
  public static bool GetBoolValue(string key)
  {
    return PlayerPrefs.GetInt(key) == 1;
  }

  public static void SetBoolValue(string key, bool value)
  {
    PlayerPrefs.SetInt(key, value ? 1 : 0);
  }

  /// <summary>
  /// Sound defaults to on; only an explicitly saved value can turn it off.
  /// </summary>
  public static bool GetSoundStatus()
  {
    if (PlayerPrefs.HasKey(DataController.SOUND_STATUS_SAVE))
      return DataController.GetBoolValue(DataController.SOUND_STATUS_SAVE);
    return true;
  }

  public static int GetBestScore()
  {
    return PlayerPrefs.GetInt(DataController.BEST_SCORE_SAVE, 0);
  }

  /// <summary>
  /// A score equal to the best is rewritten; only a strictly lower one is ignored. With best 40,
  /// both 40 and 55 save, 39 does not.
  /// </summary>
  public static void UpdateScore(int newScore)
  {
    if (newScore < DataController.GetBestScore())
      return;
    PlayerPrefs.SetInt(DataController.BEST_SCORE_SAVE, newScore);
  }

  public static bool GetTutorialStatus()
  {
    return PlayerPrefs.GetInt(DataController.TUTORIAL_STATUS_SAVE, 0) == 1;
  }

  public static void SetTutorialStatus(bool isCompleted)
  {
    PlayerPrefs.SetInt(DataController.TUTORIAL_STATUS_SAVE, isCompleted ? 1 : 0);
  }

  /// <summary>
  /// Only consumable products add HEART_PACK_1_AMOUNT hearts; the setter saves the new total before
  /// HeartsPurchased is published, so listeners see the updated value.
  /// </summary>
  public static void HeartsPackSuccessfulPurchase(Product product)
  {
    if (product.definition.type != ProductType.Consumable)
      return;
    DataController.heartsAmount += DataController.HEART_PACK_1_AMOUNT;
    EventAggregator.HeartsPurchased.Publish();
  }

  /// <summary>
  /// On first launch the current time is saved as text and read back with DateTime.Parse on later
  /// launches. It sets _firstLaunchDate itself, so RetrieveData's assignment repeats the same
  /// value.
  /// </summary>
  private static DateTime LoadDate()
  {
    string savedDate = PlayerPrefs.GetString(DataController.FIRST_LAUNCH_SAVE);
    if (string.IsNullOrEmpty(savedDate))
    {
      DataController._firstLaunchDate = DateTime.Now;
      PlayerPrefs.SetString(DataController.FIRST_LAUNCH_SAVE, DataController._firstLaunchDate.ToString());
    }
    else
      DataController._firstLaunchDate = DateTime.Parse(savedDate);
    return DataController._firstLaunchDate;
  }
}
