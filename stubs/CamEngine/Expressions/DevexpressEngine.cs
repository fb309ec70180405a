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
    public class DevexpressEngine : ExpressionEngineBase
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

        public override IExpressionEvaluator UseConstants(IEnumerable<IConstant> constants)
        {
            this.constants.Clear();
            return AddConstants(constants);
        }

        public override IExpressionEvaluator AddConstants(IEnumerable<IConstant> constants)
        {
            this.constants.AddRange(constants ?? Enumerable.Empty<IConstant>());
            return this;
        }

        public override object Evaluate(object context, string expression, Type genericType)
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

        public override bool ValidateExpression(object context, string expression, out Exception validationException)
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
    }
}
