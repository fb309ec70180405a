// Stand-in for the product's DevExpress criteria expression engine (Sydevan.CAM.Expressions.Engines.Devexpress). No
// served package evaluates that language, so it keeps the constants it is given and evaluates nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using Sydevan.CAM.Common.Interfaces;

namespace Sydevan.CAM.Expressions.Engines.Devexpress
{
    public class DevexpressEngine : IExpressionEvaluator
    {
        private readonly List<IConstant> constants = new List<IConstant>();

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

        private static NotSupportedException notSupported() => new NotSupportedException("The DevExpress expression engine is not available here");

        public object GetNestingContext(object layout, object operation) => throw notSupported();
        public bool EvaluateBool(object context, string expression, bool? defaultValue = null) => throw notSupported();
        public string EvaluateString(object context, string expression, string defaultValue = null) => throw notSupported();
        public string EvaluateNullableString(object context, string expression) => throw notSupported();
        public T Evaluate<T>(object context, string expression) => throw notSupported();
        public object Evaluate(object context, string expression, Type genericType) => throw notSupported();
        public object Evaluate(object context, string expression, object defaultValue, object errorValue, Type genericType) => throw notSupported();
        public T Evaluate<T>(object context, string expression, T defaultValue, T errorValue) => throw notSupported();
        public bool TryEvaluate<T>(object context, string expression, out T result) => throw notSupported();
        public int EvaluateInt(object context, string expression, int? defaultValue = null) => throw notSupported();
        public T EvaluateEnum<T>(object context, string expression) where T : Enum => throw notSupported();
        public double EvaluateDouble(object context, string expression, double? defaultValue = null) => throw notSupported();
        public double? EvaluateNullableDouble(object context, string expression, double? defaultValue = null) => throw notSupported();
        public bool ValidateExpression(object context, string expression, out Exception validationException) => throw notSupported();
        public T FirstOrDefault<T>(object filterObject, IEnumerable<T> select, Func<T, string> func) => throw notSupported();
        public bool Any<T>(object filterObject, IEnumerable<T> select, Func<T, string> func) where T : class => throw notSupported();
        public IEnumerable<T> Where<T>(object filterObject, IEnumerable<T> select, Func<T, string> func) => throw notSupported();

        public void Dispose()
        {
        }
    }
}
