/*
 * Holds grouping and sorting settings. Each row action handler in the view forwards its sender and
 * event args unchanged to the matching shared UiHelper method, so the add, delete, duplicate and
 * edit behaviour lives in UiHelper rather than here.
 */
using DevExpress.Xpf.Editors;
using System.Windows.Controls;
using System.Windows;


namespace UI.WindowControls.CNC.ProductionPost
{
    public partial class CncPpGroupingAndSorting : UserControl
    {
        public CncPpGroupingAndSorting()
        {
            InitializeComponent();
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
            // The third argument to the edit handler is passed as null.
            UiHelper.Edit_row_click(sender, e, null);
        }
    }
}
