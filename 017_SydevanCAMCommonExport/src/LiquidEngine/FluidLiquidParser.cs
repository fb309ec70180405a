using System;
using System.Collections.Generic;
using System.Linq;
using Fluid;
using Sydevan.CAM.Common.Interfaces;

namespace Sydevan.CAM.CommonExport.LiquidEngine
{
    /// <summary>
    /// Renders a Liquid template against a context object or a collection of them.
    /// </summary>
    public interface ILiquidParser
    {
        string Solve(string template, ILiquidSolvable context);

        string SolveCollection(string template, IEnumerable<ILiquidSolvable> contexts);
    }

    /// <summary>
    /// The Liquid parser on Fluid: the context's members are reached by name (and the context itself as "input"),
    /// a collection as "collection"; the contexts' own types and the types they name are opened to the templates.
    /// </summary>
    public class FluidLiquidParser : ILiquidParser
    {
        private static readonly FluidParser parser = new FluidParser();

        /// <summary>
        /// The filters added to Liquid's own, by name.
        /// </summary>
        public static Dictionary<string, FilterDelegate> CustomMethods { get; } = new Dictionary<string, FilterDelegate>();

        public string Solve(string template, ILiquidSolvable context)
        {
            var templateContext = new TemplateContext(context, CreateOptions(new[] { context }));
            templateContext.SetValue("input", context);
            return Render(template, templateContext);
        }

        public string SolveCollection(string template, IEnumerable<ILiquidSolvable> contexts)
        {
            var list = contexts?.ToList() ?? new List<ILiquidSolvable>();
            var templateContext = new TemplateContext(CreateOptions(list));
            templateContext.SetValue("collection", list);
            return Render(template, templateContext);
        }

        private static TemplateOptions CreateOptions(IEnumerable<ILiquidSolvable> contexts)
        {
            var options = new TemplateOptions();
            foreach (var type in contexts.Where(x => x != null).SelectMany(x => (x.ToRegister() ?? new List<Type>()).Append(x.GetType())).Distinct())
                options.MemberAccessStrategy.Register(type);
            foreach (var method in CustomMethods)
                options.Filters.AddFilter(method.Key, method.Value);
            return options;
        }

        private static string Render(string template, TemplateContext context)
        {
            if (!parser.TryParse(template ?? string.Empty, out var parsed, out var error))
                throw new FormatException(error);
            return parsed.Render(context);
        }
    }
}
