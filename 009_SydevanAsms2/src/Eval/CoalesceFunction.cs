/*
 * Supplies a Coalesce function to DevExpress criteria evaluation. It takes exactly two operands of
 * any type and returns the first one unless it is null, otherwise the second.
 */
using DevExpress.Data.Filtering;
using System;
using System.Linq;

namespace Sydevan.Asms2.Eval
{
    public class CoalesceFunction : DevExpress.Data.Filtering.ICustomFunctionOperator, DevExpress.Data.Filtering.ICustomFunctionOperatorBrowsable
    {
        public FunctionCategory Category
        {
            get
            {
                return FunctionCategory.All;
            }
        }

        public string Description
        {
            get
            {
                return "Returns the second value if the first is null";
            }
        }

        public int MaxOperandCount
        {
            get { return 2; }
        }

        public int MinOperandCount
        {
            get { return 2; }
        }

        public string Name
        {
            get { return "Coalesce"; }
        }

        public object Evaluate(params object[] operands)
        {
            // Only a reference-null first operand falls through to the second. DBNull.Value or an
            // empty string is returned as is.
            return operands.First() == null ? operands.ElementAt(1) : operands.First();
        }

        public bool IsValidOperandCount(int count)
        {
            return count == 2;
        }

        public bool IsValidOperandType(int operandIndex, int operandCount, Type type)
        {
            return true;
        }

        /// <summary>
        /// The result type is the shared operand type when both match, so (string, string) gives
        /// string. Mixed types such as (int, string) give object.
        /// </summary>
        public Type ResultType(params Type[] operands)
        {
            if (operands.Distinct().Count() == 1)
                return operands.First();
            return typeof(object);
        }
    }
}
