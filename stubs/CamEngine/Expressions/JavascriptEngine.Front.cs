// Stand-in for the product's JavaScript expression engine (Sydevan.CAM.Expressions.Engines.Javascript): what the
// front end's editors ask of it. The product's own custom methods and predefined scripts are not here: it offers none.
using System.Collections.Generic;
using Sydevan.CAM.Expressions.Engines.Javascript.CustomFunctions;

namespace Sydevan.CAM.Expressions.Engines.Javascript
{
    public partial class JavascriptEngine
    {
        /// <summary>
        /// The engine the front end's editors share.
        /// </summary>
        public static JavascriptEngine DefaultInstance { get; } = new JavascriptEngine();

        /// <summary>
        /// The functions an expression may call besides JavaScript's own: none here.
        /// </summary>
        public IEnumerable<ICustomMethodJs> GetCustomMethods() => new List<ICustomMethodJs>();

        /// <summary>
        /// The scripts the editors put before an expression: none here.
        /// </summary>
        public string GetPredefinedScripts() => string.Empty;
    }
}

namespace Sydevan.CAM.Expressions.Engines.Javascript.CustomFunctions
{
    /// <summary>
    /// A JavaScript function the engine offers to expressions.
    /// </summary>
    public interface ICustomMethodJs
    {
        string Name { get; }

        string Description { get; }

        /// <summary>
        /// How a call of the method is put into an expression.
        /// </summary>
        string DefaultExpression { get; }
    }
}
