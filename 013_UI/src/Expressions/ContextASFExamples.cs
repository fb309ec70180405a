using Serilog;
using Sydevan.ASF.Manufacturing;
using Sydevan.ASF.Manufacturing.PartDraw2.Operations;
using Sydevan.CAM.ASF.ExpressionContext;
using Sydevan.CAM.Common.Interfaces;
using Sydevan.CAM.Expressions.Engines.LiquidParser.Entities;

namespace UI.Expressions
{
    /// <summary>
    /// Fixed TrueShape (ASF) sample contexts for the Liquid preview, the counterpart of ContextR41Examples: one
    /// sample layout with two cuts, a part on it, and the operation kinds. Built once and shared, so callers must
    /// not change them.
    /// </summary>
    static class ContextASFExamples
    {
        private static readonly LayoutTrueShape exampleLayout = new LayoutTrueShape
        {
            id = 1,
            FirstSheet = new Sheet { Id = 1 },
            cuts =
            {
                new CutTrueShape { coordinate = new PointD { X = 12, Y = 13 } },
                new CutTrueShape { coordinate = new PointD { X = 36, Y = 13 } },
            },
        };

        private static readonly Part examplePart = new Part { Id = 1, Name = "Part 1" };

        /// <summary>
        /// The sample layout, for the layout-level Liquid and JavaScript previews.
        /// </summary>
        internal static LayoutTrueShape GetLayout() => exampleLayout;

        /// <summary>
        /// Drill, groove and milling give an operation of that kind on the sample layout, a label the sample part, and
        /// a label collection the whole layout. Unmatched kinds log a warning and fall back to the drill sample.
        /// </summary>
        public static ILiquidSolvable GetExample(LiquidContextType definitionPartDrawType)
        {
            switch (definitionPartDrawType)
            {
                case LiquidContextType.Drill:
                case LiquidContextType.Groove:
                case LiquidContextType.Milling:
                    return new JavaScriptNestingOperationContextCAM { input = new Operation { Type = definitionPartDrawType.ToString() }, Layout = exampleLayout };
                case LiquidContextType.Label:
                    return new JavaScriptPartContextCAM { input = examplePart };
                case LiquidContextType.CollectionLabel:
                    return new JavaScriptLayoutTsContextCAM(exampleLayout);
                default:
                    Log.Warning($"No matching example found for LiquidContextType {definitionPartDrawType}, returning Drill example by default");
                    return GetExample(LiquidContextType.Drill);
            }
        }
    }
}
