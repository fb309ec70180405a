/*
 * Maps a bool binding value to a state index: true becomes 1 and false becomes 3.
 */
using System;
using System.Windows.Data;

namespace Sydevan.UI
{
    public class BoolToStateIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null or non-bool value makes the cast throw, so the source must supply a bool.
            return (bool)value ? 1 : 3;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
