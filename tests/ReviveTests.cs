/*
 * Drives the game through scripted command strings and checks what happens after the boat crashes:
 * spending a saved heart, a rewarded-video revive allowed once per round, a delayed restart, and
 * pause handling. Each test calls Launch, optionally seeding PlayerPrefs first, then feeds
 * commands to Run and asserts on the text that "look" returns or on live scene objects.
 */
using UnityEngine;
using Xunit;

public class ReviveTests : GameTest
{
    [Fact]
    public void J13_HeartRevivesUntilNoneAreLeft()
    {
        // Seeds exactly one saved heart, so a single revive empties the stock and the second crash
        // must switch the screen to the buy option.
        Launch(saved: () => PlayerPrefs.SetInt("heartsAmountSave", 1));
        Transform boat = Boat;
        Transform ship = Find<SpriteRenderer>("EnemyShip").transform;
        Run("click StartBtn", "wait 1.5");
        Crash();
        // The dart is placed near the boat after the crash so the test can check that a revive
        // deactivates hazards already in play.
        GameObject dart = Place("Dart", boat.position + new Vector3(2f, 3f, 0f));
        Assert.Contains("Text ReviveHearts: 1", Run("look"));

        string revived = Run("click UseHeartBtn", "wait 0.5", "look");
        Assert.Contains("Menus: InGameHud", revived);
        Assert.Equal(0, PlayerPrefs.GetInt("heartsAmountSave"));
        // After the revive the boat is expected at x = 0 with its collider off, 14 to 16 units
        // above the enemy ship, and the thirst bar refilled to at least 0.97.
        Assert.Equal(0f, boat.position.x);
        Assert.False(boat.GetComponent<BoxCollider2D>().enabled);
        Assert.InRange(boat.position.y - ship.position.y, 14f, 16f);
        Assert.False(dart.activeSelf);
        Assert.InRange(Find<UnityEngine.UI.Image>("ThirstBar").fillAmount, 0.97f, 1f);

        // Within two seconds the collider must be enabled again, otherwise the second Crash would
        // have nothing to hit.
        Run("wait 2");
        Assert.True(boat.GetComponent<BoxCollider2D>().enabled);
        Crash();
        string broke = Run("look");
        // With zero hearts the counter shows "+", and only the buy button is offered, not the use
        // button.
        Assert.Contains("Text ReviveHearts: +", broke);
        Assert.Contains("BuyHeartsBtn", broke);
        Assert.DoesNotContain("UseHeartBtn", broke);
    }

    [Fact]
    public void J14_AdReviveOnceARound()
    {
        Launch();
        Run("click StartBtn", "wait 1");
        Crash();
        string offer = Run("wait 1", "look");
        Assert.Contains("WatchAdsBtn", offer);
        // One second into the offer, the timer fill must read 0.5 through 0.9-something, so it
        // counts down from full rather than up from empty.
        Assert.Matches("Image ReviveTimer fill 0\\.[5-9]", offer);

        string watched = Run("click WatchAdsBtn", "wait 0.5", "look");
        Assert.Contains("Ads: rewarded video shown", watched);
        Assert.Contains("Menus: InGameHud", watched);

        // A second crash in the same round must not offer the ad again.
        Run("wait 2");
        Crash();
        Assert.DoesNotContain("WatchAdsBtn", Run("wait 0.5", "look"));
    }

    [Fact]
    public void J15_RestartSendsTheTryAndReloads()
    {
        Launch(saved: () => PlayerPrefs.SetString("GCStatus", "1"));
        Run("click StartBtn", "wait 1");
        Crash();
        // At 2.5 s after the crash the restart button is not clickable yet; after another 0.6 s
        // (3.1 s in total) it is.
        Assert.Contains("No clickable button named RestartBtn", Run("wait 2.5", "click RestartBtn"));

        // One restart both reports the finished try to Firebase and submits the score, because
        // GCStatus was seeded as "1" before launch.
        string restart = Run("wait 0.6", "click RestartBtn", "wait 0.1", "look");
        Assert.Contains("Firebase event: user_game_try_completed", restart);
        Assert.Matches("Play Games: score [0-9]+ sent to leaderboard_main", restart);
        Assert.Contains("Menus: MainMenu", restart);
    }

    [Fact]
    public void J16_PauseFreezesResumesAndGoesHome()
    {
        Launch();
        Run("click StartBtn", "wait 1");
        float y = Boat.position.y;
        Assert.Contains("Menus: PauseMenu", Run("click PauseBtn", "wait 4", "look"));
        // While paused, four seconds pass without the boat moving and without any
        // DisableObjectBehaviour existing.
        Assert.Equal(y, Boat.position.y);
        Assert.Empty(EngineHost.FindAll<DisableObjectBehaviour>());

        Assert.Contains("Menus: InGameHud", Run("click ContinueBtn", "wait 0.5", "look"));
        Assert.True(Boat.position.y > y);
        // Sending the app to the background mid-round opens the pause menu, and Home from there
        // returns to the main menu.
        Assert.Contains("Menus: PauseMenu", Run("background", "wait 0.5", "look"));
        Assert.Contains("Menus: MainMenu", Run("foreground", "click HomeBtn", "wait 0.2", "look"));
    }
}
