/*
 * Converts a raw value, such as a database field, to a target type: Nullable<T> is unwrapped to T,
 * null and DBNull map to a caller-given null value, and values not already of the type go through
 * Convert.ChangeType. An optional predicate can also map converted values to the null value, so
 * Convert<int>("0", -1, x => x == 0) returns -1 and Convert<int?>(DBNull.Value) returns null.
 */
using System;
using System.Linq;
using System.Reflection;

namespace ASMS2.Common
{
    public static class Data
    {
        public static object Convert(object value, Type type, object nullValue = null, Func<object, bool> nullIf = null)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                type = type.GetGenericArguments().First();

            if (value == null || value is DBNull)
                return nullValue;
            if (!type.IsInstanceOfType(value))
                value = System.Convert.ChangeType(value, type);
            if (nullIf != null && nullIf(value))
                return nullValue;
            return value;
        }

        public static T Convert<T>(object value, T nullValue = default, Func<T, bool> nullIf = null)
        {
            return (T)Convert(value, typeof(T), nullValue, nullIf == null ? (Func<object, bool>)null : x => nullIf((T)x));
        }
    }
}
