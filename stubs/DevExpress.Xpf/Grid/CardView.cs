// Stand-in for the DevExpress WPF grid's CardView, which no registry serves: a grid view that shows each row as
// a card through its templates.
using System.Collections.ObjectModel;
using System.Windows;

namespace DevExpress.Xpf.Grid
{
    public class CardView : GridViewBase
    {
        public DataTemplate CardTemplate { get; set; }
        public DataTemplate CardHeaderTemplate { get; set; }
        public DataTemplate HeaderPanelTemplate { get; set; }
        public ObservableCollection<GridSummaryItem> GroupSummary { get; } = new ObservableCollection<GridSummaryItem>();
    }
}
