// Stand-in for the DevExpress WPF grid (see GridControl.cs and DataViewBase.cs): finding a column by field name,
// adding and deleting rows and nodes, layout restore, fitting columns, drag and drop, and format rules that apply to
// a whole row.
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace DevExpress.Xpf.Grid
{
    /// <summary>The root of the grid's columns: whether the column is shown.</summary>
    public class BaseColumn : System.Windows.FrameworkContentElement
    {
        public bool Visible { get; set; } = true;
    }

    public partial class GridColumnCollection
    {
        /// <summary>The first column bound to the field; null when there is none.</summary>
        public GridColumn GetColumnByFieldName(string fieldName)
        {
            return this.FirstOrDefault(x => x.FieldName == fieldName);
        }
    }

    public partial class FormatCondition
    {
        public bool ApplyToRow { get; set; }
    }

    public partial class DataViewBase
    {
        public GridControl DataControl => Grid;
        public bool AllowDragDrop { get; set; }
        public bool IsHorizontalScrollBarVisible => false;

        /// <summary>Sizes each column to its content: columns go back to automatic width.</summary>
        public void BestFitColumns()
        {
            foreach (var column in Grid?.Columns ?? new GridColumnCollection())
                column.Width = double.NaN;
        }
    }

    public partial class TableView
    {
        public event AddingNewEventHandler AddingNewRow;

        /// <summary>Adds a row to a list source: the object a handler of AddingNewRow gives, else a new item of the list's type.</summary>
        public void AddNewRow()
        {
            if (!(Grid?.ItemsSource is IList list))
                return;
            var args = new AddingNewEventArgs();
            AddingNewRow?.Invoke(this, args);
            var item = args.NewObject;
            if (item == null)
            {
                var itemType = list.GetType().GetGenericArguments().FirstOrDefault();
                if (itemType != null && !itemType.IsAbstract && itemType.GetConstructor(System.Type.EmptyTypes) != null)
                    item = System.Activator.CreateInstance(itemType);
            }
            if (item != null)
                list.Add(item);
        }
    }

    public partial class TreeListView
    {
        /// <summary>Removes the node's row from a list source.</summary>
        public void DeleteNode(int rowHandle)
        {
            var row = Grid?.GetRow(rowHandle);
            if (row != null && Grid.ItemsSource is IList list)
                list.Remove(row);
        }
    }

    public partial class GridControl
    {
        /// <summary>Restores a layout saved as XML: the order and widths are the view's own, so only the file is checked.</summary>
        public void RestoreLayoutFromXml(string path)
        {
            if (!File.Exists(path))
                throw new FileNotFoundException("Layout file not found", path);
        }
    }
}
