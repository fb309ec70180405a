using System;
using System.Collections.Generic;
using System.IO;
using netDxf.Entities;
using Sydevan.ASF.Manufacturing;
using Sydevan.CAM.ASF.ExpressionContext;
using Sydevan.CAM.CommonExport.LiquidEngine;
using Sydevan.CAM.Expressions.Engines.Javascript;
using Sydevan.CAM.Expressions.Engines.LiquidParser.Entities;
using ExpressionContext = UI.ExpressionEditorEnt.ExpressionContext;
using UI.Expressions;
using UI.windows;
using Xunit;

namespace Sydevan.Tests.P013
{
    public class LiquidContextGeneratorTests
    {
        [Fact]
        public void Examples_FollowTheKindAndTheContext()
        {
            var drill = Assert.IsType<ContextR41>(LiquidContextGenerator.GetExample("drill", ExpressionContext.R41));
            Assert.Equal("DRILL", drill.Operation.FUNCTNAME);
            Assert.Equal("36", drill.Previous.Operation.X);
            Assert.Same(drill, LiquidContextGenerator.GetExample("no such kind", ExpressionContext.R41));
            Assert.NotSame(drill, LiquidContextGenerator.GetExample(nameof(LiquidContextType.Groove), ExpressionContext.R41));

            Assert.IsType<JavaScriptLayoutTsContextCAM>(LiquidContextGenerator.GetExample(nameof(LiquidContextType.CollectionLabel), ExpressionContext.ASF_TS));
            Assert.Throws<NotImplementedException>(() => LiquidContextGenerator.GetExample("drill", ExpressionContext.ASF_2D));
        }
    }

    public class ContextGeneratorTests
    {
        [Fact]
        public void ScriptContext_DeclaresTheRootAsDataAndItsPropertiesAsConstants()
        {
            Assert.Null(ContextGenerator.GetContext((object)null, "x", null, null, null));

            var context = ContextGenerator.GetContext(new JavaScriptCutTsContextCAM(), "input.coordinate");
            Assert.Equal("input.coordinate", context.Expression.Input);
            Assert.Contains("const data", context.Expression.Context);
            Assert.DoesNotContain("const input", context.Expression.Context);
            Assert.Contains("const layout", context.Expression.Context);
        }

        [Fact]
        public void Script_WrittenWithTheDeclaredNames_EvaluatesAsTheJsFilterTesterDoes()
        {
            var cut = new JavaScriptCut2DContextCAM { input = new Cut2D(), Layout = new Layout2D { id = 7 } };
            Assert.Equal("14", new JavascriptEngine().Evaluate<object>(cut, "data.Layout.id + layout.id")?.ToString());
        }
    }

    public class LiquidPreviewTests
    {
        [Fact]
        public void HeaderFooterPreview_ReachesTheExportResultsOwnMembers()
        {
            var results = new List<ExportResultCncMock>
            {
                new ExportResultCncMock { Path = @"C:\temp\myfirstFile.cnc", IsNesting = false },
                new ExportResultCncMock { Path = @"C:\temp\mySecondFile.cnc", IsNesting = true }
            };
            Assert.Equal(@"[C:\temp\myfirstFile.cnc|false][C:\temp\mySecondFile.cnc|true]",
                new FluidLiquidParser().SolveCollection("{% for r in collection %}[{{ r.Path }}|{{ r.IsNesting }}]{% endfor %}", results));
        }
    }

    public class DxfCalculatorTests
    {
        private class Line : EntityObject
        {
            public double Length { get; set; } = 12.5;
        }

        [Fact]
        public void Drawing_IsReadIntoRows_AndAnExpressionIsEvaluatedOnTheEntity()
        {
            var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "part.dxf");
            File.WriteAllText(file, "0\nEOF\n");
            Assert.Empty(new DxfEntityCalculator(file).Entities);
            Assert.Throws<FileNotFoundException>(() => new DxfEntityCalculator(file + ".missing"));

            var row = new DxfInput(new Line()) { Expression = "[Length] * 2" };
            Assert.Equal(("Line", "0", "25"), (row.Name, row.LayerName, row.Result));
            row.Expression = "[Nope]";
            Assert.Equal("error", row.Result);
        }
    }
}
