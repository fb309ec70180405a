// Stand-in for DevExpress.Data's CriteriaOperator (not served by any registry): a parsed criteria
// text such as "[Name] = 'x' And Qty > 0". Parse builds the tree below; CriteriaToEFExpressionConverter
// turns it into a LINQ expression. Partial, so other parts can add the members they call.
using System;
using System.Collections.Generic;

namespace DevExpress.Data.Filtering
{
    public abstract partial class CriteriaOperator
    {
        static readonly Dictionary<string, ICustomFunctionOperator> customFunctions = new Dictionary<string, ICustomFunctionOperator>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Parses criteria text; each '?' takes the next of the given parameters.
        /// An empty or blank text gives null.
        /// </summary>
        public static CriteriaOperator Parse(string criteria, params object[] parameters)
        {
            if (string.IsNullOrWhiteSpace(criteria))
            {
                return null;
            }
            return new CriteriaParser(criteria, parameters).ParseAll();
        }

        public static void RegisterCustomFunction(ICustomFunctionOperator function)
        {
            lock (customFunctions)
            {
                customFunctions[function.Name] = function;
            }
        }

        internal static ICustomFunctionOperator GetCustomFunction(string name)
        {
            lock (customFunctions)
            {
                return customFunctions.TryGetValue(name, out var function) ? function : null;
            }
        }
    }

    /// <summary>A property path, "[Ref.Name]" or "Ref.Name".</summary>
    internal sealed class PropertyNode : CriteriaOperator
    {
        public string Path;
    }

    /// <summary>A literal or a '?' parameter value.</summary>
    internal sealed class ValueNode : CriteriaOperator
    {
        public object Value;
    }

    /// <summary>Comparison, arithmetic, And/Or and Like: Op is the operator as written in lower case.</summary>
    internal sealed class BinaryNode : CriteriaOperator
    {
        public string Op;
        public CriteriaOperator Left, Right;
    }

    /// <summary>"not", "minus" and "isnull".</summary>
    internal sealed class UnaryNode : CriteriaOperator
    {
        public string Op;
        public CriteriaOperator Operand;
    }

    internal sealed class InNode : CriteriaOperator
    {
        public CriteriaOperator Operand;
        public List<CriteriaOperator> Values;
    }

    internal sealed class BetweenNode : CriteriaOperator
    {
        public CriteriaOperator Operand, Low, High;
    }

    internal sealed class FunctionNode : CriteriaOperator
    {
        public string Name;
        public List<CriteriaOperator> Operands;
    }
}
