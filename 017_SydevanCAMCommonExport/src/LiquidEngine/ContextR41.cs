using System;
using System.Collections.Generic;
using System.Linq;
using Sydevan.CAM.Common.Entities.InputOpti;
using Sydevan.CAM.Common.Entities.Tooling;
using Sydevan.CAM.Generic.Common.Context;

namespace Sydevan.CAM.Expressions.Engines.LiquidParser.Entities
{
    /// <summary>
    /// What a Liquid template of an R41 (CNC) export is written against: the part, the tool and operation at hand,
    /// the operations before and after it, or a collection of operations (a contour, the labels).
    /// </summary>
    public class ContextR41 : ResultOptimizerPart
    {
        public ContextR41(ResultOptimizerPart part) : base(part)
        {
        }

        public Tool Tool { get; set; }

        public OperationDefinitionR41 Operation { get; set; }

        public ContextR41 Previous { get; set; }

        public ContextR41 Next { get; set; }

        public List<OperationDefinitionR41> Collection { get; set; }

        /// <summary>
        /// The part's types, and the context's own, its tools' (of this and the neighbouring contexts) and operations'.
        /// </summary>
        public override List<Type> ToRegister()
        {
            var types = base.ToRegister();
            types.Add(typeof(ContextR41));
            types.Add(typeof(OperationDefinitionR41));
            types.AddRange(new[] { Tool, Previous?.Tool, Next?.Tool }.Where(x => x != null).Select(x => x.GetType()));
            return types;
        }
    }

    /// <summary>
    /// The kinds of example context a Liquid template can be tried on.
    /// </summary>
    public enum LiquidContextType
    {
        Drill,
        Groove,
        Label,
        CollectionLabel,
        Milling
    }
}

namespace Sydevan.CAM.Generic.Common.Context
{
    /// <summary>
    /// An operation of an R41 program as its fields are written (function name, position, size), with the
    /// centre of an arc.
    /// </summary>
    public class OperationDefinitionR41
    {
        public string FUNCTNAME { get; set; }

        public string X { get; set; }

        public string Y { get; set; }

        public string RADIUS { get; set; }

        public string LENGTH { get; set; }

        public string WIDTH { get; set; }

        public double CenterX { get; set; }

        public double CenterY { get; set; }
    }
}
