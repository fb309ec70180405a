// Stand-in for the saw engine's JavaScript expression contexts (Sydevan.CAM.ASF.ExpressionContext): the objects an ASF
// expression is written against. Each holds the object it is about as `input` and, where the engine gives more, the
// objects around it; the front end's editors declare them to the script editor by their properties, and its Liquid
// editor registers them for templates.
using System;
using System.Collections.Generic;
using System.Linq;
using Sydevan.ASF.Manufacturing;
using Sydevan.ASF.Manufacturing.PartDraw2.Operations;
using Sydevan.CAM.Common.Interfaces;

namespace Sydevan.CAM.ASF.ExpressionContext
{
    public abstract class JavaScriptContextCAM : ILiquidSolvable
    {
        /// <summary>
        /// The context's own type and the types of the objects it holds.
        /// </summary>
        public List<Type> ToRegister() => new[] { GetType() }.Concat(GetType().GetProperties().Select(p => p.PropertyType)).Distinct().ToList();
    }

    public class JavaScriptProjectContextCAM : JavaScriptContextCAM
    {
        public Project input { get; set; }
    }

    public class JavaScriptLayout2DContextCAM : JavaScriptContextCAM
    {
        public Layout2D input { get; set; }
    }

    public class JavaScriptLayoutTsContextCAM : JavaScriptContextCAM
    {
        public JavaScriptLayoutTsContextCAM()
        {
        }

        public JavaScriptLayoutTsContextCAM(LayoutTrueShape layout)
        {
            input = layout;
        }

        public LayoutTrueShape input { get; set; }
    }

    public class JavaScriptSheetContextCAM : JavaScriptContextCAM
    {
        public Sheet2D input { get; set; }
    }

    public class JavaScriptCut2DContextCAM : JavaScriptContextCAM
    {
        public Cut2D input { get; set; }

        public Layout2D Layout { get; set; }
    }

    public class JavaScriptCutTsContextCAM : JavaScriptContextCAM
    {
        public CutTrueShape input { get; set; }

        public LayoutTrueShape Layout { get; set; }
    }

    public class JavaScriptCutsContextCAM : JavaScriptContextCAM
    {
        public Layout input { get; set; }
    }

    public class JavaScriptPartContextCAM : JavaScriptContextCAM
    {
        public Part input { get; set; }
    }

    public class JavaScriptCutPart2DContextCAM : JavaScriptContextCAM
    {
        public Part input { get; set; }

        public Cut2D Cut { get; set; }
    }

    public class JavaScriptCutPartTsContextCAM : JavaScriptContextCAM
    {
        public Part input { get; set; }

        public CutTrueShape Cut { get; set; }
    }

    public class JavaScriptOperationContextCAM : JavaScriptContextCAM
    {
        public Operation input { get; set; }

        public Part Part { get; set; }
    }

    public class JavaScriptNestingOperationContextCAM : JavaScriptContextCAM
    {
        public Operation input { get; set; }

        public LayoutTrueShape Layout { get; set; }
    }
}
