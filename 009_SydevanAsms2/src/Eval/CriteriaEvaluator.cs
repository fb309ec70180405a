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
    /// does not parse, or names a field the target lacks, gives Context.InvalidExpression.
    /// </summary>
    public static class CriteriaEvaluator
    {
        static readonly ConcurrentDictionary<Tuple<string, Type>, Delegate> compiled = new ConcurrentDictionary<Tuple<string, Type>, Delegate>();

        public static object Evaluate(string expression, object target)
        {
            if (target is IDictionary dictionary)
            {
                target = FromDictionary(dictionary);
            }
            var type = target?.GetType() ?? typeof(object);
            Delegate fn;
            try
            {
                fn = compiled.GetOrAdd(Tuple.Create(expression, type), x =>
                {
                    var parameter = Expression.Parameter(x.Item2, "it");
                    var body = new CriteriaToEFExpressionConverter().Convert(parameter, CriteriaOperator.Parse(x.Item1));
                    return Expression.Lambda(Expression.Convert(body, typeof(object)), parameter).Compile();
                });
            }
            catch (Exception)
            {
                return Context.InvalidExpression;
            }
            try
            {
                return fn.DynamicInvoke(target);
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>
        /// An object with one property per key, typed as its value (text where the value is null).
        /// </summary>
        static object FromDictionary(IDictionary dictionary)
        {
            var values = dictionary.Keys.Cast<object>().ToDictionary(x => Convert.ToString(x), x => dictionary[x]);
            var type = typeof(object).DeriveTypeForQuery(values.Select(x => new KeyValuePair<string, Type>(x.Key, x.Value?.GetType() ?? typeof(string))));
            var result = Activator.CreateInstance(type);
            foreach (var value in values.Where(x => x.Value != null))
            {
                type.GetProperty(value.Key).SetValue(result, value.Value);
            }
            return result;
        }
    }
}
