using Sydevan.Asms2;
using Xunit;

namespace Sydevan.Tests._009;

// Features.json ties tables to licence modules; the refusing licence stand-in holds none.
public class FeatureManagerTests
{
    [Fact]
    public void ProductionTablesNeedTheProductionModule()
    {
        Assert.False(FeatureManager.HasFeature("Table.dbo.ProductionOrders.P5_Priority"));
        Assert.Equal("GEN_PRODUCTION", FeatureManager.GetFeatureCondition("Table.dbo.ProductionOrders.P5_Priority"));
        Assert.True(FeatureManager.HasFeature("Table.dbo.Product.P12_Width"));
        Assert.Equal("True", FeatureManager.GetFeatureCondition("Table.dbo.Unknown.P1_X"));
    }
}
