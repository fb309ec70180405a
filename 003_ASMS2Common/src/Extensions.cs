namespace ASMS2.Common
{
    public static class Extensions
    {
        public static bool Eq(this string str, string CompareTo)
        {
            return SF.EqualsNoCase(str, CompareTo);
        }

        /// <summary>
        /// An empty or missing list never matches, even when str is null.
        /// </summary>
        public static bool EqAny(this string str, params string[] CompareTo)
        {
            if (CompareTo == null || CompareTo.Length == 0) { return false; }
            foreach (var val in CompareTo)
            {
                if (str.Eq(val)) { return true; }
            }
            return false;
        }
    }
}
