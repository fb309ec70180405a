/*
 * Point-to-point through-material settings panel whose code only forwards the add, delete,
 * duplicate and edit row button events, with sender and arguments unchanged, to the shared
 * UiHelper handlers. Nothing here changes column visibility, unlike the nesting panel.
 */
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.LayoutControl;
using System.Windows;
using System.Windows.Controls;

namespace UI.WindowControls.CNC.ProductionPost
{
    /// <summary>
    /// Interaction logic for CncPpThroughMaterialPtp.xaml
    /// </summary>
    public partial class CncPpThroughMaterialPtp : UserControl
    {
        public CncPpThroughMaterialPtp()
        {
            this.InitializeComponent();
        }

        private void AddNewRow_Click(object sender, RoutedEventArgs e)
        {
             UiHelper.AddNewRow_Click(sender, e);
        }

        private void DeleteRowInView(object sender, RoutedEventArgs e)
        {
            UiHelper.DeleteRowInView(sender, e);
        }

        private void Duplicate_row_click(object sender, RoutedEventArgs e)
        {
            UiHelper.Duplicate_row_click(sender, e);
        }

        private void Edit_row_click(object sender, RoutedEventArgs e)
        {
            UiHelper.Edit_row_click(sender, e);
        }
    }
}
