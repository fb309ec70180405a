/*
 * String comparison helpers built on SF.EqualsNoCase, plus a membership test over a params list.
 */
namespace ASMS2.Common
{
    public static class Extensions
    {
        public static bool Eq(this string str, string CompareTo)
        {
            return SF.EqualsNoCase(str, CompareTo);
        }

        public static bool EqAny(this string str, params string[] CompareTo)
        {
            // A null or empty list never matches; otherwise the first match ends the search.
            if (CompareTo == null || CompareTo.Length == 0) { return false; }
            foreach (var val in CompareTo)
            {
                if (str.Eq(val)) { return true; }
            }
            return false;
        }

        /// <summary>
        /// True when the list holds the value (default equality, so strings match case-sensitively).
        /// </summary>
        public static bool In<T>(this T value, params T[] list)
        {
            return list != null && System.Array.IndexOf(list, value) >= 0;
        }
    }
}
