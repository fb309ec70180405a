using Sydevan.Data.Metadata;
using System;
using System.Collections.Concurrent;
using System.Data.Entity;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Infrastructure.Interception;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Data.Common;
using System.Reflection.Emit;
using System.Text.RegularExpressions;

namespace Sydevan.Data.Dynamic
{
    public class InlineSqlFunctionAttribute : DbFunctionAttribute
    {
        /// <summary>
        /// Keyed by a case-insensitive regex for the name followed by "(". The value is the SQL
        /// prefix that replaces the match, and it keeps the original arguments and closing
        /// parenthesis.
        /// </summary>
        public static readonly ConcurrentDictionary<Regex, string> Functions = new ConcurrentDictionary<Regex, string>();

        private static readonly ConcurrentDictionary<string, Regex> Patterns = new ConcurrentDictionary<string, Regex>();

        public InlineSqlFunctionAttribute(string name, string commandText)
          : base("dbo", name)
        {
            // One Regex is kept per name, so repeated construction reuses the existing entry.
            Functions.GetOrAdd(Patterns.GetOrAdd(name, n => new Regex(n + "\\(", RegexOptions.IgnoreCase)), commandText);
        }
    }

    public static class DataFunctions
    {
        [InlineSqlFunction("ToInt", "convert(int, ")]
        public static int? ToInt(object value) => (int?)typeof(int?).Parse(value);

        [InlineSqlFunction("ToDecimal", "convert(decimal(28, 10), ")]
        public static decimal? ToDecimal(object value) => (decimal?)typeof(decimal?).Parse(value);

        [InlineSqlFunction("ToDouble", "convert(float, ")]
        public static double? ToDouble(object value) => (double?)typeof(double?).Parse(value);
    }

    public class DataTypeConversionsConvention : IStoreModelConvention<EntityContainer>
    {
        public void Apply(EntityContainer item, DbModel model)
        {
            MapStoreFunction<object, int?>(model, DataFunctions.ToInt);
            MapStoreFunction<object, decimal?>(model, DataFunctions.ToDecimal);
            MapStoreFunction<object, double?>(model, DataFunctions.ToDouble);
        }

        /// <summary>
        /// Nullable types are unwrapped first, and an object parameter is declared as a string. Any
        /// type not listed throws.
        /// </summary>
        private PrimitiveType GetEdmType(Type type)
        {
            type = type.GetValueType();

            if (type == typeof(object)) return PrimitiveType.GetEdmPrimitiveType(PrimitiveTypeKind.String);
            if (type == typeof(int)) return PrimitiveType.GetEdmPrimitiveType(PrimitiveTypeKind.Int32);
            if (type == typeof(string)) return PrimitiveType.GetEdmPrimitiveType(PrimitiveTypeKind.String);
            if (type == typeof(decimal)) return PrimitiveType.GetEdmPrimitiveType(PrimitiveTypeKind.Decimal);
            if (type == typeof(double)) return PrimitiveType.GetEdmPrimitiveType(PrimitiveTypeKind.Double);
            if (type == typeof(bool)) return PrimitiveType.GetEdmPrimitiveType(PrimitiveTypeKind.Boolean);
            if (type == typeof(DateTime)) return PrimitiveType.GetEdmPrimitiveType(PrimitiveTypeKind.DateTime);
            if (type == typeof(Guid)) return PrimitiveType.GetEdmPrimitiveType(PrimitiveTypeKind.Guid);

            throw new ArgumentException("Unimplemented type: " + type.GetFullName());
        }

        /// <summary>
        /// Methods without the attribute add nothing. The function is registered as built-in and
        /// composable, with a single input parameter, and its name and schema come from the
        /// attribute.
        /// </summary>
        private void MapStoreFunction<P, R>(DbModel model, Func<P, R> call)
        {
            var attribute = call.Method.GetCustomAttr<InlineSqlFunctionAttribute>();

            if (attribute != null)
            {
                var edmReturnType = GetEdmType(typeof(R));
                var edmValueType = GetEdmType(typeof(P));

                var payload = new EdmFunctionPayload
                {
                    Parameters = new[]
                    {
                        FunctionParameter.Create("value", edmValueType, ParameterMode.In),
                    },
                    ReturnParameters = new[]
                    {
                        FunctionParameter.Create("ReturnValue", edmReturnType, ParameterMode.ReturnValue),
                    },
                    ParameterTypeSemantics = ParameterTypeSemantics.AllowImplicitConversion,
                    IsComposable = true,
                    IsBuiltIn = true,
                    IsAggregate = false,
                    IsFromProviderManifest = true,
                    StoreFunctionName = attribute.FunctionName,
                    Schema = attribute.NamespaceName
                };

                model.StoreModel.AddItem(EdmFunction.Create(attribute.FunctionName, attribute.NamespaceName, DataSpace.SSpace, payload, null));
            }
        }
    }

    public class Asms2DbCommandInterceptor : DbCommandInterceptor
    {
        public static readonly Regex ToIntPattern = new Regex("ToInt\\(", RegexOptions.IgnoreCase);
        public static readonly Regex ToDecimalPattern = new Regex("ToDecimal\\(", RegexOptions.IgnoreCase);
        public static readonly Regex ToDoublePattern = new Regex("ToDouble\\(", RegexOptions.IgnoreCase);

        public override void ReaderExecuting(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext)
        {
            // Every registered replacement is applied to the text in turn. Only reader commands
            // pass through here, so non-query and scalar commands are not rewritten.
            foreach (var replacement in InlineSqlFunctionAttribute.Functions)
                command.CommandText = replacement.Key.Replace(command.CommandText, replacement.Value);

            base.ReaderExecuting(command, interceptionContext);
        }
    }

}
