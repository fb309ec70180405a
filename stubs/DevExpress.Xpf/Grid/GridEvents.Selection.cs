// Stand-in for the DevExpress WPF grid (see GridControl.cs): the selected-item, items-source, cell-value and row
// double-click events, and the grid's view given as its XAML content.
using System.Windows;
using System.Windows.Markup;

namespace DevExpress.Xpf.Grid
{
    public class SelectedItemChangedEventArgs : RoutedEventArgs
    {
        public SelectedItemChangedEventArgs(object oldItem, object newItem)
        {
            OldItem = oldItem;
            NewItem = newItem;
        }

        public object OldItem { get; }
        public object NewItem { get; }
    }

    public delegate void SelectedItemChangedEventHandler(object sender, SelectedItemChangedEventArgs e);

    public class ItemsSourceChangedEventArgs : RoutedEventArgs
    {
        public ItemsSourceChangedEventArgs(object oldSource, object newSource)
        {
            OldItemsSource = oldSource;
            NewItemsSource = newSource;
        }

        public object OldItemsSource { get; }
        public object NewItemsSource { get; }
    }

    public delegate void ItemsSourceChangedEventHandler(object sender, ItemsSourceChangedEventArgs e);

    public class CellValueChangedEventArgs : RoutedEventArgs
    {
        public CellValueChangedEventArgs(DataViewBase source, GridColumn column, object row, object oldValue, object value)
        {
            Source = source;
            Column = column;
            Row = row;
            OldValue = oldValue;
            Value = value;
        }

        public new DataViewBase Source { get; }
        public GridColumn Column { get; }
        public object Row { get; }
        public object OldValue { get; }
        public object Value { get; }
        public int RowHandle { get; set; }
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public class RowDoubleClickEventArgs : RoutedEventArgs
    {
        public RowDoubleClickEventArgs(int rowHandle)
        {
            RowHandle = rowHandle;
        }

        public int RowHandle { get; }
    }

    public delegate void RowDoubleClickEventHandler(object sender, RowDoubleClickEventArgs e);

    [ContentProperty("View")]
    public partial class GridControl
    {
        public event ItemsSourceChangedEventHandler ItemsSourceChanged;
        public event SelectedItemChangedEventHandler SelectedItemChanged;

        protected void RaiseItemsSourceChanged(object oldSource, object newSource)
        {
            ItemsSourceChanged?.Invoke(this, new ItemsSourceChangedEventArgs(oldSource, newSource));
        }

        protected void RaiseSelectedItemChanged(object oldItem, object newItem)
        {
            SelectedItemChanged?.Invoke(this, new SelectedItemChangedEventArgs(oldItem, newItem));
        }
    }

    public partial class DataViewBase
    {
        public event CellValueChangedEventHandler CellValueChanged;
        public event CellValueChangedEventHandler CellValueChanging;

        /// <summary>Commits the value being edited: nothing is held back here, so there is nothing to post.</summary>
        public void PostEditor()
        {
        }

        protected void RaiseCellValueChanged(GridColumn column, object row, object oldValue, object value)
        {
            var args = new CellValueChangedEventArgs(this, column, row, oldValue, value);
            CellValueChanging?.Invoke(this, args);
            CellValueChanged?.Invoke(this, args);
        }
    }

    public partial class TableView
    {
        public event RowDoubleClickEventHandler RowDoubleClick;

        protected void RaiseRowDoubleClick(int rowHandle)
        {
            RowDoubleClick?.Invoke(this, new RowDoubleClickEventArgs(rowHandle));
        }
    }
}
