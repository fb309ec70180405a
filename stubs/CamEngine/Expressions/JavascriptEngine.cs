// Stand-in for the product's JavaScript expression engine (Sydevan.CAM.Expressions.Engines.Javascript); it hands the
// expressions and constants on to Jint. The evaluated object is reachable in an expression as `context` and as `input`
// (the name the front end's editor declares it under).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Jint;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.Common.Interfaces;

namespace Sydevan.CAM.Expressions.Engines.Javascript
{
    public partial class JavascriptEngine : IExpressionEvaluator
    {
        private Engine engine = new Engine();

        public IExpressionEvaluator UseConstants(IEnumerable<IConstant> constants)
        {
            engine.Dispose();
            engine = new Engine();
            return AddConstants(constants);
        }

        public IExpressionEvaluator AddConstants(IEnumerable<IConstant> constants)
        {
            foreach (var constant in constants ?? Enumerable.Empty<IConstant>())
                engine.SetValue(constant.Name, ToValue(constant));
            return this;
        }

        private static object ToValue(IConstant constant)
        {
            switch (constant.TypeName)
            {
                case SupportedTypes.Boolean:
                    return bool.TryParse(constant.Value, out var boolean) ? boolean : constant.Value == "1";
                case SupportedTypes.Int32:
                    return int.Parse(constant.Value);
                case SupportedTypes.Double:
                    return double.Parse(constant.Value);
                case SupportedTypes.DateTime:
                    return DateTime.Parse(constant.Value);
                default:
                    return constant.Value;
            }
        }

        public object GetNestingContext(object layout, object operation) => new { layout, operation };

        public object Evaluate(object context, string expression, Type genericType)
        {
            engine.SetValue("context", context);
            engine.SetValue("input", context);
            object value = engine.Evaluate(expression).ToObject();
            if (value == null || genericType == null || genericType.IsInstanceOfType(value))
                return value;
            Type type = Nullable.GetUnderlyingType(genericType) ?? genericType;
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
                Engine.PrepareScript(expression);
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
            engine.Dispose();
        }
    }
}
