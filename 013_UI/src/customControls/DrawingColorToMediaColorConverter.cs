/*
 * Converts between System.Drawing and WPF colors by copying the alpha, red, green and blue bytes
 * unchanged; for example, Drawing (255, 0, 128, 0) becomes Media (255, 0, 128, 0).
 */
using System;
using System.Globalization;
using System.Windows.Data;
using DrawingColor = System.Drawing.Color;
using MediaColor = System.Windows.Media.Color;

namespace UI.customControls
{
    public class DrawingColorToMediaColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DrawingColor color)
            {
                return MediaColor.FromArgb(color.A, color.R, color.G, color.B);
            }
            // Anything that is not a Drawing color, null included, shows as Transparent;
            // ConvertBack likewise returns Color.Empty.
            return System.Windows.Media.Colors.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is MediaColor mediaColor)
            {
                return DrawingColor.FromArgb(mediaColor.A, mediaColor.R, mediaColor.G, mediaColor.B);
            }
            return DrawingColor.Empty;
        }
    }
}
