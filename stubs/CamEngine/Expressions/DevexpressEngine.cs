// Stand-in for the product's DevExpress criteria expression engine (Sydevan.CAM.Expressions.Engines.Devexpress): it
// hands the criteria to the criteria replacement in stubs/DevExpress (CriteriaOperator.Parse, then
// CriteriaToEFExpressionConverter over the context's type) and runs them on the context. Its constants are kept
// but cannot be named in a criteria.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using DevExpress.Data.Filtering;
using DevExpress.Data.Linq;
using Sydevan.CAM.Common.Interfaces;

namespace Sydevan.CAM.Expressions.Engines.Devexpress
{
    public class DevexpressEngine : IExpressionEvaluator
    {
        private readonly List<IConstant> constants = new List<IConstant>();

        /// <summary>
        /// The engine the front end's editors share.
        /// </summary>
        public static DevexpressEngine DefaultInstance { get; } = new DevexpressEngine();

        /// <summary>
        /// The criteria's value on the object as text; errorValue when it cannot be worked out.
        /// </summary>
        public static string EvaluateToString(object context, string expression, string errorValue)
        {
            return new DevexpressEngine().Evaluate(context, expression, null, errorValue, typeof(string)) as string;
        }

        public IExpressionEvaluator UseConstants(IEnumerable<IConstant> constants)
        {
            this.constants.Clear();
            return AddConstants(constants);
        }

        public IExpressionEvaluator AddConstants(IEnumerable<IConstant> constants)
        {
            this.constants.AddRange(constants ?? Enumerable.Empty<IConstant>());
            return this;
        }

        public object GetNestingContext(object layout, object operation) => new { layout, operation };

        public object Evaluate(object context, string expression, Type genericType)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));
            var parameter = Expression.Parameter(context.GetType(), "context");
            var body = new CriteriaToEFExpressionConverter().Convert(parameter, CriteriaOperator.Parse(expression));
            object value = Expression.Lambda(Expression.Convert(body, typeof(object)), parameter).Compile().DynamicInvoke(context);
            if (value == null || genericType == null || genericType.IsInstanceOfType(value))
                return value;
            Type type = Nullable.GetUnderlyingType(genericType) ?? genericType;
            if (type == typeof(string))
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            return type.IsEnum ? Enum.Parse(type, value.ToString(), true) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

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

        public bool ValidateExpression(object context, string expression, out Exception validationException)
        {
            try
            {
                if (context == null)
                    CriteriaOperator.Parse(expression);
                else
                    Evaluate(context, expression, null);
                validationException = null;
                return true;
            }
            catch (Exception e)
            {
                validationException = e;
                return false;
            }
        }

        public T FirstOrDefault<T>(object filterObject, IEnumerable<T> select, Func<T, string> func) => Where(filterObject, select, func).FirstOrDefault();

        public bool Any<T>(object filterObject, IEnumerable<T> select, Func<T, string> func) where T : class => Where(filterObject, select, func).Any();

        public IEnumerable<T> Where<T>(object filterObject, IEnumerable<T> select, Func<T, string> func) =>
            select?.Where(x => EvaluateBool(filterObject, func(x), false)) ?? Enumerable.Empty<T>();

        public void Dispose()
        {
        }
    }
}
