/*
 * Window that loads a DXF file by path into a grid of expression rows and closes on its button.
 */
using System.Windows;
using Sydevan.CAM.DXF;

namespace UI.windows
{
    /// <summary>
    /// Interaction logic for DxfCalculator.xaml
    /// </summary>
    public partial class DxfCalculator : Window
    {
        public DxfCalculator(string path)
        {
            InitializeComponent();
            // The grid is bound to the entity list, which may be null.
            GC_DXF.ItemsSource = new DxfEntityCalculator(path).Entities;
        }

        private void SimpleButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
