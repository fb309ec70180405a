using System.Globalization;

namespace Sydevan.Formats.Helper
{
    public static class NumberFormatExtensions
    {
        /// <summary>
        /// The number written with the invariant culture (a point as decimal separator), round-trippable.
        /// </summary>
        public static string ToStringInvariant(this double value)
        {
            return value.ToString("R", CultureInfo.InvariantCulture);
        }
    }
}
