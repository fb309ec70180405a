// Stand-in for the product's JavaScript expression engine (Sydevan.CAM.Expressions.Engines.Javascript); it hands the
// expressions and constants on to Jint. The evaluated object is reachable in an expression as `context` and as `input`;
// an ASF context (JavaScriptContextCAM) also as `data`, and each of its properties but `input` as a constant named with a
// lower-case first letter (`layout` for `data.Layout`), as the front end's editor declares them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Jint;
using Sydevan.CAM.ASF.ExpressionContext;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.Common.Interfaces;

namespace Sydevan.CAM.Expressions.Engines.Javascript
{
    public partial class JavascriptEngine : ExpressionEngineBase
    {
        private Engine engine = new Engine();

        public override IExpressionEvaluator UseConstants(IEnumerable<IConstant> constants)
        {
            engine.Dispose();
            engine = new Engine();
            return AddConstants(constants);
        }

        public override IExpressionEvaluator AddConstants(IEnumerable<IConstant> constants)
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

        public override object Evaluate(object context, string expression, Type genericType)
        {
            engine.SetValue("context", context);
            engine.SetValue("input", context);
            if (context is JavaScriptContextCAM)
            {
                engine.SetValue("data", context);
                foreach (var property in context.GetType().GetProperties().Where(p => !"input".Equals(p.Name)))
                    engine.SetValue(char.ToLower(property.Name[0]) + property.Name.Substring(1), property.GetValue(context));
            }
            object value = engine.Evaluate(expression).ToObject();
            if (value == null || genericType == null || genericType.IsInstanceOfType(value))
                return value;
            Type type = Nullable.GetUnderlyingType(genericType) ?? genericType;
            return type.IsEnum ? Enum.Parse(type, value.ToString(), true) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        public override bool ValidateExpression(object context, string expression, out Exception validationException)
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

        public override void Dispose()
        {
            engine.Dispose();
        }
    }
}
