/*
 * Builds one-way WPF bindings from a lambda that names a source property, so the binding path
 * comes from the member name. Two overloads attach the binding to a FrameworkElement or a
 * FrameworkContentElement, and a third returns it unattached.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Data;

using DevExpress.Xpf.LayoutControl;
using DevExpress.Xpf.Docking;


namespace Sydevan.UI
{
    public static class Binders
    {
        public static void SetOneWayBinding<T, V>(this System.Windows.FrameworkElement element, System.Windows.DependencyProperty dp, T source, Expression<Func<T, V>> property, IValueConverter converter = null)
        {

            // Only the last member name becomes the path, so x => x.A.B binds "B". A body that is
            // not a member access, such as a method call, makes the cast null and throws.
            Binding b = new Binding((property.Body as MemberExpression).Member.Name);
            if (converter != null)
                b.Converter = converter;
            b.Source = source;
            b.Mode = System.Windows.Data.BindingMode.OneWay;
            element.SetBinding(dp, b);

        }

        /// <summary>
        /// Returns the binding for the caller to apply; the constraint only admits sources that can
        /// raise change notifications.
        /// </summary>
        public static Binding GetOneWayBinding<T, V>(this T source, Expression<Func<T, V>> expr) where T : INotifyPropertyChanged
        {
            return new Binding((expr.Body as MemberExpression).Member.Name) { Source = source, Mode = System.Windows.Data.BindingMode.OneWay };
        }

        public static void SetOneWayBinding<T, V>(this System.Windows.FrameworkContentElement element, System.Windows.DependencyProperty dp, T source, Expression<Func<T, V>> property, IValueConverter converter = null)
        {

            // Path rules match the FrameworkElement overload.
            Binding b = new Binding((property.Body as MemberExpression).Member.Name);
            if (converter != null)
                b.Converter = converter;
            b.Source = source;
            b.Mode = System.Windows.Data.BindingMode.OneWay;
            element.SetBinding(dp, b);

        }
    }
}
