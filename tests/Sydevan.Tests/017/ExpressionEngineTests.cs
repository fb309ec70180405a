/*
 * Evaluates expressions against optimizer results with two engines. The DevExpress criteria engine
 * reads bracketed dotted member paths. It returns a caller-given error value for unknown members,
 * reports validation faults, and is also run on parts read back from an R41 file. The JavaScript
 * engine sees the same object as input and returns a default when a path cannot be reached.
 */
using System;
using System.IO;
using System.Linq;
using Sydevan.CAM.Common.Entities.InputOpti;
using Sydevan.CAM.R41;
using Sydevan.Common;
using Sydevan.CAM.Expressions.Engines.Devexpress;
using Sydevan.CAM.Expressions.Engines.Javascript;
using Sydevan.XML;
using Xunit;

namespace Sydevan.Tests._017
{
    public class ExpressionEngineTests
    {
        /// <summary>
        /// Each call builds a fresh layout with a 2800 by 2070 sheet, so 2800 &gt; 2000 and 2070
        /// &lt; 2100 make the first criterion true.
        /// </summary>
        private static ResultOptimizerLayout Layout() =>
            new ResultOptimizerLayout { sheet = new SydevanOptimizerProjectResultSheet { SheetL = 2800, SheetW = 2070 } };

        [Fact]
        public void Criteria_OnLayoutContext()
        {
            var engine = new DevexpressEngine();
            Assert.True(engine.EvaluateBool(Layout(), "[sheet.SheetL] > 2000 And [sheet.SheetW] < 2100"));
            Assert.Equal(2800d, engine.EvaluateDouble(Layout(), "[sheet.SheetL]"));
            // Numbers are joined without decimals, giving "2800 x 2070".
            Assert.Equal("2800 x 2070", DevexpressEngine.EvaluateToString(Layout(), "Concat([sheet.SheetL], ' x ', [sheet.SheetW])", "error"));
        }

        [Fact]
        public void Criteria_UnknownMember_GivesErrorValue()
        {
            Assert.Equal("error", DevexpressEngine.EvaluateToString(Layout(), "[sheet.Nope]", "error"));
            // Validation returns false and hands back the fault through the out parameter.
            Assert.False(new DevexpressEngine().ValidateExpression(Layout(), "[sheet.Nope] = 1", out var fault));
            Assert.NotNull(fault);
        }

        [Fact]
        public void Criteria_OnTheCalculatorsR41Parts()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            // Saves a project with two parts keyed 7 and 3 so that R41File.Read has real parts to
            // load.
            new SydevanOptimizerProject { PartCollection = new[] { new SydevanOptimizerProjectPartFile { PartList = new[] {
                new SydevanOptimizerProjectPartFilePart { Key = 7, KeySpecified = true }, new SydevanOptimizerProjectPartFilePart { Key = 3, KeySpecified = true } } } } }.Save(file);
            try
            {
                var parts = R41File.Read(file, OriginPosition.BOTTOM_LEFT).PartList;
                var engine = new DevexpressEngine();
                // Each part's result object exposes itself as part, so 7 * 2 and 3 * 2 give "14"
                // and "6" in file order.
                Assert.Equal(new[] { "14", "6" }, parts.Select(x => engine.Evaluate<string>(x.resultOptimzer, "[part.Key] * 2", null, "Error")).ToArray());
                Assert.Equal("Error", engine.Evaluate<string>(parts[0].resultOptimzer, "[part.Nope]", null, "Error"));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void Javascript_ReachesTheContextAsInput()
        {
            Assert.Equal(5600d, JavascriptEngine.DefaultInstance.Evaluate<double>(Layout(), "input.sheet.SheetL * 2"));
            // input.nothing is undefined, so reading here fails and the -1 default comes back.
            Assert.Equal(-1d, JavascriptEngine.DefaultInstance.EvaluateDouble(Layout(), "input.nothing.here", -1));
        }
    }
}
