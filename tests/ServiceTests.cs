/*
 * Checks the game's ties to outside services through the printed log: the sound toggle, the paid
 * no-ads purchase via the fake Store, daily gifts, gift reminders, Play Games sign-in, leaderboard
 * and achievements, and Firebase or Facebook analytics. Store.pays decides whether a purchase
 * succeeds. Several tests relaunch the game to prove that a setting or status was saved.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ServiceTests : GameTest
{
    [Fact]
    public void J18_SoundButtonSilencesTheGameAndIsKept()
    {
        Launch();
        Assert.Contains("Image SoundIcon SoundOff", Run("click SoundBtn", "look"));
        // With sound off, the round prints no "Sound:" lines at all.
        Assert.DoesNotContain("Sound:", Run("click StartBtn", "wait 0.5", "tap left", "wait 0.5"));

        Launch();
        // The off state survives a relaunch, and toggling it back makes the swing sound print
        // again.
        Assert.Contains("Image SoundIcon SoundOff", Run("look"));
        Assert.Contains("Image SoundIcon SoundOn", Run("click SoundBtn", "look"));
        Assert.Contains("Sound: PaddleSwing", Run("click StartBtn", "wait 0.5", "tap left", "wait 0.5"));
    }

    [Fact]
    public void J20_PaidNoAdsRemovesBannerAndInterstitials()
    {
        Launch();
        // While Store.pays is false the purchase fails and adsDeactivatedSave stays 0.
        Assert.Contains("Store: no_ads not paid", Run("click NoAdsBtn"));
        Assert.Equal(0, PlayerPrefs.GetInt("adsDeactivatedSave"));

        Store.pays = true;
        string paid = Run("click NoAdsBtn", "look");
        Assert.Contains("Ads: banner hidden", paid);
        Assert.Contains("Ads: banner destroyed", paid);
        // Only the text after "Buttons:" is searched, so the button is shown to be gone from the
        // clickable list.
        Assert.DoesNotContain("NoAdsBtn", paid.Substring(paid.IndexOf("Buttons:")));
        Assert.Equal(1, PlayerPrefs.GetInt("adsDeactivatedSave"));

        Assert.DoesNotContain("banner", Launch());
        // Two full rounds with restarts must print no ad activity at all.
        for (int round = 0; round < 2; round++)
        {
            Run("click StartBtn", "wait 1");
            Crash();
            Assert.DoesNotContain("Ads:", Run("wait 3", "click RestartBtn", "wait 1"));
        }
    }

    [Fact]
    public void J21_DailyGiftWithheldFirstThenClaimedOnce()
    {
        Launch();
        Assert.DoesNotContain("GiftMenu", Run("look"));
        // The first launch withholds the gift but still saves a gift date.
        Assert.True(PlayerPrefs.HasKey("giftDateSave"));

        Launch(saved: () => PlayerPrefs.SetString("giftDateSave", DateTime.Now.AddDays(-2).ToString()));
        Assert.Contains("Menus: GiftMenu", Run("look"));
        // Clicking ClaimBtn twice must raise the hearts from 3 to 6 only, so the second click adds
        // nothing.
        Assert.DoesNotContain("GiftMenu", Run("click ClaimBtn", "click ClaimBtn", "wait 0.5", "look"));
        Assert.Equal(6, DataController.heartsAmount);
        Assert.DoesNotContain("GiftMenu", Run("background", "foreground", "wait 0.5", "look"));

        // Moving the saved date two days back makes the next return from the background offer the
        // gift again.
        PlayerPrefs.SetString("giftDateSave", DateTime.Now.AddDays(-2).ToString());
        Assert.Contains("Menus: GiftMenu", Run("background", "foreground", "wait 0.5", "look"));
    }

    [Fact]
    public void J22_GiftRemindersScheduledInBackgroundAndCancelledOnReturn()
    {
        Launch();
        int hour = DateTime.Now.Hour;
        string sent = Run("background");
        var hours = Regex.Matches(sent, "Notification [0-9]+ in ([0-9]+) h").Select(m => int.Parse(m.Groups[1].Value)).ToList();
        // If the hour is 15, the first reminder is in 5 h (today at 20:00) and the rest are 29,
        // 53, 77, 101, 125 and 149 h, seven in all. At 21:00 the same-day entry is dropped,
        // leaving six.
        var expected = Enumerable.Range(0, 6).Select(i => 24 - hour + 20 + 24 * i).ToList();
        if (hour < 20)
            expected.Insert(0, 20 - hour);
        Assert.Equal(expected, hours);
        // The scheduled ids are stored as one pipe-separated string, one id per reminder.
        Assert.Equal(expected.Count, PlayerPrefs.GetString("AndroidNotificationIdList").Split('|').Length);

        // Returning to the foreground cancels every reminder that was scheduled.
        Assert.Equal(expected.Count, Regex.Matches(Run("foreground"), "Notification [0-9]+ cancelled").Count);
    }

    [Fact]
    public void J23_LeaderboardAndAchievements()
    {
        Launch();
        string board = Run("click LeaderboardBtn");
        Assert.Contains("Play Games: signed in", board);
        Assert.Contains("Play Games leaderboard:", board);
        Run("click StartBtn", "wait 1");
        Crash();
        Assert.Matches("Play Games: score [0-9]+ sent to leaderboard_main", Run("wait 3", "click RestartBtn", "wait 0.5"));

        GameCenterController gameCenter = GameCenterController.instance;
        gameCenter.UnlockAchievement(GameCenterController.Achievements.tooHard);
        gameCenter.IncreaseAchievement(GameCenterController.Achievements.score_1, 2);
        gameCenter.UnlockAchievement(GameCenterController.Achievements.lavaBurn);
        gameCenter.ShowAchievementUI();
        // Unlocked achievements report progress 100, while an increased one reports the amount
        // given.
        Assert.Contains("Play Games achievements: achievement_tooHard 100, achievement_score_1 2, achievement_lavaBurn 100", Printed);
        gameCenter.LogOut();
        // LogOut stores "-1", and the next launch does not sign in; SwitchGameCenterStatus
        // restores "1", and the launch after it signs in.
        Assert.Equal("-1", PlayerPrefs.GetString("GCStatus"));
        Assert.DoesNotContain("signed in", Launch());

        GameCenterController.instance.SwitchGameCenterStatus();
        Assert.Equal("1", PlayerPrefs.GetString("GCStatus"));
        GameCenterController.instance.SignIn();
        Assert.Contains("Play Games: signed in", Launch());
    }

    [Fact]
    public void J24_AnalyticsMilestonesOnceFirebaseIsAvailable()
    {
        // The preset gives four earlier sessions and a first launch six days ago. An event sent
        // before Ready must never be printed.
        Start(true, () =>
        {
            PlayerPrefs.SetInt("sessionsTotalPlayed", 4);
            PlayerPrefs.SetString("firstLaunchDateSave", DateTime.Now.AddDays(-6).ToString());
        });
        FirebaseController.SendEvent("early_event");
        Ready();
        Assert.DoesNotContain("early_event", Printed);

        string first = Run("click StartBtn");
        foreach (string service in new[] { "Firebase", "Facebook" })
        {
            // The fifth play triggers the gameplays_5 milestone, and six days of age trigger both
            // the 3-day and 5-day events, on each of the two services.
            Assert.Contains(service + " event: user_gameplays_5 amount=5", first);
            Assert.Contains(service + " event: users_3day", first);
            Assert.Contains(service + " event: users_5day", first);
        }
        Run("click PauseBtn", "click HomeBtn", "wait 1");
        string second = Run("click StartBtn");
        // A later start reports only the running total and none of the day milestones again.
        Assert.Contains("Firebase event: user_gameplays_total", second);
        Assert.DoesNotContain("day", second);
    }
}
