/*
 * Maps one source expression onto one property of an entity type. The constructor resolves the
 * target property and, when the full name matches no property, splits a dotted name into a first
 * property plus the remaining segments. Apply evaluates the expression against the source through
 * the shared ExpressionEvaluator. The value is then written through a reference, into a primary
 * key after a refresh from the store, or into a plain property.
 */
using Sydevan.Data.Business;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Sydevan.Data.Dynamic
{
    public class PropertyMapping
    {
        static PropertyMapping()
        {
            // Default evaluator: a dictionary source is indexed by the expression. A plain
            // identifier is read as a property, so "Amount" reads property Amount. Anything else,
            // such as "Amount * 2" or names matched by the True/False/Null pattern, goes to
            // Context.Evaluator.
            ExpressionEvaluator = (x, p) =>
            {
                var dict = x as System.Collections.IDictionary;
                if (dict != null)
                    return dict[p];
                if (Regex.IsMatch(p, @"^[a-z_][a-z_0-9]*$", RegexOptions.IgnoreCase | RegexOptions.Compiled)
                     && !Regex.IsMatch(p, @"^True|False|Null$", RegexOptions.IgnoreCase))
                {
                    var propertyInfo = x.GetType().GetCachedProperty(p, true);
                    // A missing property throws rather than yielding null.
                    if (propertyInfo == null)
                        throw new Exception("Property " + p + " not found in source file");
                    return propertyInfo.GetValue(x);
                }
                else
                    return Context.Evaluator(p, x);
            };
        }

        /// <summary>
        /// Static and replaceable, so one assignment changes how every mapping evaluates its
        /// expression.
        /// </summary>
        public static Func<object, string, object> ExpressionEvaluator;
        public Type EntityType { get; private set; }
        public PropertyInfo TargetProperty { get; private set; }
        public List<string> Next { get; private set; }
        public string Expression { get; private set; }
        public PropertyMapping(Type entityType, string property, string expression)
        {
            EntityType = entityType;
            TargetProperty = entityType.GetCachedProperty(property, false);
            if (TargetProperty == null)
            {
                // For "Customer.Name" with no property of that full name, TargetProperty becomes
                // Customer and Next holds ["Name"].
                var stack = property.Split('.');
                TargetProperty = entityType.GetCachedProperty(stack.First(), true);
                Next = stack.Skip(1).ToList();
            }
            Expression = expression;
        }

        public void Apply(object target, object source, bool allowPK = false, bool skipNullMappings = false)
        {
            object value = ExpressionEvaluator(source, Expression);
            if (Next != null && Next.Any())
            {
                // With IncludeParentAttribute the reference is obtained through EnsureReference on
                // its path; otherwise the current value of the property is used.
                var ipa = TargetProperty.GetCustomAttr<IncludeParentAttribute>();
                Sydevan.Data.Business.BusinessEntity p;

                if (ipa != null)
                    p = ((BusinessEntity)target).EnsureReference(ipa.Path);
                else
                    p = (BusinessEntity)TargetProperty.GetValue(target);
                // Only one remaining segment is supported; with more, Single throws.
                p.GetProperty(Next.Single(), true).Set(p, value);
            }
            else if (TargetProperty.IsPrimaryKey())
            {
                // Key mappings are ignored unless allowPK is set.
                if (!allowPK)
                    return;
                int? id = DataTypes.Parse(typeof(int), value) as int?;
                // Null or negative ids throw. Zero passes the check but is never written, because
                // only ids above zero are set.
                if (id == null || id < 0)
                {
                    throw new InvalidOperationException($"Invalid primary key value mapping for '{ Context.GetConstrainedType(target).Name}', id=({id})");
                }
                if (id > 0 && !object.Equals(TargetProperty.GetValue(target), id))
                {
                    TargetProperty.SetValue(target, id);
                    // When id 7 differs from the current key, 7 is written and the entity
                    // reloaded. If Refresh fails, the key goes back to 0 and an exception is
                    // thrown.
                    if (!((BusinessEntity)target).Refresh())
                    {
                        TargetProperty.SetValue(target, 0);
                        throw new InvalidOperationException($"Primary key mapping not found for '{ Context.GetConstrainedType(target).Name}', id=({id})");
                    }
                }
            }
            else
            {
                // With skipNullMappings, null, DBNull and blank strings leave the target
                // unchanged.
                if (skipNullMappings && ((value ?? DBNull.Value) is DBNull || value is string && string.IsNullOrWhiteSpace((string)value)))
                    return;
                TargetProperty.Set(target, value);
            }
        }
    }
}
