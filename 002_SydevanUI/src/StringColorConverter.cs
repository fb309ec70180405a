/*
 * Converts strings to Color for bindings. A decimal "r, g, b" triple found anywhere in the text is
 * used first, so "rgb(10, 20, 30)" gives 10,20,30; any other text is parsed by ColorConverter as a
 * name or hex form, with white when parsing fails. Non-strings and other target types pass through
 * unchanged, and ConvertBack returns the value's text, or "" for null.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Sydevan.UI
{
    public class StringColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
			if (value is String && targetType.IsAssignableFrom(typeof(Color)))
			{
				var rgbmatch = Regex.Match(value as string, @"(?<r>\d+)\s*,\s*(?<g>\d+)\s*,\s*(?<b>\d+)", RegexOptions.IgnoreCase);
				if (rgbmatch.Success)
				{
					byte r = byte.Parse(rgbmatch.Groups["r"].Value);
					byte g = byte.Parse(rgbmatch.Groups["g"].Value);
					byte b = byte.Parse(rgbmatch.Groups["b"].Value);
					return Color.FromRgb(r, g, b);
				}
				else
				{
					try
					{
						return ColorConverter.ConvertFromString(value as string);
					}
					catch (Exception e)
					{
						return Colors.White;
					}
				}
			}
			else
			{
				return value;
			}

		}

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value ?? "").ToString();
        }
    }
}
