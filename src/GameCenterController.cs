/*
 * Persistent singleton wrapping Unity's Social API and the Google Play Games platform for sign-in,
 * the leaderboard and achievements. The first instance survives scene loads and later copies
 * destroy themselves. A PlayerPrefs flag records earlier sign-in: Start re-authenticates
 * automatically only when it holds USED, and LogOut sets it to UNUSED. Scores arrive through the
 * LeaderboardScoreUpdated event, and reports and increments are dropped while no user is
 * authenticated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GameCenterController : MonoBehaviour
{
  [SerializeField]
  private AchievemntsCodes[] listOfAchievements;
  [SerializeField]
  private string androidLeaderboardId;
  [SerializeField]
  private string iosLeaderboadrId;
  private const string GAME_CENTER_STATUS_SAVE = "GCStatus";
  public const string USED = "1";
  public const string UNUSED = "-1";
  private List<Subscription> subscriptionsList = new List<Subscription>();

  public static GameCenterController instance { get; private set; }

  public bool isSignedIn
  {
    get
    {
      return Social.localUser.authenticated;
    }
  }

  private void Awake()
  {
    // Only the surviving instance subscribes, so a destroyed duplicate has nothing to unsubscribe.
    if (GameCenterController.instance == null)
    {
      this.subscriptionsList.Add(EventAggregator.LeaderboardScoreUpdated.Subscribe(this.UploadToMainLeaderboard));
      GameCenterController.instance = this;
      UnityEngine.Object.DontDestroyOnLoad(this.gameObject);
      GooglePlayGames.PlayGamesPlatform.Activate();
    }
    else
      UnityEngine.Object.Destroy(this.gameObject);
  }

  private void Start()
  {
    // The default "0" matches neither USED nor UNUSED, so a fresh install waits for an explicit
    // sign-in.
    if (PlayerPrefs.GetString(GAME_CENTER_STATUS_SAVE, "0") != USED)
      return;
    Social.localUser.Authenticate(success => this.HandleAuthenticateResult(success, null));
  }

  /// <summary>
  /// On success it saves USED and runs the callback if given; on failure nothing changes and the
  /// callback does not run.
  /// </summary>
  private void HandleAuthenticateResult(bool success, Action callback)
  {
    if (success)
    {
      PlayerPrefs.SetString(GAME_CENTER_STATUS_SAVE, USED);
      if (callback == null)
        return;
      callback();
    }
  }

  public void ShowLeadeBoards()
  {
    // Signs in first when needed and shows the UI only if authentication succeeds.
    if (!this.isSignedIn)
      Social.localUser.Authenticate(success => this.HandleAuthenticateResult(success, Social.ShowLeaderboardUI));
    else
      Social.ShowLeaderboardUI();
  }

  public void UploadToMainLeaderboard(int score)
  {
    if (!this.isSignedIn)
      return;
    // Only the Android leaderboard id is reported.
    Social.ReportScore(score, this.androidLeaderboardId, null);
  }

  public void LogOut()
  {
    if (!this.isSignedIn)
      return;
    GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
    PlayerPrefs.SetString(GAME_CENTER_STATUS_SAVE, UNUSED);
  }

  public void SignIn()
  {
    Social.localUser.Authenticate(success => this.HandleAuthenticateResult(success, null));
  }

  public void SwitchGameCenterStatus()
  {
    if (this.isSignedIn)
      this.LogOut();
    else
      this.SignIn();
  }

  public void UnlockAchievement(GameCenterController.Achievements currentAchievement)
  {
    if (!this.isSignedIn)
      return;
    // Reporting 100 percent progress unlocks the achievement outright.
    Social.ReportProgress(this.GetAchievementCode(currentAchievement), 100.0, isSuccess => {});
  }

  public void IncreaseAchievement(GameCenterController.Achievements currentAchievement, int stepsToAdd)
  {
    if (this.isSignedIn)
      GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement(this.GetAchievementCode(currentAchievement), stepsToAdd, success => {});
  }

  public void ShowAchievementUI()
  {
    if (!this.isSignedIn)
      Social.localUser.Authenticate(success => this.HandleAuthenticateResult(success, Social.ShowAchievementsUI));
    else
      Social.ShowAchievementsUI();
  }

  /// <summary>
  /// Linear search returning the first matching entry's Android code; with no match it logs an
  /// error and returns null, which callers pass on.
  /// </summary>
  private string GetAchievementCode(GameCenterController.Achievements currentAchievement)
  {
    for (int index = 0; index < this.listOfAchievements.Length; ++index)
    {
      if (this.listOfAchievements[index].achievementId == currentAchievement)
        return this.listOfAchievements[index].achievementAndroidCode;
    }
    Debug.LogError("No such achievement");
    return null;
  }

  /// <summary>
  /// Returns the first matching entry's configured count, or 0 when none matches.
  /// </summary>
  private int GetAchievementCount(GameCenterController.Achievements currentAchievement)
  {
    for (int index = 0; index < this.listOfAchievements.Length; ++index)
    {
      if (this.listOfAchievements[index].achievementId == currentAchievement)
        return this.listOfAchievements[index].achievementCount;
    }
    return 0;
  }

  private void OnDestroy()
  {
    foreach (Subscription subscription in this.subscriptionsList)
      subscription.Unsubscribe();
  }

  /// <summary>
  /// Values are matched against each serialized entry's achievementId, so the inspector list needs
  /// an entry for every value reported.
  /// </summary>
  public enum Achievements
  {
    tooHard,
    astroHustler,
    crystals_1,
    crystals_2,
    crystals_3,
    crystals_4,
    crystals_5,
    haHa,
    lavaBurn,
    unlockSecretChar,
    score_1,
    score_2,
    score_3,
    score_4,
  }
}
