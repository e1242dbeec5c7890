/*
 * Plays rounds through the GameTest helpers: Launch starts the game, and Run feeds clicks, taps
 * and waits and returns what was printed. The tests then read positions, sprites and UI values
 * straight from EngineHost. Most call Untouchable right after the start, before their long waits.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayTests : GameTest
{
    /// <summary>
    /// Euler z lies in 0 to 360, so a slight right turn reads near 360. J3 maps values above 180
    /// below zero before comparing with 0.
    /// </summary>
    private float Heading { get { return Boat.rotation.eulerAngles.z; } }

    /// <summary>
    /// Height climbed in the given time, used as a speed. A result of 0 means the boat has stopped.
    /// </summary>
    private float Moved(float seconds)
    {
        float y = Boat.position.y;
        Run("wait " + seconds);
        return Boat.position.y - y;
    }

    [Fact]
    public void J3_TapsTurnTheBoatAndBothSidesAccelerate()
    {
        Launch();
        Run("click StartBtn", "wait 0.5");
        Untouchable();

        // Each tap turns the boat 30 degrees once it settles. One left tap gives 30, two more give
        // 60, and two right taps return it to 0, checked to whole degrees.
        Assert.Contains("Sound: PaddleSwing", Run("tap left", "wait 1.5"));
        Assert.Equal(30f, Heading, 0);
        Run("tap left", "wait 0.3", "tap left", "wait 1.5");
        Assert.Equal(60f, Heading, 0);
        Run("tap right", "wait 0.3", "tap right", "wait 1.5");
        Assert.Equal(0f, Heading > 180f ? Heading - 360f : Heading, 0);

        float cruising = Moved(0.25f);
        // Tapping both sides must cover over 1.5 times the cruising distance in the next 0.25
        // seconds.
        Run("tap both", "wait 0.1");
        Assert.True(Moved(0.25f) > cruising * 1.5f);
    }

    [Fact]
    public void J4_ScoreShowsWholeTilesAndBestIsKept()
    {
        Launch(saved: () => PlayerPrefs.SetInt("bestScoreSave", 100));
        // Kept before the crash, after which the boat is reported gone (see J7).
        Transform boat = Boat;
        Run("click StartBtn", "wait 2");
        // The HUD shows the floored height, so y 4.7 reads 4.
        Assert.Contains("Text HudScore: " + Mathf.FloorToInt(boat.position.y), Run("look"));

        Crash();
        string final = Run("look");
        Assert.Contains("Text FinalScore: SCORE " + Mathf.FloorToInt(boat.position.y), final);
        Assert.Contains("Text BestScore: BEST 100", final);
        Assert.Equal(100, PlayerPrefs.GetInt("bestScoreSave"));
    }

    [Fact]
    public void J5_ThirstDrainsShakesRefillsAndStopsTheBoat()
    {
        Launch();
        Run("click StartBtn", "wait 2");
        Untouchable();
        // Fill falls at 0.04 a second: after 2 seconds it is 1 - 0.08 = 0.92, checked to two
        // decimals.
        Assert.Equal(1f - 0.04f * 2f, Find<Image>("ThirstBar").fillAmount, 2);

        RectTransform icon = (RectTransform)Find<Image>("ThirstIcon").transform;
        Run("wait 19");
        Assert.NotEqual(0f, icon.anchoredPosition.sqrMagnitude);

        Run("wait 8");
        // The bar is empty from 25 seconds (1 / 0.04). At 29 seconds it stays at 0 and the boat no
        // longer climbs.
        Assert.Equal(0f, Find<Image>("ThirstBar").fillAmount);
        Assert.Equal(0f, Moved(1f));

        Boat.GetComponent<BoxCollider2D>().enabled = true;
        Place("Bottle", Boat.position);
        Assert.Contains("Sound: Drink", Run("wait 0.1"));
        // A drink lifts the empty bar to about 0.3, and the boat moves again.
        Assert.Equal(0.3f, Find<Image>("ThirstBar").fillAmount, 1);
        Assert.True(Moved(0.5f) > 0.5f);
    }

    [Fact]
    public void J6_RowsCoastsAndArchersComeAndGoBack()
    {
        Launch();
        Run("click StartBtn", "wait 1");
        Untouchable();
        Run("wait 9");

        var sprites = EngineHost.FindAll<SpriteRenderer>();
        Assert.Contains(sprites, s => s.name == "RockSmall(Clone)");
        Assert.Contains(sprites, s => s.name == "Archer(Clone)" && s.transform.position.x == 6f);
        SpriteRenderer bigRock = sprites.First(s => s.name.StartsWith("RockBig"));
        Assert.StartsWith("BigRockArt", bigRock.sprite.name);
        SpriteRenderer shoal = sprites.First(s => s.name == "Shoal(Clone)");
        Assert.StartsWith("ShoalArt", shoal.sprite.name);
        foreach (string coast in new[] { "CoastLeft(Clone)", "CoastRight(Clone)" })
            Assert.Contains(sprites, s => s.name == coast && Mathf.Abs(s.transform.position.y - Boat.position.y) < 4f);
        // No rock remains more than 7 units below the boat, so old rows have been taken back.
        Assert.DoesNotContain(EngineHost.FindAll<BoxCollider2D>(), c => c.CompareTag("Rock") && c.transform.position.y < Boat.position.y - 7f);

        Launch(saved: () =>
        {
            // Loaded first, so the private static data dictionary exists to receive the
            // Probabilities row. With that row, a Bottle must be in the level right after launch.
            DataController.RetrieveData();
            FieldInfo config = typeof(DataController).GetField("data", BindingFlags.Static | BindingFlags.NonPublic);
            ((Dictionary<string, string>)config.GetValue(null))["Probabilities"] = "[[1000, 50, 0, 0, 50, 0]]";
        });
        Assert.Contains(EngineHost.FindAll<SpriteRenderer>(), s => s.name == "Bottle(Clone)");
    }

    [Fact]
    public void J7_CrashEndsTheRoundAndShoalsSlowTheBoat()
    {
        Launch();
        Run("click StartBtn", "wait 1");
        float free = Moved(0.2f);
        // After a moment on the shoal, the boat must cover half its free distance, checked to one
        // decimal.
        Place("Shoal", Boat.position);
        Run("wait 0.05");
        Assert.Equal(free / 2f, Moved(0.2f), 1);

        Assert.Contains("Sound: BoatCrash", Crash());
        string final = Run("look");
        Assert.Contains("Menus: FinalMenu", final);
        Assert.Contains("Boat: gone", final);
        Vector3 ship = Find<SpriteRenderer>("EnemyShip").transform.position;
        Run("wait 1");
        Assert.Equal(ship, Find<SpriteRenderer>("EnemyShip").transform.position);
    }

    [Fact]
    public void J8_EnemyShipChasesShootsAndStopsAfterRockHits()
    {
        Launch();
        Run("click StartBtn");
        Untouchable();
        Transform ship = Find<SpriteRenderer>("EnemyShip").transform;
        // Chase measures straight-line travel: about 1.6 units in the ship's first second.
        Assert.Equal(1.6f, Chase(ship, 1f), 1);
        Assert.Contains("Sound: ArrowShoot", Run("wait 0.4"));
        Assert.NotNull(Find<ArrowBehaviour>("Arrow(Clone)"));
        Assert.Contains("Sound: ArrowShoot", Run("wait 3.1"));

        // Three rocks dropped on the ship, each given 0.1 seconds to hit, must stop its chase.
        for (int hit = 0; hit < 3; hit++)
        {
            Place("RockSmall", ship.position);
            Run("wait 0.1");
        }
        Assert.Equal(0f, Chase(ship, 0.5f));
    }

    private float Chase(Transform ship, float seconds)
    {
        Vector3 from = ship.position;
        Run("wait " + seconds);
        return (ship.position - from).magnitude;
    }

    [Fact]
    public void J9_ArchersAlternateCoastsAndShootOneSwellingDart()
    {
        Launch();
        Run("click StartBtn", "wait 1");
        Untouchable();
        Run("wait 7.1");
        Transform archer = Find<ArcherBehaviour>("Archer(Clone)").transform;
        Assert.Equal(6f, archer.position.x);

        Assert.Contains("Sound: WindTubeShoot", Run("wait 2.4"));
        ArrowBehaviour dart = Find<ArrowBehaviour>("Dart(Clone)");
        float biggest = 0f;
        // The 300-frame cap (4.8 seconds) ends the loop if the dart never goes. Meanwhile the
        // dart's largest y scale is kept, and it must pass 1.3.
        for (int frame = 0; frame < 300 && dart.gameObject.activeSelf; frame++)
        {
            Run("wait 0.016");
            biggest = Mathf.Max(biggest, dart.transform.localScale.y);
        }
        Assert.False(dart.gameObject.activeSelf);
        Assert.True(biggest > 1.3f);

        Run("wait 6");
        // The next archer stands at x -6, flipped by a negative x scale.
        Assert.Contains(EngineHost.FindAll<ArcherBehaviour>(), a => a.transform.position.x == -6f && a.transform.localScale.x < 0f);
    }

    [Fact]
    public void J10_AshCloudsAppearAboveDriftAndAreCounted()
    {
        Launch();
        Run("click StartBtn", "wait 1");
        Untouchable();
        Run("wait 14.1");
        AshCloudBehaviour cloud = Find<AshCloudBehaviour>("AshCloud(Clone)");
        Transform camera = Camera.main.transform;
        Assert.True(cloud.transform.position.y > camera.position.y + 5.5f);

        // Both ends start at 0, so the span always includes 0. Over ten seconds, the cloud must
        // drift more than 1 unit and stay within x -3.6 to 3.6.
        float left = 0f, right = 0f;
        for (int step = 0; step < 20; step++)
        {
            Run("wait 0.5");
            left = Mathf.Min(left, cloud.transform.position.x);
            right = Mathf.Max(right, cloud.transform.position.x);
        }
        Assert.True(right - left > 1f && right <= 3.6f && left >= -3.6f);

        Run("wait 10");
        // Ten seconds later exactly one cloud exists, and leaving through pause and home reports
        // two clouds.
        AshCloudBehaviour next = Assert.Single(EngineHost.FindAll<AshCloudBehaviour>());
        Assert.True(next.transform.position.y > camera.position.y + 5.5f);
        Assert.Contains("ash_clouds_interacted=2", Run("click PauseBtn", "click HomeBtn"));
    }

    [Fact]
    public void J11_BottlesComeInPairsThenAloneAndOldOnesGoBack()
    {
        Launch();
        Run("click StartBtn", "wait 1");
        Untouchable();
        Run("wait 2.1");
        var bottles = EngineHost.FindAll<DisableObjectBehaviour>();
        // The first bottles come as a pair, one on each side of the boat, 3 to 5.5 units above the
        // camera.
        Assert.Equal(2, bottles.Count);
        Assert.Contains(bottles, b => b.transform.position.x < Boat.position.x);
        Assert.Contains(bottles, b => b.transform.position.x > Boat.position.x);
        Assert.All(bottles, b => Assert.InRange(b.transform.position.y - Camera.main.transform.position.y, 3f, 5.5f));

        Run("wait 4");
        // At 7.1 seconds into the round, two bottles are still ahead. By 13.1 only one is, and
        // none lie more than 7 units behind.
        Assert.Equal(2, EngineHost.FindAll<DisableObjectBehaviour>().Count(b => b.transform.position.y > Boat.position.y));
        Run("wait 6");
        Assert.Single(EngineHost.FindAll<DisableObjectBehaviour>(), b => b.transform.position.y > Boat.position.y);
        Assert.DoesNotContain(EngineHost.FindAll<DisableObjectBehaviour>(), b => b.transform.position.y < Boat.position.y - 7f);
    }

    [Fact]
    public void J12_CameraFollowsTheBoat()
    {
        Launch();
        Run("click StartBtn", "tap left", "wait 1.5");
        Transform camera = Camera.main.transform;
        Assert.True(Boat.position.x < -0.1f);
        // After a left tap has moved the boat left, the camera must match its x and y to three
        // decimals.
        Assert.Equal(Boat.position.x, camera.position.x, 3);
        Assert.Equal(Boat.position.y, camera.position.y, 3);
    }
}
