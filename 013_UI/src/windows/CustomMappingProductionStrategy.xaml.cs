/*
 * Window whose code-behind loads its XAML layout through InitializeComponent and provides click
 * handlers for an accept button and a cancel button.
 */
using System.Windows;
using DevExpress.Xpf.Core;
namespace UI.windows
{
    /// <summary>
    /// Interaction logic for CustomMappingProductionStrategy.xaml
    /// </summary>
    public partial class CustomMappingProductionStrategy : Window
    {
        public CustomMappingProductionStrategy()
        {
            InitializeComponent();
        }

        private void acceptButton_Click(object sender, RoutedEventArgs e)
        {
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
