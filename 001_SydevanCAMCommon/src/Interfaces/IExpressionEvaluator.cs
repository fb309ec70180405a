/*
 * Contract for evaluating string expressions against a context object and getting typed results.
 * Overloads differ in how a default, an error value or a runtime Type is given. It can also
 * validate an expression, take in constants, and filter sequences by an expression built per item.
 * The evaluator is IDisposable, so its owner should dispose it after use.
 */
using System;
using System.Collections.Generic;

namespace Sydevan.CAM.Common.Interfaces
{
    public interface IExpressionEvaluator : IDisposable
    {
        /// <summary>
        /// Returns an object built from a layout and an operation that callers can pass as the
        /// context argument.
        /// </summary>
        object GetNestingContext(object layout, object operation);
        bool EvaluateBool(object context, string expression, bool? defaultValue = null);
        string EvaluateString(object context, string expression, string defaultValue = null);
        string EvaluateNullableString(object context, string expression);
        T Evaluate<T>(object context, string expression);

        /// <summary>
        /// This non-generic overload takes the result type as a runtime Type, for use when T is not
        /// known at compile time.
        /// </summary>
        object Evaluate(object context, string expression, Type genericType);
        object Evaluate(object context, string expression, object defaultValue, object errorValue, Type genericType);
        T Evaluate<T>(object context, string expression, T defaultValue, T errorValue);
        /// <summary>
        /// Reports success through its bool return and passes the value through result instead of
        /// needing a default.
        /// </summary>
        bool TryEvaluate<T>(object context, string expression, out T result);

        int EvaluateInt(object context, string expression, int? defaultValue = null);
        T EvaluateEnum<T>(object context, string expression) where T : Enum;
        double EvaluateDouble(object context, string expression, double? defaultValue = null);
        double? EvaluateNullableDouble(object context, string expression, double? defaultValue = null);
        bool ValidateExpression(object context, string expression, out Exception validationException);

        /// <summary>
        /// Both constant methods return an IExpressionEvaluator, so calls can be chained.
        /// </summary>
        IExpressionEvaluator UseConstants(IEnumerable<IConstant> constants);
        IExpressionEvaluator AddConstants(IEnumerable<IConstant> constants);
        T FirstOrDefault<T>(object filterObject, IEnumerable<T> select, Func<T,string> func);
        bool Any<T>(object filterObject, IEnumerable<T> select, Func<T, string> func) where T : class;
        IEnumerable<T> Where<T>(object filterObject, IEnumerable<T> select, Func<T, string> func);
    }
}
