// Stand-in for the DevExpress WPF grid (see GridControl.cs): the selected-item, items-source, cell-value and row
// double-click events, and the grid's view given as its XAML content.
using System.Windows;
using System.Windows.Markup;

namespace DevExpress.Xpf.Grid
{
    public class SelectedItemChangedEventArgs : RoutedEventArgs
    {
    }

    public delegate void SelectedItemChangedEventHandler(object sender, SelectedItemChangedEventArgs e);

    public class ItemsSourceChangedEventArgs : RoutedEventArgs
    {
    }

    public delegate void ItemsSourceChangedEventHandler(object sender, ItemsSourceChangedEventArgs e);

    public class CellValueChangedEventArgs : RoutedEventArgs
    {
        public CellValueChangedEventArgs(DataViewBase source, GridColumn column, object row, object oldValue, object value)
        {
            Source = source;
            Column = column;
            Row = row;
            Value = value;
        }

        public new DataViewBase Source { get; }
        public GridColumn Column { get; }
        public object Row { get; }
        public object Value { get; }
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public class RowDoubleClickEventArgs : RoutedEventArgs
    {
    }

    public delegate void RowDoubleClickEventHandler(object sender, RowDoubleClickEventArgs e);

    [ContentProperty("View")]
    public partial class GridControl
    {
        public event ItemsSourceChangedEventHandler ItemsSourceChanged;
        public event SelectedItemChangedEventHandler SelectedItemChanged;
    }

    public partial class DataViewBase
    {
        public event CellValueChangedEventHandler CellValueChanged;
        public event CellValueChangedEventHandler CellValueChanging;

        /// <summary>Commits the value being edited: nothing is held back here, so there is nothing to post.</summary>
        public void PostEditor()
        {
        }
    }

    public partial class TableView
    {
        public event RowDoubleClickEventHandler RowDoubleClick;
    }
}
