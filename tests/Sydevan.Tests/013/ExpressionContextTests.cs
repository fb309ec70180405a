/*
 * Exercises the expression tooling in five parts. Example objects for liquid templates are chosen
 * by kind and context. Script contexts and field lists are built from a root object. A script is
 * evaluated in the JavaScript engine. A liquid loop runs over export results. Criteria are
 * evaluated against each entity of a small DXF drawing.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using Sydevan.ASF.Manufacturing;
using Sydevan.CAM.ASF.ExpressionContext;
using Sydevan.CAM.CommonExport.LiquidEngine;
using Sydevan.CAM.Expressions.Engines.Javascript;
using Sydevan.CAM.Expressions.Engines.LiquidParser.Entities;
using ExpressionContext = UI.ExpressionEditorEnt.ExpressionContext;
using UI.Expressions;
using UI.windows;
using Xunit;

namespace Sydevan.Tests._013
{
    public class LiquidContextGeneratorTests
    {
        [Fact]
        public void Examples_FollowTheKindAndTheContext()
        {
            var drill = Assert.IsType<ContextR41>(LiquidContextGenerator.GetExample("drill", ExpressionContext.R41));
            Assert.Equal("DRILL", drill.Operation.FUNCTNAME);
            // The drill example has a previous operation, so templates can reach
            // Previous.Operation.
            Assert.Equal("36", drill.Previous.Operation.X);
            // An unknown kind returns the very same object as the drill example, so examples are
            // shared instances rather than copies.
            Assert.Same(drill, LiquidContextGenerator.GetExample("no such kind", ExpressionContext.R41));
            Assert.NotSame(drill, LiquidContextGenerator.GetExample(nameof(LiquidContextType.Groove), ExpressionContext.R41));

            Assert.IsType<JavaScriptLayoutTsContextCAM>(LiquidContextGenerator.GetExample(nameof(LiquidContextType.CollectionLabel), ExpressionContext.ASF_TS));
            // The 2D context throws even for a kind that R41 knows.
            Assert.Throws<NotImplementedException>(() => LiquidContextGenerator.GetExample("drill", ExpressionContext.ASF_2D));
        }
    }

    public class ContextGeneratorTests
    {
        [Fact]
        public void ScriptContext_DeclaresTheRootAsDataAndItsPropertiesAsConstants()
        {
            // A null root gives a null context.
            Assert.Null(ContextGenerator.GetContext((object)null, "x", null, null, null));

            var context = ContextGenerator.GetContext(new JavaScriptCutTsContextCAM(), "input.coordinate");
            Assert.Equal("input.coordinate", context.Expression.Input);
            Assert.Contains("const data", context.Expression.Context);
            // The root is declared as data, and its members, such as layout, are declared as
            // constants, but input is not.
            Assert.DoesNotContain("const input", context.Expression.Context);
            Assert.Contains("const layout", context.Expression.Context);
        }

        [Fact]
        public void FieldList_OffersWhatTheDeclarationsDeclare()
        {
            dynamic part = new ExpandoObject();
            part.Width = 600;
            part.Material = "MDF";
            var fields = ContextGenerator.GetContext((object)part, null, null, null).Ui[0].content;
            // Expando members are offered as input paths in the order they were added.
            Assert.Equal(new[] { "input.Width", "input.Material" }, fields.Select(f => f.expression));

            var asf = ContextGenerator.GetContext(new JavaScriptCutTsContextCAM());
            Assert.Contains("const data", asf.Expression.Context);
            // For a typed context, the fields are offered under data.
            Assert.Equal(new[] { "data.input", "data.Layout" }, asf.Ui[0].content.Select(f => f.expression));
        }

        [Fact]
        public void Script_WrittenWithTheDeclaredNames_EvaluatesAsTheJsFilterTesterDoes()
        {
            var cut = new JavaScriptCut2DContextCAM { input = new Cut2D(), Layout = new Layout2D { id = 7 } };
            // Both names reach the same layout, whose id is 7, so 7 + 7 gives 14.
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
            // The list is exposed to the template as collection, and booleans are rendered in
            // lower case.
            Assert.Equal(@"[C:\temp\myfirstFile.cnc|false][C:\temp\mySecondFile.cnc|true]",
                new FluidLiquidParser().SolveCollection("{% for r in collection %}[{{ r.Path }}|{{ r.IsNesting }}]{% endfor %}", results));
        }
    }

    public class DxfCalculatorTests
    {
        [Fact]
        public void Drawing_IsReadIntoRows_AndACriteriaIsEvaluatedPerEntity()
        {
            var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "part.dxf");
            // DXF group codes: 0 starts an entity, 8 gives its layer, 10/20/30 and 11/21/31 give
            // points, and 40 gives a radius.
            File.WriteAllText(file, string.Join("\n", "0", "SECTION", "2", "ENTITIES",
                "0", "LINE", "8", "Walls", "10", "0", "20", "0", "30", "0", "11", "100", "21", "0", "31", "0",
                "0", "POINT", "8", "Walls", "10", "5", "20", "5", "30", "0",
                "0", "CIRCLE", "8", "Holes", "10", "50", "20", "50", "30", "0", "40", "25",
                "0", "ENDSEC", "0", "EOF"));
            Assert.Throws<FileNotFoundException>(() => new DxfEntityCalculator(file + ".missing"));

            var rows = new DxfEntityCalculator(file).Entities;
            // Only the LINE and CIRCLE entities become rows; the POINT is not listed.
            Assert.Equal(new[] { ("Line", "Walls"), ("Circle", "Holes") }, rows.Select(r => (r.Name, r.LayerName)));
            rows.ForEach(r => r.Expression = "[Radius] > 10");
            // The line has no Radius, so its criteria result is the text error, while the circle's
            // radius of 25 gives True.
            Assert.Equal(new[] { "error", "True" }, rows.Select(r => r.Result));
            rows[0].Expression = "[EndPoint.X] - [StartPoint.X]";
            // 100 - 0 from the line's two points gives 100.
            Assert.Equal("100", rows[0].Result);
        }
    }
}
