/*
 * Type helpers for the dynamic data layer. They provide named Type constants and sets of numeric
 * types, and resolve type-name strings to Types through a settable fallback. Other helpers convert
 * between nullable and underlying types and test assignability. Parse turns loose input into a
 * value of a target type: DBNull, null-like words, yes/no text, JSON or single-item collections,
 * and numbers using either decimal separator. Further helpers read table and lookup attributes and
 * find properties by wildcard. DefaultMappingAttribute resolves its expression either literally
 * or, with a leading @, as a property name.
 */
using ASMS2.Common;
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Editing;
using Sydevan.Data.Metadata;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;

namespace Sydevan.Data.Dynamic
{
    public static class DataTypes
    {
        public static readonly Type String = typeof(string);

        public static readonly Type Guid = typeof(System.Guid);

        public static readonly Type Boolean = typeof(bool);

        public static readonly Type Int8 = typeof(sbyte);
        public static readonly Type UInt8 = typeof(byte);
        public static readonly Type Int16 = typeof(short);
        public static readonly Type UInt16 = typeof(ushort);
        public static readonly Type Int32 = typeof(int);
        public static readonly Type UInt32 = typeof(uint);
        public static readonly Type Int64 = typeof(long);
        public static readonly Type UInt64 = typeof(ulong);

        public static readonly Type Float = typeof(float);
        public static readonly Type Double = typeof(double);
        public static readonly Type Decimal = typeof(decimal);

        public static readonly Type DateTime = typeof(System.DateTime);
        public static readonly Type TimeSpan = typeof(System.TimeSpan);

        public static readonly HashSet<Type> Integers = new HashSet<Type> { Int8, UInt8, Int16, UInt16, Int32, UInt32, Int64, UInt64 };
        /// <summary>
        /// Static fields initialise in textual order, so Integers must stay above this line and the
        /// nullable sets below it. Numbers holds the eight integer types plus float, double and
        /// decimal, eleven in all.
        /// </summary>
        public static readonly HashSet<Type> Numbers = new HashSet<Type>(Integers.Concat(new[] { Float, Double, Decimal }));

        /// <summary>
        /// Each entry goes through ToNullable, for example int becomes int?.
        /// </summary>
        public static readonly HashSet<Type> NullableIntegers = new HashSet<Type>(Integers.Select(x => x.ToNullable()));
        public static readonly HashSet<Type> NullableNumbers = new HashSet<Type>(Numbers.Select(x => x.ToNullable()));

        /// <summary>
        /// GetType calls this before anything else, so it must be assigned first. Returning null
        /// from it means "not handled here" and lets the normal lookup run.
        /// </summary>
        public static Func<string, Type> GetTypeFallback;

        /// <summary>
        /// Offers only string and bool, each as a (name, name) pair of its full name.
        /// </summary>
        public static IEnumerable GetAvailableTypes()
        {
            return new[]
            {
                (String.GetFullName(), String.GetFullName()),
                (Boolean.GetFullName(), Boolean.GetFullName())
            }.AsEnumerable();
        }

        /// <summary>
        /// Generic IEnumerable names are resolved recursively.
        /// "System.Collections.Generic.IEnumerable&lt;System.String&gt;" keeps
        /// "&lt;System.String&gt;" after the prefix, trims the angle brackets and yields
        /// IEnumerable&lt;string&gt;.
        /// </summary>
        public static Type GetType(string name)
        {
            if (name.StartsWith("System.Collections.Generic.IEnumerable<"))
            {
                name = name.Substring("System.Collections.Generic.IEnumerable".Length).Trim('<', '>');
                return typeof(IEnumerable<>).MakeGenericType(GetType(name));
            }

            var type = GetTypeFallback(name);
            if (type == null)
            {
                // A bracketed suffix is cut off, so "X[filter]" resolves as "X". A bracket at
                // index 0 is not cut.
                var strBracket = name.IndexOf("[");
                if (strBracket > 0)
                {
                    name = name.Substring(0, strBracket);
                }

                if (name == "Sydevan.Asms2.PropertySet")
                {
                    name += "Table";
                }

                type = System.Type.GetType(name);

                if (type == null)
                {
                    // First throws InvalidOperationException when no loaded assembly defines the
                    // name.
                    type = AppDomain.CurrentDomain.GetAssemblies().Select(x => x.GetType(name)).Where(x => x != null).First();
                }
            }

            return type;
        }

        /// <summary>
        /// A type can choose its own storage type through a parameterless GetStorageType method,
        /// which is invoked with no target and so must be static. BusinessEntity subtypes are
        /// stored as Int32, and any other type as itself.
        /// </summary>
        public static Type GetStorageType(this Type type)
        {
            var method = type.GetMethod("GetStorageType", Type.EmptyTypes);

            if (method != null)
                return (Type)method.Invoke(null, new object[] { });

            if (Accepts(typeof(BusinessEntity), type))
                return Int32;

            return type;
        }

        /// <summary>
        /// Reference and Nullable&lt;&gt; types give null. Other value types give their zero value,
        /// for example 0 for int or false for bool.
        /// </summary>
        public static object GetDefaultValue(this Type type)
        {
            if (type.IsNullable())
                return null;

            return Activator.CreateInstance(type);
        }

        /// <summary>
        /// Compared after lowercasing but without trimming, so "Yes" matches and " yes" does not.
        /// </summary>
        private static HashSet<string> trueValues = new HashSet<string> { "1", "yes", "y", "true" };
        private static HashSet<string> falseValues = new HashSet<string> { "0", "no", "n", "false" };
        private static readonly CultureInfo DotCultureInfo = CultureInfo.InvariantCulture;
        /// <summary>
        /// Used to parse numbers that contain a comma when the current culture's decimal separator
        /// is something else.
        /// </summary>
        private static readonly CultureInfo CommaCultureInfo = CultureInfo.GetCultureInfo("ro-RO");
        /// <summary>
        /// Only non-nullable value types are wrapped: int gives int?, while int? and string come
        /// back unchanged.
        /// </summary>
        public static Type ToNullable(this Type target)
        {
            if (target.IsValueType && (!target.IsGenericType || target.GetGenericTypeDefinition() != typeof(Nullable<>)))
                return typeof(Nullable<>).MakeGenericType(target);

            return target;
        }

        /// <summary>
        /// Unwraps Nullable&lt;&gt;, so int? gives int. Every other type comes back as is.
        /// </summary>
        public static Type GetValueType(this Type target)
        {
            if (target.IsValueType)
                if (target.IsGenericType && target.GetGenericTypeDefinition() == typeof(Nullable<>))
                    return target.GetGenericArguments().Single();
                else return target;

            return target;
        }

        public static bool IsNullable(this Type target) => !target.IsValueType || (target.IsGenericType && target.GetGenericTypeDefinition() == typeof(Nullable<>));

        public static bool Accepts<T>(this Type target) => Accepts(target, typeof(T));

        /// <summary>
        /// A null target accepts nothing. Otherwise the rule is plain assignability, for example
        /// object accepts string.
        /// </summary>
        public static bool Accepts(this Type target, Type other) => target != null && target.IsAssignableFrom(other);

        public static bool AcceptsAny(this Type target, IEnumerable<Type> others) => target != null && others.Any(x => Accepts(target, x));

        public static bool AcceptsAny(this Type target, params Type[] others) => AcceptsAny(target, others.AsEnumerable());


        public static bool IsGeneric(this Type type, Type genericType)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == genericType;
        }

        /// <summary>
        /// Conversion order: DBNull and null-like words become null, booleans come from yes/no
        /// text, and strings are trimmed before collection or number handling. A value already
        /// assignable to the target is returned, null gives null or the default, and anything else
        /// goes through Convert.ChangeType.
        /// </summary>
        public static object Parse(this Type target, object value)
        {
            if (value is DBNull)
                value = null;

            var valStr = value as string;
            // Only strings shorter than 10 characters are checked. Trimmed and lowercased, "",
            // "null", "n/a", "empty", "none" and "-" all count as null, so blank text also does.
            var isNull = valStr != null && valStr.Length < 10 && (valStr.ToLower().Trim() == "null" || valStr.ToLower().Trim() == "n/a" || valStr.ToLower().Trim() == "empty" || valStr.ToLower().Trim() == "none" || valStr.ToLower().Trim() == "-" || valStr.ToLower().Trim() == "");
            if (isNull)
                value = null;

            if (value != null)
            {
                // Text outside both word sets falls through. For example "maybe" later fails in
                // Convert.ChangeType and ends in the "Could not parse" exception.
                if (target == typeof(bool) || target == typeof(bool?))
                {
                    if (value is bool)
                        return (bool)value;

                    try
                    {
                        var valueStr = value.ToString().ToLower();

                        if (trueValues.Contains(valueStr))
                            return true;
                        if (falseValues.Contains(valueStr))
                            return false;
                    }
                    catch (Exception ex)
                    {
                        Logger.Debug($"Cound not convert to a boolean value `{value}`");
                        Logger.Error(ex);
                    }
                }

                if (value is string)
                {
                    var str = ((string)value).Trim();
                    value = str;

                    // A string bound for a list or array is read as JSON when it starts with "[".
                    // Otherwise it becomes one element. For List<string>, "abc" gives a one-item
                    // list, and for int[], "42" is JSON-read into { 42 }.
                    if (target.IsArray || target.IsGeneric(typeof(ObservableCollection<>)) || target.IsGeneric(typeof(IEnumerable<>)) || target.IsGeneric(typeof(List<>)) || target.IsGeneric(typeof(ICollection<>)) || target.IsGeneric(typeof(IList<>)))
                    {
                        if (value.ToString().Trim().StartsWith("["))
                        {
                            value = JsonConvert.DeserializeObject(value.ToString(), target);
                        }
                        else if (value.ToString().Trim().Length > 0)
                        {
                            var elementType = target.IsArray ? target.GetElementType() : target.GetGenericArguments().First();
                            var array = Array.CreateInstance(elementType, 1);

                            if (array.GetType().GetElementType() == typeof(string) && !value.ToString().Trim().StartsWith("\""))
                                array.SetValue(value.ToString(), 0);
                            else
                                array.SetValue(JsonConvert.DeserializeObject(value.ToString(), elementType), 0);

                            // An array satisfies the array and interface targets directly. A
                            // concrete collection such as List<T> or ObservableCollection<T> is
                            // built through its constructor that takes IEnumerable<T>.
                            if (target.IsArray || target.IsInterface)
                                value = array;
                            else
                                value = target.GetConstructor(new[] { typeof(IEnumerable<>).MakeGenericType(elementType) }).Invoke(new object[] { array });
                        }
                    }
                    else if (Numbers.Contains(target.GetValueType()))
                    {
                        var culture = Thread.CurrentThread.CurrentCulture;
                        // The separator in the text picks the culture. "1.5" under a comma-decimal
                        // culture is read with the invariant culture, and "1,5" under a
                        // dot-decimal culture is read with the comma culture, both giving 1.5.
                        if (str.Contains('.') && Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator != ".")
                        {
                            culture = DotCultureInfo;
                        }
                        else if (str.Contains(',') && Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator != ",")
                        {
                            culture = CommaCultureInfo;
                        }

                        try
                        {
                            value = Convert.ChangeType(str, target.GetValueType(), culture);
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                    }
                }

                // Parsed collections and numbers, and strings for string targets, return here.
                // Values that are not assignable continue to the conversions below.
                if (target.Accepts(value.GetType()))
                    return value;
            }

            // For example, "none" parsed to int gives 0 and to int? gives null.
            if (value == null)
            {
                if (target.IsNullable())
                    return null;
                else
                    return target.GetDefaultValue();
            }

            try
            {
                // TimeSpan is parsed from the string form, because Convert.ChangeType does not
                // produce TimeSpan. A non-string value fails the cast and ends in the wrapped
                // exception.
                if (target.GetValueType() == typeof(TimeSpan))
                {
                    return System.TimeSpan.Parse((string)value);
                }

                // Converts to the underlying type, so the boxed result also fits the nullable
                // target. Any failure is replaced by a message naming the value and type.
                return Convert.ChangeType(value, target.GetValueType());
            }
            catch
            {
                throw new Exception(string.Format("Could not parse '{0}' to {1}", value, target.GetValueType().FullName));
            }
        }

        /// <summary>
        /// With no name, any Table attribute counts. Otherwise the attribute's name must match,
        /// ignoring case.
        /// </summary>
        public static bool HasTableName(this Type type, string tableName = null)
        {
            if (string.IsNullOrWhiteSpace(tableName))
                return type.GetCustomAttr<TableAttribute>() != null;
            return type.GetCustomAttr<TableAttribute>() != null && tableName.Equals(type.GetCustomAttr<TableAttribute>().Name, StringComparison.InvariantCultureIgnoreCase);
        }

        public static LookupAttribute GetLookupAttribute(this Type type)
        {
            if (type.HasTableName())
                return new LookupAttribute(type.GetTableName(), null);

            return null;
        }

        /// <summary>
        /// "Type[a=1]" gives "a=1", because Trim strips every leading '[' and trailing ']'. A name
        /// with no bracket, or one that starts with it, gives the empty string.
        /// </summary>
        public static string GetFilterFromType(string typeName)
        {
            var filter = string.Empty;
            var strBracket = typeName.IndexOf("[");
            if (strBracket > 0)
            {
                filter = typeName.Substring(strBracket).Trim('[', ']');
            }

            return filter;
        }

        /// <summary>
        /// Unlike GetFilterFromType, this overload keeps the brackets, so "Type[a=1]" passes
        /// "[a=1]" as the filter. GetType resolves the name without the suffix.
        /// </summary>
        public static LookupAttribute GetLookupAttribute(string typeName)
        {
            var type = GetType(typeName);

            if (type.HasTableName())
            {
                var filter = string.Empty;
                var strBracket = typeName.IndexOf("[");
                if (strBracket > 0)
                {
                    filter = typeName.Substring(strBracket);
                }
                return new LookupAttribute(type.GetTableName(), filter);
            }

            return null;
        }

        /// <summary>
        /// '%' works as a wildcard for any run of characters and the match ignores case, so
        /// "Cust%Id" finds CustomerId. The first match among the public instance properties in
        /// reflection order is returned, or null.
        /// </summary>
        public static PropertyInfo FindProperty(this Type type, string name)
        {
            if (name.IndexOf('%') >= 0)
            {
                var pattern = new Regex("^" + Regex.Escape(name).Replace("%", ".*?") + "$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                return type.GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(x => pattern.IsMatch(x.Name));
            }

            return type.GetCachedProperty(name, false);
        }

        /// <summary>
        /// An attribute on the property wins over one derived from the property's type.
        /// </summary>
        public static LookupAttribute GetLookupAttribute(this PropertyInfo property)
        {
            return property.GetCustomAttr<LookupAttribute>() ?? property.PropertyType.GetLookupAttribute();
        }

        /// <summary>
        /// Doubles and floats are written in invariant exponential form, so 1234.5 becomes
        /// "1.234500e+003". Other values pass through unchanged.
        /// </summary>
        public static object ToXmlValue(this object value)
        {
            if (value is double)
            {
                return ((double)value).ToString("e", CultureInfo.InvariantCulture);
            }

            if (value is float)
            {
                return ((float)value).ToString("e", CultureInfo.InvariantCulture);
            }

            return value;
        }
    }

    public class DefaultMappingAttribute : Attribute
    {
        public string Expression { get; private set; }

        public DefaultMappingAttribute(string expression)
        {
            this.Expression = expression;
        }

        public string Find(Type type)
        {
            if (this.Expression.StartsWith("@"))
            {
                var propInfo = type.FindProperty(this.Expression.Substring(1));
                return propInfo?.Name;
            }

            return this.Expression;
        }
    }
}
