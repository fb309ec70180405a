/*
 * Maps a set of bound license keys to Visibility, checked against MainWindow.Registry.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace UI.customControls;

public class LicenseToVisibilityMultiConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        bool alle = true;
        // The parameter text "false" in any casing switches to any-key mode. A missing or
        // unparsable parameter keeps the default all-keys mode.
        if (bool.TryParse(parameter?.ToString()?.ToLower(), out bool p2))
        {
            alle = p2;
        }
        if (alle)
        {
            // Non-string values are ignored, and a null Registry counts as not allowed. With no
            // string keys, All yields Visible while Any yields Collapsed.
            return values.OfType<string>().All(b => MainWindow.Registry?.isAllowed(b) ?? false)
                ? Visibility.Visible
                : Visibility.Collapsed;
        }
        return values.OfType<string>().Any(b => MainWindow.Registry?.isAllowed(b) ?? false)
            ? Visibility.Visible
            : Visibility.Collapsed;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
