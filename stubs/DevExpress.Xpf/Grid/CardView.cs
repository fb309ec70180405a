// Stand-in for the DevExpress WPF grid's CardView, which no registry serves: a grid view that shows each row as
// a card through its templates.
using System.Collections.ObjectModel;
using System.Windows;

namespace DevExpress.Xpf.Grid
{
    public partial class CardView : GridViewBase
    {
        public DataTemplate CardTemplate { get; set; }
        public DataTemplate CardHeaderTemplate { get; set; }
        public DataTemplate HeaderPanelTemplate { get; set; }
        public ObservableCollection<GridSummaryItem> GroupSummary { get; } = new ObservableCollection<GridSummaryItem>();
    }
}

namespace DevExpress.Xpf.Grid
{
    public partial class CardView
    {
        /// <summary>Removes the card's row from a list source.</summary>
        public void DeleteRow(int rowHandle)
        {
            var row = Grid?.GetRow(rowHandle);
            if (row != null && Grid.ItemsSource is System.Collections.IList list)
                list.Remove(row);
        }
    }
}
