/*
 * Opens the hearts offer, checks that an unpaid purchase changes nothing and that a paid one adds
 * the pack, then confirms the bought hearts appear on the revive screen.
 */
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests : GameTest
{
    [Fact]
    public void J19_HeartsOfferOpensSellsAndCloses()
    {
        Launch();
        string offer = Run("click HeartsBtn", "wait 0.5", "look");
        Assert.Contains("Text OfferText: Buy 10 hearts for revive?", offer);
        Assert.Contains("Text OfferHearts: 3 hearts", offer);

        Assert.Contains("Store: hearts_pack_10 not paid", Run("click OfferBuyBtn"));
        Assert.Equal(3, DataController.heartsAmount);

        Store.pays = true;
        // The paid pack adds 10 to the default 3, giving 13.
        Assert.Contains("Text OfferHearts: 13 hearts", Run("click OfferBuyBtn", "look"));
        Assert.DoesNotContain("HeartsOffer", Run("click CloseBtn", "wait 0.5", "look"));
        Run("click StartBtn", "wait 0.5");
        Crash();
        Assert.Contains("Text ReviveHearts: 13", Run("look"));
    }
}
