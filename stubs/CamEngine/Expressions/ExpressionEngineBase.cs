// Part of the expression engine stand-ins (see JavascriptEngine and DevexpressEngine): what both engines answer
// alike, built on each engine's own Evaluate(context, expression, type).
using System;
using System.Collections.Generic;
using System.Linq;
using Sydevan.CAM.Common.Interfaces;

namespace Sydevan.CAM.Expressions.Engines
{
    public abstract class ExpressionEngineBase : IExpressionEvaluator
    {
        public abstract IExpressionEvaluator UseConstants(IEnumerable<IConstant> constants);

        public abstract IExpressionEvaluator AddConstants(IEnumerable<IConstant> constants);

        public abstract object Evaluate(object context, string expression, Type genericType);

        public abstract bool ValidateExpression(object context, string expression, out Exception validationException);

        public virtual void Dispose()
        {
        }

        public object GetNestingContext(object layout, object operation) => new { layout, operation };

        public object Evaluate(object context, string expression, object defaultValue, object errorValue, Type genericType)
        {
            if (string.IsNullOrWhiteSpace(expression))
                return defaultValue;
            try
            {
                return Evaluate(context, expression, genericType) ?? defaultValue;
            }
            catch (Exception)
            {
                return errorValue;
            }
        }

        public T Evaluate<T>(object context, string expression) => (T)Evaluate(context, expression, typeof(T));

        public T Evaluate<T>(object context, string expression, T defaultValue, T errorValue) => (T)Evaluate(context, expression, defaultValue, errorValue, typeof(T));

        public bool TryEvaluate<T>(object context, string expression, out T result)
        {
            try
            {
                result = Evaluate<T>(context, expression);
                return true;
            }
            catch (Exception)
            {
                result = default;
                return false;
            }
        }

        public bool EvaluateBool(object context, string expression, bool? defaultValue = null) =>
            defaultValue.HasValue ? Evaluate(context, expression, defaultValue.Value, defaultValue.Value) : Evaluate<bool>(context, expression);

        public string EvaluateString(object context, string expression, string defaultValue = null) => Evaluate(context, expression, defaultValue, defaultValue);

        public string EvaluateNullableString(object context, string expression) => Evaluate<string>(context, expression, null, null);

        public int EvaluateInt(object context, string expression, int? defaultValue = null) =>
            defaultValue.HasValue ? Evaluate(context, expression, defaultValue.Value, defaultValue.Value) : Evaluate<int>(context, expression);

        public T EvaluateEnum<T>(object context, string expression) where T : Enum => Evaluate<T>(context, expression);

        public double EvaluateDouble(object context, string expression, double? defaultValue = null) =>
            defaultValue.HasValue ? Evaluate(context, expression, defaultValue.Value, defaultValue.Value) : Evaluate<double>(context, expression);

        public double? EvaluateNullableDouble(object context, string expression, double? defaultValue = null) => Evaluate(context, expression, defaultValue, defaultValue);

        public T FirstOrDefault<T>(object filterObject, IEnumerable<T> select, Func<T, string> func) => Where(filterObject, select, func).FirstOrDefault();

        public bool Any<T>(object filterObject, IEnumerable<T> select, Func<T, string> func) where T : class => Where(filterObject, select, func).Any();

        public IEnumerable<T> Where<T>(object filterObject, IEnumerable<T> select, Func<T, string> func) =>
            select?.Where(x => EvaluateBool(filterObject, func(x), false)) ?? Enumerable.Empty<T>();
    }
}
