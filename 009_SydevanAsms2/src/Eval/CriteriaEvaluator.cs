using DevExpress.Data.Filtering;
using DevExpress.Data.Linq;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Sydevan.Asms2.Eval
{
    /// <summary>
    /// Evaluates the product's expressions (criteria language: [Field] paths, operators, Iif,
    /// Concat, Coalesce …) over an object, the keys of a dictionary or nothing. An expression that
    /// does not parse, names a field the target lacks or fits none of its types gives
    /// Context.InvalidExpression.
    /// </summary>
    public static class CriteriaEvaluator
    {
        static readonly ConcurrentDictionary<Tuple<string, Type>, Delegate> compiled = new ConcurrentDictionary<Tuple<string, Type>, Delegate>();

        public static object Evaluate(string expression, object target)
        {
            CriteriaOperator criteria;
            try
            {
                criteria = CriteriaOperator.Parse(expression);
            }
            catch (Exception)
            {
                return Context.InvalidExpression;
            }
            var dictionary = target as IDictionary;
            // A key bound to null has no type: it is read as text, else as a number, so that
            // callers binding every column to null check the expression's structure only.
            foreach (var nullType in dictionary == null ? new[] { typeof(string) } : new[] { typeof(string), typeof(decimal) })
            {
                var source = dictionary == null ? target : FromDictionary(dictionary, nullType);
                Delegate fn;
                try
                {
                    fn = Compile(expression, criteria, source?.GetType() ?? typeof(object));
                }
                catch (Exception)
                {
                    continue;
                }
                try
                {
                    return fn.DynamicInvoke(source);
                }
                catch (System.Reflection.TargetInvocationException e) when (e.InnerException is NullReferenceException)
                {
                    // As in SQL, an operation on a missing value gives no value.
                    return null;
                }
                catch (System.Reflection.TargetInvocationException e)
                {
                    throw e.InnerException;
                }
            }
            return Context.InvalidExpression;
        }

        static Delegate Compile(string expression, CriteriaOperator criteria, Type type)
        {
            return compiled.GetOrAdd(Tuple.Create(expression, type), x =>
            {
                var parameter = Expression.Parameter(x.Item2, "it");
                var body = new CriteriaToEFExpressionConverter().Convert(parameter, criteria);
                return Expression.Lambda(Expression.Convert(body, typeof(object)), parameter).Compile();
            });
        }

        /// <summary>
        /// An object with one property per key, typed as its value (nullType where it is null).
        /// </summary>
        static object FromDictionary(IDictionary dictionary, Type nullType)
        {
            var values = dictionary.Keys.Cast<object>().ToDictionary(x => Convert.ToString(x), x => dictionary[x]);
            var type = typeof(object).DeriveTypeForQuery(values.Select(x => new KeyValuePair<string, Type>(x.Key, x.Value?.GetType() ?? nullType)));
            var result = Activator.CreateInstance(type);
            foreach (var value in values.Where(x => x.Value != null))
            {
                type.GetProperty(value.Key).SetValue(result, value.Value);
            }
            return result;
        }
    }
}
