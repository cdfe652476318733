/*
 * Checks ProductInfo product names for each Flavor and the VeeConstants conversions between short
 * codes and the ExecutionMode and ViewMode enums. Unknown inputs in either direction must raise
 * ArgumentException.
 */
using System;
using Agilent.Vee.ObjectModel;
using Agilent.Vee.VeerunInterop;
using Xunit;

public class VeeDefsTests
{
    [Fact]
    public void ProductNamesPerFlavor()
    {
        Assert.Equal("VEE Pro", ProductInfo.GetProductName(Flavor.VeeClassic));
        Assert.Equal("VEE Express", ProductInfo.GetProductName(Flavor.VeeExpress));
        Assert.Equal("VEE Pro RunTime", ProductInfo.GetProductName(Flavor.VeeRunOnly));
        Assert.Equal("Agilent VEE Student", ProductInfo.GetFullProductName(Flavor.VeeStudent));
        // 3 is not accepted as a flavor here, so the lookup throws.
        Assert.Throws<ArgumentException>(() => ProductInfo.GetFullProductName(3));
    }

    [Fact]
    public void ExecutionModesConvertBothWays()
    {
        // Each power-of-two code from 1 to 64 maps to one mode and back to the same code.
        foreach (short code in new short[] { 1, 2, 4, 8, 16, 32, 64 })
        {
            Assert.Equal(code, VeeConstants.ConvertExecutionModeToShort(VeeConstants.ConvertShortToExecutionMode(code)));
        }
        Assert.Equal(ExecutionMode.ComServerOnlyLocal, VeeConstants.ConvertShortToExecutionMode(8));
        // 3 is the sum of codes 1 and 2, yet it is rejected, so codes are not treated as
        // combinable flags.
        Assert.Throws<ArgumentException>(() => VeeConstants.ConvertShortToExecutionMode(3));
        Assert.Throws<ArgumentException>(() => VeeConstants.ConvertExecutionModeToShort((ExecutionMode)99));
    }

    [Fact]
    public void ViewModesFromTheirCodes()
    {
        Assert.Equal(ViewMode.Detail, VeeConstants.ConvertShortToViewMode(0));
        Assert.Equal(ViewMode.Panel, VeeConstants.ConvertShortToViewMode(1));
        // Only 0 and 1 are view-mode codes.
        Assert.Throws<ArgumentException>(() => VeeConstants.ConvertShortToViewMode(2));
    }
}
