using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Sydevan.CAM.Utilities.Processing
{
    /// <summary>
    /// Parsing and copying helpers of the CAM processing.
    /// </summary>
    public static partial class ProcHelper
    {
        /// <summary>
        /// Parses a number whatever the culture: a comma is read as the decimal point. Leaves the
        /// result untouched and returns false when the text is not a number.
        /// </summary>
        public static bool SydevanTryParse(string value, ref double result)
        {
            if (string.IsNullOrWhiteSpace(value))
                return false;
            if (!double.TryParse(value.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out double parsed))
                return false;
            result = parsed;
            return true;
        }

        /// <summary>
        /// Reads the variables of a CAM note written as <c>="NAME" VAR "value":"NAME2" VAR "value2"</c>
        /// into name/value pairs, in their order. The separators inside quotes are kept; a later
        /// name replaces the value of an earlier one.
        /// </summary>
        public static OrderedDictionary GetParams(string value)
        {
            var result = new OrderedDictionary();
            if (string.IsNullOrWhiteSpace(value))
                return result;
            foreach (var part in splitOutsideQuotes(value.Trim().TrimStart('='), ':'))
            {
                var pieces = part.Split(new[] { "VAR" }, 2, StringSplitOptions.None);
                if (pieces.Length != 2)
                    continue;
                var name = pieces[0].Trim().Trim('"').Trim();
                if (name.Length == 0)
                    continue;
                var text = pieces[1].Trim();
                if (text.Length >= 2 && text.StartsWith("\"") && text.EndsWith("\""))
                    text = text.Substring(1, text.Length - 2);
                result[name] = text;
            }
            return result;
        }

        private static IEnumerable<string> splitOutsideQuotes(string input, char separator)
        {
            var current = new StringBuilder();
            bool inQuotes = false;
            foreach (char c in input)
            {
                if (c == '"')
                    inQuotes = !inQuotes;
                if (c == separator && !inQuotes)
                {
                    yield return current.ToString();
                    current.Clear();
                }
                else
                    current.Append(c);
            }
            yield return current.ToString();
        }

        /// <summary>
        /// A new collection of type C holding a clone of each item. A null source gives null.
        /// </summary>
        public static C CloneCollection<C, T>(this C source)
            where C : ICollection<T>, new()
            where T : ICloneable
        {
            if (source == null)
                return default;
            var result = new C();
            foreach (var item in source)
                result.Add(item == null ? default : (T)item.Clone());
            return result;
        }
    }
}
