/*
 * Reads config values through DataController after launch. It checks that an array value splits
 * into rows, that an unknown key gives 0 or null and prints "No such key", and that a decimal
 * parses the same under a German culture.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using SimpleJSON;
using Xunit;

public class DataTests : GameTest
{
    [Fact]
    public void J26_ConfigValuesAndUnknownKeys()
    {
        Launch();
        Assert.Equal(2f, DataController.GetFloatValue("BoatSpeedBase"));
        Assert.Equal(3, DataController.GetIntValue("EnemyShipHP"));
        List<List<string>> table = JSONUtils.GetArrayParamsData(DataController.GetStringValue("BottleSpawnTimeArray"));
        Assert.Equal(new List<string> { "3", "4" }, table[0]);

        Assert.Equal(0f, DataController.GetFloatValue("NoSuchKey"));
        Assert.Null(DataController.GetStringValue("NoSuchKey"));
        Assert.Contains("No such key: NoSuchKey", Printed);

        CultureInfo device = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        float thirstSpeed = DataController.GetFloatValue("ThirstDecreaseSpeed");
        // Restored before the assert, so a failing check cannot leave de-DE, with its comma
        // decimal separator, set for later tests.
        CultureInfo.CurrentCulture = device;
        Assert.Equal(0.04f, thirstSpeed);
    }
}
