// Stand-in for DevExpress.Data's criteria-to-LINQ converter (not served by any registry): turns a
// parsed CriteriaOperator into an expression over a parameter, in a form that LINQ to Entities and
// in-memory LINQ both accept. Literals take the type of the member they are compared with;
// functions: Contains, StartsWith, EndsWith, IsNull(a[, b]), IsNullOrEmpty, Iif, Concat, Upper,
// Lower, Len, ToStr, and those registered with CriteriaOperator.RegisterCustomFunction.
using DevExpress.Data.Filtering;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;

namespace DevExpress.Data.Linq
{
    public partial class CriteriaToEFExpressionConverter
    {
        /// <summary>Set by callers that run the result through Entity Framework; kept for them.</summary>
        public static Type EntityFunctionsType { get; set; }

        /// <summary>
        /// Build walks the parsed node tree recursively and passes down a type hint, so that a
        /// literal becomes a constant of the type of the expression it meets. Unify then brings
        /// each pair of operands to one type before Binary joins them. SqlFunctionsType and
        /// EntityFunctionsType are never read in this stub, whereas DevExpress uses them to
        /// translate criteria functions into database function calls.
        /// </summary>
        public static Type SqlFunctionsType { get; set; }

        static readonly Type[] numericOrder = { typeof(byte), typeof(sbyte), typeof(short), typeof(ushort), typeof(int), typeof(uint), typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(decimal) };

        /// <summary>
        /// The criteria as an expression over the parameter; property paths are read from it.
        /// </summary>
        public Expression Convert(ParameterExpression parameter, CriteriaOperator criteria)
        {
            return Build(criteria, parameter, null);
        }

        /// <summary>As Convert, turned into a condition (a null value counts as false).</summary>
        public Expression ConvertToPredicate(ParameterExpression parameter, CriteriaOperator criteria)
        {
            return ToBool(Convert(parameter, criteria));
        }

        Expression Build(CriteriaOperator node, Expression p, Type hint)
        {
            switch (node)
            {
                case null:
                    return Expression.Constant(true);
                case ValueNode v:
                    return MakeConstant(v.Value, hint);
                case PropertyNode prop:
                    return Member(p, prop.Path);
                case UnaryNode u:
                    var operand = Build(u.Operand, p, null);
                    switch (u.Op)
                    {
                        case "not":
                            return Expression.Not(ToBool(operand));
                        case "minus":
                            return Expression.Negate(operand);
                        default:
                            return IsNull(operand);
                    }
                case BinaryNode b:
                    if (b.Op == "and" || b.Op == "or")
                    {
                        var l = ToBool(Build(b.Left, p, null));
                        var r = ToBool(Build(b.Right, p, null));
                        return b.Op == "and" ? Expression.AndAlso(l, r) : Expression.OrElse(l, r);
                    }
                    BuildPair(b.Left, b.Right, p, out var left, out var right);
                    return Binary(b.Op, left, right);
                case InNode i:
                    var item = Build(i.Operand, p, null);
                    if (i.Values.All(x => x is ValueNode))
                    {
                        // A typed array and Enumerable.Contains, which LINQ to Entities turns into IN.
                        var array = Array.CreateInstance(item.Type, i.Values.Count);
                        for (int n = 0; n < array.Length; n++)
                        {
                            array.SetValue(ChangeType(((ValueNode)i.Values[n]).Value, item.Type), n);
                        }
                        return Expression.Call(typeof(Enumerable), "Contains", new[] { item.Type }, Expression.Constant(array), item);
                    }
                    return i.Values.Select(x => BuildPairWith(item, x, p, "=")).Aggregate((Expression)Expression.Constant(false), Expression.OrElse);
                case BetweenNode bt:
                    var value = Build(bt.Operand, p, null);
                    return Expression.AndAlso(BuildPairWith(value, bt.Low, p, ">="), BuildPairWith(value, bt.High, p, "<="));
                case FunctionNode f:
                    return Function(f, p);
            }
            throw new NotSupportedException(node.GetType().Name);
        }

        Expression BuildPairWith(Expression left, CriteriaOperator rightNode, Expression p, string op)
        {
            var right = Build(rightNode, p, left.Type);
            Unify(ref left, ref right);
            return Binary(op, left, right);
        }

        /// <summary>A literal side is built after the other, so that it takes that side's type.</summary>
        void BuildPair(CriteriaOperator leftNode, CriteriaOperator rightNode, Expression p, out Expression left, out Expression right)
        {
            if (leftNode is ValueNode && !(rightNode is ValueNode))
            {
                right = Build(rightNode, p, null);
                left = Build(leftNode, p, right.Type);
            }
            else
            {
                left = Build(leftNode, p, null);
                right = Build(rightNode, p, left.Type);
            }
            Unify(ref left, ref right);
        }

        Expression Binary(string op, Expression left, Expression right)
        {
            bool isString = left.Type == typeof(string);
            switch (op)
            {
                case "=": return Expression.Equal(left, right);
                case "!=": return Expression.NotEqual(left, right);
                case "<": case "<=": case ">": case ">=":
                    if (isString)
                    {
                        left = Expression.Call(typeof(string).GetMethod("Compare", new[] { typeof(string), typeof(string) }), left, right);
                        right = Expression.Constant(0);
                    }
                    return op == "<" ? Expression.LessThan(left, right)
                        : op == "<=" ? Expression.LessThanOrEqual(left, right)
                        : op == ">" ? Expression.GreaterThan(left, right)
                        : Expression.GreaterThanOrEqual(left, right);
                case "+":
                    return isString ? Concat(new[] { left, right }) : Expression.Add(left, right);
                case "-": return Expression.Subtract(left, right);
                case "*": return Expression.Multiply(left, right);
                case "/": return Expression.Divide(left, right);
                case "%": return Expression.Modulo(left, right);
                case "like": return Like(left, right);
            }
            throw new NotSupportedException(op);
        }

        /// <summary>
        /// '%' and '_' wildcards: a pattern with '%' only at its ends becomes Equals, StartsWith,
        /// EndsWith or Contains; any other pattern is matched as a regular expression.
        /// </summary>
        Expression Like(Expression left, Expression right)
        {
            if (!(right is ConstantExpression c) || !(c.Value is string pattern))
            {
                throw new NotSupportedException("Like needs a text pattern");
            }
            string core = pattern.Trim('%');
            if (core.IndexOfAny(new[] { '%', '_' }) < 0)
            {
                bool start = pattern.EndsWith("%"), end = pattern.StartsWith("%");
                string method = start && end ? "Contains" : start ? "StartsWith" : end ? "EndsWith" : null;
                return method == null ? Expression.Equal(left, Expression.Constant(core))
                    : Expression.AndAlso(Expression.NotEqual(left, Expression.Constant(null, typeof(string))), StringCall(method, left, Expression.Constant(core)));
            }
            string regex = "^" + Regex.Escape(pattern).Replace("%", ".*").Replace("_", ".") + "$";
            return Expression.AndAlso(Expression.NotEqual(left, Expression.Constant(null, typeof(string))),
                Expression.Call(typeof(Regex).GetMethod("IsMatch", new[] { typeof(string), typeof(string) }), left, Expression.Constant(regex)));
        }

        Expression Function(FunctionNode f, Expression p)
        {
            var args = f.Operands.Select(x => Build(x, p, null)).ToList();
            var custom = CriteriaOperator.GetCustomFunction(f.Name);
            if (custom != null)
            {
                var resultType = ToNullable(custom.ResultType(args.Select(x => x.Type).ToArray()));
                if (args.All(x => x is ConstantExpression))
                {
                    // Evaluated now, so the query only holds its value.
                    return Expression.Constant(ChangeType(custom.Evaluate(args.Select(x => ((ConstantExpression)x).Value).ToArray()), resultType), resultType);
                }
                var call = Expression.Call(Expression.Constant(custom), typeof(ICustomFunctionOperator).GetMethod("Evaluate"),
                    Expression.NewArrayInit(typeof(object), args.Select(x => Expression.Convert(x, typeof(object)))));
                return Expression.Convert(call, resultType);
            }
            switch (f.Name.ToLowerInvariant())
            {
                case "contains":
                case "startswith":
                case "endswith":
                    Check(f, args, 2);
                    string name = f.Name.ToLowerInvariant() == "contains" ? "Contains" : f.Name.ToLowerInvariant() == "startswith" ? "StartsWith" : "EndsWith";
                    return Expression.AndAlso(Expression.NotEqual(args[0], Expression.Constant(null, args[0].Type)), StringCall(name, args[0], ToStringValue(args[1])));
                case "isnull":
                    if (args.Count == 1)
                    {
                        return IsNull(args[0]);
                    }
                    Check(f, args, 2);
                    var fallback = Build(f.Operands[1], p, args[0].Type);
                    var first = args[0];
                    Unify(ref first, ref fallback);
                    return first.Type.IsValueType && Nullable.GetUnderlyingType(first.Type) == null ? first : Expression.Coalesce(first, fallback);
                case "isnullorempty":
                    Check(f, args, 1);
                    return Expression.Call(typeof(string).GetMethod("IsNullOrEmpty"), ToStringValue(args[0]));
                case "iif":
                    if (args.Count < 3 || args.Count % 2 == 0)
                    {
                        throw new ArgumentException("Iif needs condition, value pairs and a last value");
                    }
                    Expression result = args[args.Count - 1];
                    for (int i = args.Count - 3; i >= 0; i -= 2)
                    {
                        var then = args[i + 1];
                        if (then is ConstantExpression && !(result is ConstantExpression))
                        {
                            then = Build(f.Operands[i + 1], p, result.Type);
                        }
                        else if (result is ConstantExpression)
                        {
                            result = Build(f.Operands[args.Count - 1], p, then.Type);
                        }
                        Unify(ref then, ref result);
                        result = Expression.Condition(ToBool(args[i]), then, result);
                    }
                    return result;
                case "concat":
                    return Concat(args);
                case "upper":
                case "lower":
                case "len":
                    Check(f, args, 1);
                    var text = ToStringValue(args[0]);
                    return NullWhenNull(text, f.Name.ToLowerInvariant() == "len" ? Expression.Property(text, "Length")
                        : (Expression)Expression.Call(text, f.Name.ToLowerInvariant() == "upper" ? "ToUpper" : "ToLower", Type.EmptyTypes));
                case "tostr":
                    Check(f, args, 1);
                    return ToStringValue(args[0]);
            }
            // DevExpress criteria define many more functions, such as Trim, Substring and the date
            // functions. This stub rejects every name outside the cases above, and any name not
            // registered as a custom function, with NotSupportedException.
            throw new NotSupportedException("Unknown function: " + f.Name);
        }

        static void Check(FunctionNode f, List<Expression> args, int count)
        {
            if (args.Count != count)
            {
                throw new ArgumentException(f.Name + " takes " + count + " operand(s)");
            }
        }

        static Expression StringCall(string method, Expression instance, Expression argument)
        {
            return Expression.Call(instance, typeof(string).GetMethod(method, new[] { typeof(string) }), argument);
        }

        static Expression Concat(IEnumerable<Expression> parts)
        {
            var array = Expression.NewArrayInit(typeof(string), parts.Select(ToStringValue));
            return Expression.Call(typeof(string).GetMethod("Concat", new[] { typeof(string[]) }), array);
        }

        static Expression ToStringValue(Expression e)
        {
            if (e.Type == typeof(string))
            {
                return e;
            }
            if (e is ConstantExpression c)
            {
                return Expression.Constant(System.Convert.ToString(c.Value, CultureInfo.InvariantCulture), typeof(string));
            }
            var call = Expression.Call(e, e.Type.GetMethod("ToString", Type.EmptyTypes));
            if (e.Type.IsValueType && Nullable.GetUnderlyingType(e.Type) == null)
            {
                return call;
            }
            return NullWhenNull(e, call);
        }

        /// <summary>Null when the tested value is null, else the value (as a nullable type).</summary>
        static Expression NullWhenNull(Expression tested, Expression value)
        {
            var type = ToNullable(value.Type);
            return Expression.Condition(Expression.Equal(tested, Expression.Constant(null, tested.Type)), Expression.Constant(null, type),
                value.Type == type ? value : Expression.Convert(value, type));
        }

        static Expression IsNull(Expression e)
        {
            if (e.Type.IsValueType && Nullable.GetUnderlyingType(e.Type) == null)
            {
                return Expression.Constant(false);
            }
            return Expression.Equal(e, Expression.Constant(null, e.Type));
        }

        /// <summary>A bool? counts as true only when it holds true; anything else is cast.</summary>
        static Expression ToBool(Expression e)
        {
            if (e.Type == typeof(bool))
            {
                return e;
            }
            if (e.Type != typeof(bool?))
            {
                e = Expression.Convert(e, typeof(bool?));
            }
            return Expression.Equal(e, Expression.Constant(true, typeof(bool?)));
        }

        /// <summary>
        /// Follows a dotted path from the parameter. Below the first step a null reference gives
        /// null (or the nullable default) instead of throwing.
        /// </summary>
        static Expression Member(Expression p, string path)
        {
            Expression e = p;
            foreach (var name in path.Split('.'))
            {
                var member = FindMember(e.Type, name);
                if (member == null)
                {
                    throw new ArgumentException("Property not found: " + name + " on " + e.Type.Name + " (criteria path " + path + ")");
                }
                if (e == p || e.Type.IsValueType)
                {
                    e = Expression.MakeMemberAccess(e, member);
                    continue;
                }
                e = NullWhenNull(e, Expression.MakeMemberAccess(e, member));
            }
            return e;
        }

        /// <summary>
        /// The most derived property of that name (a derived type may hide a base one), then
        /// a field; the exact name first, then ignoring case.
        /// </summary>
        static MemberInfo FindMember(Type type, string name)
        {
            foreach (var comparison in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
            {
                var property = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(x => string.Equals(x.Name, name, comparison) && x.GetIndexParameters().Length == 0)
                    .OrderByDescending(x => Depth(x.DeclaringType)).FirstOrDefault();
                if (property != null)
                {
                    return property;
                }
                var field = type.GetFields(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(x => string.Equals(x.Name, name, comparison));
                if (field != null)
                {
                    return field;
                }
            }
            return null;
        }

        static int Depth(Type t)
        {
            int depth = 0;
            for (; t != null; t = t.BaseType)
            {
                depth++;
            }
            return depth;
        }

        static Expression MakeConstant(object value, Type hint)
        {
            if (hint == null || hint == typeof(object))
            {
                return value == null ? Expression.Constant(null, typeof(object)) : Expression.Constant(value);
            }
            if (value == null)
            {
                return Expression.Constant(null, ToNullable(hint));
            }
            return Expression.Constant(ChangeType(value, hint), hint);
        }

        /// <summary>
        /// Converts a literal to the type it is compared with: text to dates, enums, Guids,
        /// booleans ("1"/"0" too) and numbers, numbers to enums and other numbers.
        /// </summary>
        static object ChangeType(object value, Type type)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || target.IsInstanceOfType(value) || target == typeof(object))
            {
                return value;
            }
            var inv = CultureInfo.InvariantCulture;
            try
            {
                if (value is string s)
                {
                    if (target.IsEnum) return Enum.Parse(target, s, true);
                    if (target == typeof(DateTime)) return DateTime.Parse(s, inv);
                    if (target == typeof(Guid)) return Guid.Parse(s);
                    if (target == typeof(TimeSpan)) return TimeSpan.Parse(s, inv);
                    if (target == typeof(bool) && (s == "1" || s == "0")) return s == "1";
                    if (target == typeof(bool)) return bool.Parse(s);
                }
                if (target.IsEnum)
                {
                    return Enum.ToObject(target, value);
                }
                return System.Convert.ChangeType(value, target, inv);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException)
            {
                throw new InvalidOperationException("Cannot use " + value + " as " + target.Name, ex);
            }
        }

        /// <summary>Brings both sides to one type: nullable when either is, the wider number.</summary>
        static void Unify(ref Expression left, ref Expression right)
        {
            if (left.Type == right.Type)
            {
                return;
            }
            if (left.Type == typeof(object) && right.Type != typeof(object))
            {
                left = left is ConstantExpression lc ? MakeConstant(lc.Value, right.Type) : Expression.Convert(left, ToNullable(right.Type));
            }
            if (right.Type == typeof(object) && left.Type != typeof(object))
            {
                right = right is ConstantExpression rc ? MakeConstant(rc.Value, left.Type) : Expression.Convert(right, ToNullable(left.Type));
            }
            Type l = Nullable.GetUnderlyingType(left.Type) ?? left.Type, r = Nullable.GetUnderlyingType(right.Type) ?? right.Type;
            if (l.IsEnum) l = Enum.GetUnderlyingType(l);
            if (r.IsEnum) r = Enum.GetUnderlyingType(r);
            Type common = l;
            if (l != r)
            {
                int li = Array.IndexOf(numericOrder, l), ri = Array.IndexOf(numericOrder, r);
                if (li < 0 || ri < 0)
                {
                    throw new InvalidOperationException("Cannot compare " + left.Type.Name + " with " + right.Type.Name);
                }
                common = numericOrder[Math.Max(Math.Max(li, ri), Array.IndexOf(numericOrder, typeof(int)))];
            }
            if (common == l && common == r && left.Type.IsEnum == right.Type.IsEnum && Nullable.GetUnderlyingType(left.Type) == null == (Nullable.GetUnderlyingType(right.Type) == null))
            {
                return;
            }
            bool nullable = !common.IsValueType || Nullable.GetUnderlyingType(left.Type) != null || Nullable.GetUnderlyingType(right.Type) != null;
            var type = nullable ? ToNullable(common) : common;
            left = ConvertTo(left, type);
            right = ConvertTo(right, type);
        }

        static Expression ConvertTo(Expression e, Type type)
        {
            if (e.Type == type)
            {
                return e;
            }
            if (e is ConstantExpression c)
            {
                return Expression.Constant(c.Value == null ? null : ChangeType(c.Value, type), type);
            }
            return Expression.Convert(e, type);
        }

        static Type ToNullable(Type t)
        {
            return t.IsValueType && Nullable.GetUnderlyingType(t) == null ? typeof(Nullable<>).MakeGenericType(t) : t;
        }
    }
}
