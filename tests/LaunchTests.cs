/*
 * Starts the game fresh and checks its first screens: the main menu after a short delay with the
 * level laid out around the volcano, the HUD and a gameplay event once Start is clicked, and the
 * tutorial steps on a first run only.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LaunchTests : GameTest
{
    [Fact]
    public void J1_LaunchShowsMainMenuAndLaysOutTheLevel()
    {
        Start(false, null);
        // The main menu is still hidden at 0.45 seconds and must be up by 0.95.
        Assert.DoesNotContain("MainMenu", Run("wait 0.45", "look"));
        Assert.Contains("Menus: MainMenu", Run("wait 0.5", "look"));

        var sprites = EngineHost.FindAll<SpriteRenderer>();
        SpriteRenderer volcano = Assert.Single(sprites, s => s.name == "Volcano(Clone)");
        // The volcano instance sits at y -5.5 + 5 = -0.5.
        Assert.Equal(-5.5f + 5f, volcano.transform.position.y);
        foreach (string coast in new[] { "CoastLeft(Clone)", "CoastRight(Clone)" })
            Assert.True(sprites.Where(s => s.name == coast).Max(s => s.transform.position.y) + 4f > 5.5f);
    }

    [Fact]
    public void J2_StartShowsHudAndRunsTheClock()
    {
        Launch();
        string shown = Run("click StartBtn", "wait 0.5", "look");
        Assert.Contains("Menus: InGameHud", shown);
        Assert.Contains("Text HudScore: 0", shown);
        Assert.Contains("Facebook event: user_gameplays_total", shown);
        Assert.True(Boat.position.y > 0.5f);
    }

    [Fact]
    public void J17_TutorialRunsOnceThroughItsSteps()
    {
        Launch(tutorialDone: false);
        Assert.Contains("Step1Btn", Run("click StartBtn", "wait 0.5", "look"));
        Assert.Contains("Step2Btn", Run("click Step1Btn", "wait 0.5", "look"));
        // Past step one, the boat has been turned more than 10 degrees.
        Assert.True(Boat.rotation.eulerAngles.z > 10f);
        Assert.Contains("Step3LeftBtn", Run("click Step2Btn", "wait 0.5", "look"));

        // Tapping both step-three buttons must bring a bottle and a small rock into the level
        // within 0.1 seconds.
        string accelerated = Run("click Step3LeftBtn", "click Step3RightBtn", "wait 0.1", "look");
        Assert.Contains("Sprite Bottle(Clone)", accelerated);
        Assert.Contains("Sprite RockSmall(Clone)", accelerated);
        Assert.Contains("Sprite StartTip", Run("wait 1.5", "look"));
        Assert.Contains("Image ThirstTip", Run("wait 1", "click Step4Btn", "look"));
        Assert.Contains("Sprite ShipTip", Run("wait 1", "click Step4Btn", "look"));

        string finished = Run("wait 1", "click Step4Btn", "wait 0.5", "look");
        Assert.Contains("Firebase event: user_completed_tutorial", finished);
        Assert.Contains("Facebook event: user_completed_tutorial", finished);
        Assert.DoesNotContain("Tip", finished);
        Assert.Equal(1, PlayerPrefs.GetInt("tutorialSave"));

        Launch(tutorialDone: false);
        // Relaunching must skip the steps, as the tutorial stays done after one full run.
        Assert.DoesNotContain("Step1Btn", Run("click StartBtn", "wait 0.5", "look"));
    }
}
