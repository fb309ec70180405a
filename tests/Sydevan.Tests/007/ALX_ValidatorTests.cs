using ASMS2.Licensing;
using Sydevan.License.Info.ALX;
using Xunit;

namespace Sydevan.Tests._007;

// ALX_Validator's module checks on the refusing licence stand-in: no activation loads, so no module is held.
public class ALX_ValidatorTests
{
    [Fact]
    public void ModuleChecksRefuseWithoutLicence()
    {
        Assert.False(ALX_Validator.HasModule(ALXConstants.GEN_PRODUCTION));
        // A module listed as without key check is refused all the same.
        Assert.True(ALX_Validator.ModuleWithoutKey(ALXConstants.LOC_NOOFLOC));
        Assert.False(ALX_Validator.HasModule(ALXConstants.LOC_NOOFLOC));
        Assert.Equal(0, ALX_Validator.NofModule(ALXConstants.LOC_NOOFLOC));
        Assert.Empty(ALX_Validator.GetAllowedLanguages());
    }

    [Fact]
    public void HasModuleInAlxRefusesAndRestoresNonActiveMode()
    {
        Assert.False(ALX_Validator.HasModuleInALX(ALXConstants.GEN_PRODUCTION));
        Assert.False(ProductLicenseActivation.Default.NonActiveMode);
    }

    [Fact]
    public void LicenseHtmlPageGetsTitleAndApplication()
    {
        var page = ALX_Validator.GetLicenseHtmlPage();
        Assert.Contains("<head><title>SYDEVAN License Information</title>", page);
        Assert.Contains("ASMS2 STOCK", page);
    }
}
