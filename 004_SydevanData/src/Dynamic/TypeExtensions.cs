/*
 * Reflection helpers built on data-annotation attributes: they classify properties as key,
 * persisted, foreign key or read-only and find the matching related or inverse property. Other
 * helpers give a type's table name, format type names as C# source text, and read member names and
 * property paths out of lambda expressions. Each call reads attributes and property lists afresh,
 * except where GetCachedProperty is used.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Sydevan.Data.Dynamic
{
    public static class TypeExtensions
    {
        public static string GetPropertyModifier(this Type baseType, string name)
        {
            // Returns "override" when baseType already has a public property of that name,
            // otherwise "virtual".
            return baseType.GetProperty(name) != null ? "override" : "virtual";
        }

        public static bool IsForeignKey(this PropertyInfo property)
        {
            return property.GetCustomAttr<ForeignKeyAttribute>() != null;
        }

        public static bool IsPrimaryKey(this PropertyInfo property)
        {
            return property.GetCustomAttr<KeyAttribute>() != null;
        }
        public static bool IsPersisted(this PropertyInfo property)
        {
            return property.GetCustomAttr<ColumnAttribute>() != null;
        }

        public static bool IsReadOnly(this PropertyInfo property)
        {
            // A property counts as read-only if its name ends in EditId (any case), it is a key,
            // it is marked ReadOnly(true), or it has no public setter, because GetSetMethod
            // returns only public setters.
            return property.Name.EndsWith("EditId", StringComparison.InvariantCultureIgnoreCase)
                || property.GetCustomAttr<KeyAttribute>() != null
                || ReadOnlyAttribute.Yes.Equals(property.GetCustomAttr<ReadOnlyAttribute>())
                || !property.CanWrite
                || property.GetSetMethod() == null;
        }

        public static string GetTableName(this Type type)
        {
            // Returns null for a null type or one without a Table attribute; callers use that to
            // skip such types.
            return type == null || type.GetCustomAttr<TableAttribute>() == null ? null : type.GetCustomAttr<TableAttribute>().Name;
        }

        public static PropertyInfo GetForeignKey(this PropertyInfo refProp)
        {
            var clientType = refProp.DeclaringType;
            // Finds the key property whose ForeignKey attribute names refProp, ignoring case.
            // Single throws when there is none or more than one.
            return clientType.GetProperties().Single(x => x.GetCustomAttr<ForeignKeyAttribute>() != null && x.GetCustomAttr<ForeignKeyAttribute>().Name.Equals(refProp.Name, System.StringComparison.InvariantCultureIgnoreCase));
        }

        public static IEnumerable<PropertyInfo> GetPersistedProperties(this Type type)
        {
            return type.GetProperties().Where(x => x.GetCustomAttr<ColumnAttribute>() != null);
        }

        public static PropertyInfo GetPersistedProperty(this Type type, string name)
        {
            var p = type.GetCachedProperty(name, false);
            // Returns null both when the property is missing and when it has no Column attribute.
            return p != null && p.GetCustomAttr<ColumnAttribute>() != null ? p : null;
        }

        public static PropertyInfo GetForeignKey(this Type type, string name)
        {
            // The property must match the name, ignoring case, and carry a ForeignKey attribute;
            // otherwise Single throws.
            return type.GetProperties().Single(x => x.Name.Equals(name, System.StringComparison.InvariantCultureIgnoreCase) && x.GetCustomAttr<ForeignKeyAttribute>() != null);
        }

        public static PropertyInfo GetInverseProperty(this Type type, string inverseName)
        {
            // Single throws unless exactly one property has an InverseProperty attribute naming
            // inverseName, ignoring case.
            return type.GetProperties().Single(x => x.GetCustomAttr<InversePropertyAttribute>() != null && inverseName.Equals(x.GetCustomAttr<InversePropertyAttribute>().Property, System.StringComparison.InvariantCultureIgnoreCase));
        }

        public static PropertyInfo GetReference(this PropertyInfo fkproperty)
        {
            // Goes from a key property to the reference it names, looked up by exact name. It
            // returns null for a property that is not a foreign key.
            var fka = fkproperty.GetCustomAttr<ForeignKeyAttribute>();
            if (fka != null)
                return fkproperty.DeclaringType.GetProperty(fka.Name);
            else
                return null;
        }

        public static string GetFullName(this Type type)
        {
            // Removes the generic arity suffix and turns nested-type '+' into '.'. Nullable<int>
            // becomes "System.Int32?", and List<string> becomes
            // "System.Collections.Generic.List<System.String>".
            if (type.IsGenericTypeDefinition)
                return type.FullName.Substring(0, type.FullName.IndexOf('`')).Replace('+', '.');
            else if (type.IsGenericType)
            {
                if (type.GetGenericTypeDefinition() == typeof(Nullable<>))
                    return (type.GetGenericArguments().Single().GetFullName()) + "?";
                return (type.GetGenericTypeDefinition().GetFullName()) + "<" + string.Join(", ", type.GetGenericArguments().Select(x => x.GetFullName())) + ">";
            }
            else
                return type.FullName.Replace('+', '.');
        }

        public static string GetName(this Type type)
        {
            // Like GetFullName but with short names, and ICollection<Order> is written as
            // "Order[]".
            if (type.IsGenericTypeDefinition)
                return type.Name.Substring(0, type.Name.IndexOf('`')).Replace('+', '.');
            else if (type.IsGenericType)
            {
                if (type.GetGenericTypeDefinition() == typeof(Nullable<>))
                    return (type.GetGenericArguments().Single().GetName()) + "?";
                if (type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.ICollection<>))
                    return (type.GetGenericArguments().Single().GetName()) + "[]";
                return (type.GetGenericTypeDefinition().GetName()) + "<" + string.Join(", ", type.GetGenericArguments().Select(x => x.GetName())) + ">";
            }
            else
                return type.Name.Replace('+', '.');
        }

        public static string GetMemberName<T, V>(this Expression<Func<T, V>> expression)
        {
            // Also accepts a member access wrapped in a conversion, as when x => x.Id is boxed to
            // object.
            var member = expression.Body as MemberExpression ?? (expression.Body as UnaryExpression).Operand as MemberExpression;
            return member.Member.Name;
        }

        public static Stack<PropertyInfo> GetPath<TEntity, TResult>(this Expression<Func<TEntity, TResult>> member)
        {
            var stack = new Stack<PropertyInfo>();
            var currentExpression = member.Body;
            while (currentExpression != null)
            {
                // Walks from the last member back toward the parameter. For x =>
                // x.Customer.Address.City it pushes City, Address, Customer, so popping yields the
                // path from the root. The loop also ends at a static member, whose Expression is
                // null.
                var me = currentExpression as MemberExpression ?? (currentExpression as UnaryExpression).Operand as MemberExpression;
                stack.Push(me.Member as PropertyInfo);
                currentExpression = me.Expression;
                if (currentExpression is ParameterExpression) break;
            }
            return stack;
        }

        public static HashSet<string> GetMemberNames(this Expression expr)
        {
            return GetMemberNames(new[] { expr });
        }

        public static PropertyInfo GetLastProperty(this Expression expr)
        {
            var me = expr as MemberExpression ?? (expr as UnaryExpression).Operand as MemberExpression;
            return me.Member as PropertyInfo;
        }

        public static HashSet<string> GetMemberNames(this Expression[] expressions)
        {
            // One visitor is shared for all expressions, so names from every non-null expression
            // gather into one set.
            var mv = new MemberVisitor();
            foreach (var expression in expressions)
            {
                if (expression != null)
                    mv.Visit(expression);
            }

            return mv.members;
        }
    }
}
