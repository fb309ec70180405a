using Sydevan.Asms2;
using Sydevan.Data.Business;
using System.Collections.Generic;
using Xunit;

namespace Sydevan.Tests._009;

// The product's expressions (formulas, trigger and sync mappings, workflow arguments) as Asms2DbContext.Init hands them on.
public class EvaluatorTests
{
    static EvaluatorTests() => Asms2DbContext.Init();

    [Fact]
    public void EvaluatesOverDictionariesAndObjects()
    {
        Assert.Equal(7, Context.Evaluator("[A] * 2 + 1", new Dictionary<string, object> { { "A", 3 } }));
        Assert.Equal("P-12", Context.Evaluator("Concat([Code], '-', ToStr([Size]))", new { Code = "P", Size = 12 }));
        Assert.Equal(true, Context.Evaluator("[Size] > 10 And [Code] = 'P'", new { Code = "P", Size = 12 }));
        // Coalesce is the product's own function, registered by Init.
        Assert.Equal("none", Context.Evaluator("Coalesce([A], 'none')", new Dictionary<string, object> { { "A", null } }));
    }

    [Fact]
    public void BadExpressionsAreInvalid()
    {
        // Mappings are checked with every column bound to null: only the structure counts.
        var columns = new Dictionary<string, object> { { "Qty", null }, { "Code", null } };
        Assert.Null(Context.Evaluator("[Qty] * 2", columns));
        Assert.Null(Context.Evaluator("Upper([Code])", columns));
        Assert.Same(Context.InvalidExpression, Context.Evaluator("[Other] * 2", columns));
        Assert.Same(Context.InvalidExpression, Context.Evaluator("[A] +", new Dictionary<string, object> { { "A", 1 } }));
        Assert.Same(Context.InvalidExpression, Context.Evaluator("[Missing] = 1", new { Code = "P" }));
    }
}
