/*
 * Checks single game rules in isolation, either by calling helper classes directly or by driving a
 * launched game. The helpers covered are the event bus, the intercept math and the JSON utilities.
 * The timing rules covered are the daily gift hour, the two-sided tap window, sound repeat rate
 * and ad offer expiry, along with how saved data survives a relaunch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class RuleTests : GameTest
{
    [Fact]
    public void HandlerMayUnsubscribeWhileItsEventPublishes()
    {
        BaseEvent plain = new BaseEvent();
        BaseEvent<int> carrying = new BaseEvent<int>();
        int calls = 0;
        Subscription first = null, second = null;
        // This handler removes itself in the middle of Publish, and the other subscriber of the
        // same publish must still run.
        first = plain.Subscribe(() => { calls++; first.Unsubscribe(); });
        plain.Subscribe(() => calls++);
        second = carrying.Subscribe(value => { calls += value; second.Unsubscribe(); });
        carrying.Subscribe(value => calls += value);

        plain.Publish();
        plain.Publish();
        carrying.Publish(10);
        carrying.Publish(10);
        // Each event publishes twice. The self-removing handler counts only on the first publish,
        // so plain gives 1 + 2 = 3 and carrying gives 10 + 20 = 30.
        Assert.Equal(3 + 30, calls);
    }

    [Fact]
    public void InterceptMeetsTheTargetOrIsNaN()
    {
        Vector3 target = new Vector3(0f, 10f, 0f);
        Vector3 velocity = new Vector3(2f, 0f, 0f);
        // The shooter sits at the origin with shot speed 4, and the target at (0, 10) moves at 2
        // along x. Solving |(2t, 10)| = 4t gives 12t² = 100, so t ≈ 2.887 and aim ≈ (5.77, 10)
        // with magnitude ≈ 11.55 = 4t.
        Vector3 aim = InterceptCalculator.FirstOrderIntercept(Vector3.zero, Vector3.zero, 4f, target, velocity);
        float time = (aim - target).magnitude / velocity.magnitude;
        Assert.Equal(4f * time, aim.magnitude, 3);

        // The target flees along y at 3 while the shot travels at only 1, so it is never reached
        // and every component comes back NaN.
        Vector3 none = InterceptCalculator.FirstOrderIntercept(Vector3.zero, Vector3.zero, 1f, target, new Vector3(0f, 3f, 0f));
        Assert.True(float.IsNaN(none.x) && float.IsNaN(none.y) && float.IsNaN(none.z));
    }

    [Fact]
    public void GiftOpensPastTheEveningHourOrAfterADay()
    {
        DateTime now = DateTime.Now;
        Launch(saved: () => PlayerPrefs.SetString("giftDateSave", now.Date.ToString()));
        // A saved date of today at midnight shows the gift only once the current hour reaches
        // HOUR_FOR_GIFT.
        Assert.Equal(now.Hour >= GiftMenuBehaviour.HOUR_FOR_GIFT, Run("look").Contains("GiftMenu"));

        Launch(saved: () => PlayerPrefs.SetString("giftDateSave", now.AddHours(-23).ToString()));
        // A save 23 hours old counts only if 20:00 fell between then and now; for example, 21:00
        // yesterday to 20:00 today does not qualify, because the earlier hour is already past 20.
        bool crossedEvening = now.AddHours(-23).Hour < 20 && now.Hour >= 20;
        Assert.Equal(crossedEvening, Run("look").Contains("GiftMenu"));

        // Anything older than a day always shows the gift.
        Launch(saved: () => PlayerPrefs.SetString("giftDateSave", now.AddHours(-25).ToString()));
        Assert.Contains("GiftMenu", Run("look"));
    }

    [Fact]
    public void NoRemindersWhenNotificationsAreOff()
    {
        Launch(saved: () => PlayerPrefs.SetInt("notificSave", 0));
        Assert.DoesNotMatch("Notification [0-9]+ in", Run("background"));
    }

    [Fact]
    public void SavedDataRulesAcrossLaunches()
    {
        Launch();
        Assert.Equal(3, DataController.heartsAmount);
        // This saves 3 − 5 = −2 hearts, yet the relaunch must read 0. The best score must stay 10
        // after a lower 4 is reported.
        DataController.heartsAmount -= 5;
        DataController.UpdateScore(10);
        DataController.UpdateScore(4);
        Run("click StartBtn", "click PauseBtn", "click HomeBtn", "wait 0.5", "click StartBtn");

        Launch();
        Assert.Equal(0, DataController.heartsAmount);
        Assert.Equal(10, DataController.GetBestScore());
        // Both StartBtn clicks count, so two sessions are stored.
        Assert.Equal(2, DataController.sessionsTotalPlayed);
    }

    [Fact]
    public void JsonParamsAndSavedConfig()
    {
        Launch();
        // An object with no array yields nothing, and object values keep their raw JSON text,
        // including the quotes around strings.
        Assert.Empty(JSONUtils.GetArrayParamsData("{\"a\": 1}"));
        Dictionary<string, string> parameters = JSONUtils.GetJSObjectParamsData("{\"name\": \"boat\", \"rows\": [1, 2]}");
        Assert.Equal("\"boat\"", parameters["name"]);
        Assert.Equal("[1, 2]", parameters["rows"]);

        // The config is written under persistentDataPath and read back as rows of strings, so row
        // 1, column 0 is "3".
        JSONUtils.SaveJSONConfig("saved.json", JSON.Parse("[[1, 2], [3, 4]]").AsArray);
        string saved = File.ReadAllText(Path.Combine(Application.persistentDataPath, "saved.json"));
        Assert.Equal("3", JSONUtils.GetArrayParamsData(saved)[1][0]);
    }

    [Fact]
    public void TutorialNeedsBothSidesWithinATenthOfASecond()
    {
        Launch(tutorialDone: false);
        Run("click StartBtn", "wait 0.5", "click Step1Btn", "wait 0.5", "click Step2Btn", "wait 0.5");
        // A 0.2 s gap between the two sides is too slow, so step 3 stays on screen; a 0.05 s gap
        // passes it.
        Assert.Matches("Buttons:.*Step3LeftBtn", Run("click Step3LeftBtn", "wait 0.2", "click Step3RightBtn", "wait 0.2", "look"));
        Assert.DoesNotMatch("Buttons:.*Step3LeftBtn", Run("click Step3LeftBtn", "wait 0.05", "click Step3RightBtn", "wait 0.1", "look"));
    }

    [Fact]
    public void TapsOnBothSidesWithinTheWindowAccelerateOnce()
    {
        Launch();
        Run("click StartBtn", "wait 0.5");
        // Taps 0.05 s apart produce one swing and keep the boat within one degree of straight;
        // taps 0.2 s apart count as two separate swings.
        Assert.Single(Regex.Matches(Run("tap left", "wait 0.05", "tap right", "wait 0.3"), "PaddleSwing"));
        Assert.InRange(Boat.rotation.eulerAngles.z, 0f, 1f);
        Assert.Equal(2, Regex.Matches(Run("tap left", "wait 0.2", "tap right", "wait 0.3"), "PaddleSwing").Count);
    }

    [Fact]
    public void SoundsRepeatNoFasterThanAQuarterOfTheClip()
    {
        Launch(tutorialDone: false);
        Run("click StartBtn", "wait 0.5", "click Step1Btn", "wait 0.5", "click Step2Btn", "wait 0.5");
        string accelerating = Run("click Step3LeftBtn", "click Step3RightBtn", "wait 1.5");
        // Holding acceleration for 1.5 s must produce between 13 and 17 swing sounds, so repeats
        // are throttled but not suppressed.
        Assert.InRange(Regex.Matches(accelerating, "PaddleSwing").Count, 13, 17);
    }

    [Fact]
    public void AdReviveOfferRunsOutAfterFiveSeconds()
    {
        Launch();
        Run("click StartBtn", "wait 1");
        Crash();
        // Five seconds after the crash the ad button is gone.
        Assert.Contains("No clickable button named WatchAdsBtn", Run("wait 5", "click WatchAdsBtn"));
    }
}
