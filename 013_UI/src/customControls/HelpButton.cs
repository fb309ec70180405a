/*
 * A DevExpress SimpleButton that opens the help topic named by its DataContext's string form. It
 * is hidden whenever DataContext is null, both at construction and on every DataContext change.
 */
using DevExpress.Xpf.Core;
using Sydevan.CAM.Licensing;
using System.Windows;
using System.Windows.Controls;


namespace UI.customControls
{
    /// <summary>
    /// Interaction logic for HelpButton.xaml
    /// </summary>
    public partial class HelpButton : SimpleButton
    {
        public HelpButton()
        {
            InitializeComponent();
            // Hidden rather than Collapsed, so the button keeps its layout space while it has no
            // topic.
            this.Visibility = (this.DataContext is null) ? Visibility.Hidden : Visibility.Visible;
        }

        private void HelpButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (DataContext != null)
            {
                Registry.ShowHelp(DataContext?.ToString());
                e.Handled = true;
            }
        }
        private void HelpButton_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.Visibility = (this.DataContext is null) ? Visibility.Hidden : Visibility.Visible;
        }
    }
}
