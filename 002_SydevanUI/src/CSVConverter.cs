/*
 * Turns a bound sequence of strings into one display string by joining the items with a semicolon
 * and a space, so ["a", "b"] shows as "a; b".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace Sydevan.UI
{
    public class CSVConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null source yields null, so the target shows nothing and the cast below never sees
            // null.
            if (value == null)
                return null;

            // Any non-null value that is not an IEnumerable<string> throws an InvalidCastException
            // here.
            var list = (IEnumerable<string>)value;
            return string.Join("; ", list);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
