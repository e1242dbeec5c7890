/*
 * Checks through the printed log that the banner shows at launch and after a crash and hides
 * during play, and that an interstitial shows on the second restart but not the first.
 */
using Xunit;

public class AdsTests : GameTest
{
    [Fact]
    public void J25_BannerOutsidePlayInterstitialEverySecondRestart()
    {
        string launch = Launch();
        Assert.Contains("Ads: banner loaded", launch);
        Assert.Contains("Ads: banner shown", launch);
        Assert.Contains("Ads: banner hidden", Run("click StartBtn", "wait 0.5"));
        Assert.Contains("Ads: banner shown", Crash());
        Assert.DoesNotContain("interstitial shown", Run("wait 3", "click RestartBtn", "wait 1"));

        Run("click StartBtn", "wait 0.5");
        Crash();
        Assert.Contains("Ads: interstitial shown", Run("wait 3", "click RestartBtn", "wait 1"));
    }
}
