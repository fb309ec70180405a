// Stand-in for DevExpress.Data's CriteriaOperator text form, which no registry serves: ToString writes the
// criteria back in the language that Parse reads, and a string converts to its parsed criteria.
using System;
using System.Globalization;
using System.Linq;

namespace DevExpress.Data.Filtering
{
    public abstract partial class CriteriaOperator
    {
        public static explicit operator CriteriaOperator(string criteria)
        {
            return Parse(criteria);
        }

        public override string ToString()
        {
            switch (this)
            {
                case PropertyNode p:
                    return "[" + p.Path + "]";
                case ValueNode v:
                    return Literal(v.Value);
                case UnaryNode u:
                    return u.Op == "not" ? "Not " + Operand(u.Operand) : u.Op == "minus" ? "-" + Operand(u.Operand) : Operand(u.Operand) + " Is Null";
                case BinaryNode b:
                    var op = b.Op == "and" ? "And" : b.Op == "or" ? "Or" : b.Op == "like" ? "Like" : b.Op == "!=" ? "<>" : b.Op;
                    return Operand(b.Left) + " " + op + " " + Operand(b.Right);
                case InNode i:
                    return Operand(i.Operand) + " In (" + string.Join(", ", i.Values.Select(x => x.ToString())) + ")";
                case BetweenNode bt:
                    return Operand(bt.Operand) + " Between(" + bt.Low + ", " + bt.High + ")";
                case FunctionNode f:
                    return f.Name + "(" + string.Join(", ", f.Operands.Select(x => x.ToString())) + ")";
                default:
                    return base.ToString();
            }
        }

        /// <summary>
        /// Every operand that is itself a binary node is put in parentheses, so "[A] = 1 And [B] =
        /// 2" comes back as "([A] = 1) And ([B] = 2)"; DevExpress adds parentheses only where
        /// precedence needs them.
        /// </summary>
        static string Operand(CriteriaOperator operand)
        {
            return operand is BinaryNode ? "(" + operand + ")" : operand.ToString();
        }

        static string Literal(object value)
        {
            switch (value)
            {
                case null:
                    return "null";
                case string s:
                    return "'" + s.Replace("'", "''") + "'";
                case bool b:
                    return b ? "True" : "False";
                case DateTime d:
                    return "#" + d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "#";
                case IFormattable f:
                    return f.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return value.ToString();
            }
        }
    }
}
