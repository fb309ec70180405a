/*
 * Wraps a delegate as a WPF value converter so converters can be built inline in code. The
 * delegate can also receive the binding expression of a target element that is passed in as the
 * converter parameter.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Sydevan.UI
{
    public class GenericConverter<T> : IValueConverter
    {
        private Func<object, BindingExpression, T> converter;

        public GenericConverter(Func<object, BindingExpression, T> converter)
        {
            this.converter = converter;
        }

        /// <summary>
        /// Adapts a delegate that ignores the binding expression to the two-argument form.
        /// </summary>
        public GenericConverter(Func<object, T> converter)
            : this((x, b) => converter(x))
        {
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The parameter must be a Tuple of element and property to supply a binding
            // expression; any other parameter makes the delegate receive null.
            var target = parameter as Tuple<FrameworkElement, DependencyProperty>;
            BindingExpression expression = null;
            if (target != null)
                expression = target.Item1.GetBindingExpression(target.Item2);

            return converter(value, expression);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
