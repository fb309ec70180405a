/*
 * Turns a dotted path into a LINQ expression built on an input expression. A path starting with
 * "invoke:" is handed to BusinessEntity.Invoke. Otherwise each segment is read as a property, a
 * foreign key in the middle of the path is replaced by its reference property, a segment not found
 * on a collection is projected over its elements, and "Sum()" adds up a sequence. Any other
 * segment that cannot be resolved makes Apply return null. Equality compares paths
 * case-insensitively.
 */
using Sydevan.Data.Business;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Sydevan.Data.Dynamic
{
    public class PathAttribute : Attribute
    {
        public string Path { get; private set; }
        public string IncludeCustomPropertiesPrefix { get; set; }
        public PathAttribute(string path)
        {
            this.Path = path;
        }

        public Expression Apply(Expression input)
        {
            if (Path.StartsWith("invoke:"))
            {
                return BusinessEntity.Invoke(input, Path.Substring("invoke:".Length));
            }

            var stack = Path.Split('.');
            for (int i = 0; i < stack.Length; i++)
            {
                var v = stack[i];
                var p = DataTypes.FindProperty(input.Type, v);
                if (p != null)
                {
                    // A foreign key that is not the last segment is swapped for the property its
                    // ForeignKey attribute names, so the next segment is looked up on the related
                    // entity rather than on the key value.
                    if (p.IsForeignKey() && i < stack.Length - 1)
                        p = p.GetReference();
                    input = Expression.Property(input, p);
                    continue;
                }
                else
                {
                    // When the segment is not a property of a collection type, it is projected
                    // over the element type: Select for a scalar value, SelectMany to flatten a
                    // nested collection.
                    if (input.Type.IsGenericType
                        && input.Type.GetGenericArguments().First().IsClass
                        && (input.Type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.ICollection<>)
                        || input.Type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.IEnumerable<>)))
                    {
                        var cmType = input.Type.GetGenericArguments().First();
                        var xp = DataTypes.FindProperty(cmType, v);
                        var px = Expression.Parameter(cmType);
                        var expr = Expression.Property(px, xp);
                        var sexpr = Expression.Lambda(expr, px);
                        // Strings are matched first because a string is itself IEnumerable<char>.
                        // A scalar result gives Select. A nested collection gives SelectMany over
                        // its first generic argument, so the result is one flat sequence.
                        if (DataTypes.GetValueType(xp.PropertyType).IsPrimitive || expr.Type == typeof(string)
                            || !typeof(System.Collections.IEnumerable).IsAssignableFrom(expr.Type))
                            input = Expression.Call(typeof(Enumerable), "Select", new[] { px.Type, expr.Type }, input, sexpr);
                        else
                            input = Expression.Call(typeof(Enumerable), "SelectMany", new[] { px.Type, expr.Type.GetGenericArguments().First() }, input, sexpr);
                        continue;
                    }
                    else if (v == "Sum()")
                    {
                        // With no type arguments the call binds to the non-generic Sum overload
                        // that fits the sequence, for example IEnumerable<decimal>.
                        input = Expression.Call(typeof(Enumerable), "Sum", Type.EmptyTypes, input);
                        continue;
                    }
                    else
                        return null;
                }
            }
            return input;
        }

        public override bool Equals(object obj)
        {
            var other = obj as PathAttribute;
            if (other != null)
                return string.Equals(Path, other.Path, StringComparison.InvariantCultureIgnoreCase);
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return Path.GetHashCode();
        }
    }
}
