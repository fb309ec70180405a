// Stand-in for the DevExpress WPF WaitIndicator, which no registry serves: a plain WPF control that
// DeferedVisibility shows or collapses at once.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Core
{
    public class WaitIndicator : ContentControl
    {
        public static readonly DependencyProperty DeferedVisibilityProperty = DependencyProperty.Register(
            nameof(DeferedVisibility), typeof(bool), typeof(WaitIndicator),
            new PropertyMetadata(false, (d, e) => ((WaitIndicator)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed));

        public WaitIndicator()
        {
            Visibility = Visibility.Collapsed;
        }

        public bool DeferedVisibility
        {
            get { return (bool)GetValue(DeferedVisibilityProperty); }
            set { SetValue(DeferedVisibilityProperty, value); }
        }
    }
}
