/*
 * Extension helpers that build LINQ expression trees over business entities: member access to a
 * named or selected property, access to an entity's one collection of a given element type,
 * replacement of a lambda parameter with another expression, and calls to Enumerable.Count and
 * Enumerable.Sum over a collection. They chain, e.g. MakeSetAccess then Count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Linq.Expressions;
using Sydevan.Asms2.Production;
using Sydevan.Data;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Business;
using Newtonsoft.Json;
using Sydevan.Asms2.DataModelling;
using System.Collections.Concurrent;
using System.Xml.Serialization;
using Sydevan.Data.Cache;

namespace Sydevan.Asms2
{
    public static class Expressions
    {
        public static Expression MakeSetAccess<T>(this Expression expr) where T : BusinessEntity
        {
            var collectionType = typeof(IEnumerable<T>);
            // Single throws unless exactly one property of the expression's type is accepted as
            // IEnumerable<T>, so a type with two such collections cannot use this.
            var prop = expr.Type.GetProperties().Single(x => collectionType.Accepts(x.PropertyType));
            return Expression.MakeMemberAccess(expr, prop);
        }
        public static Expression Eval<T, V>(this Expression expr, Expression<Func<T, V>> expression) where T : BusinessEntity
        {
            return expression;
        }
        /// <summary>
        /// The lambda's body with the parameter of that name replaced by value, seen as type.
        /// </summary>
        public static Expression Partial(this LambdaExpression lambda, string name, Expression value, Type type)
        {
            // A Convert node is added only when the value's type is not assignable to type, e.g.
            // an int expression where long is expected.
            if (!type.IsAssignableFrom(value.Type))
                value = Expression.Convert(value, type);
            // Single requires exactly one lambda parameter with that name.
            return EFExpressionVisitor.ReplaceParameter(lambda.Body, lambda.Parameters.Single(x => x.Name == name), value);
        }
        public static Expression MemberAccess<T>(this Expression expr, Expression<Func<T, object>> member) where T : BusinessEntity
        {
            return Expression.MakeMemberAccess(expr, member.GetLastProperty());
        }
        public static Expression MemberAccess(this Expression expr, string name)
        {
            return Expression.MakeMemberAccess(expr, expr.Type.FindProperty(name));
        }
        public static Expression Count(this Expression expr)
        {
            // The element type is the single generic argument, so expr needs a type like
            // IEnumerable<Order> or List<Order>; a non-generic or two-argument type throws.
            var underlyingType = expr.Type.GetGenericArguments().Single();
            // Only the Count overload without a predicate has one parameter; it is generic, so it
            // is closed over the element type.
            var mi = typeof(Enumerable).GetMember("Count").OfType<MethodInfo>().Single(x => x.GetParameters().Length == 1).MakeGenericMethod(underlyingType);
            return Expression.Call(null, mi, new Expression[] { expr });
        }
        public static Expression Sum(this Expression expr)
        {
            var underlyingType = expr.Type.GetGenericArguments().Single();
            // Picks the one-parameter Enumerable.Sum whose parameter is IEnumerable of the element type.
            // The Sum overloads for int, decimal and other numbers are not generic, so no
            // MakeGenericMethod is needed for them.
            var mi = typeof(Enumerable).GetMember("Sum").OfType<MethodInfo>().Single(x => x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType == typeof(IEnumerable<>).MakeGenericType(underlyingType));
            return Expression.Call(null, mi, new Expression[] { expr });
        }
    }
    
}
