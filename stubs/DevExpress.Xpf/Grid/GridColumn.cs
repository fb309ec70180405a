// Stand-in for the DevExpress WPF grid columns and summaries (ColumnBase, GridColumn, GridSummaryItem and
// their collections), which no registry serves: the column options that the grid's callers set and read.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Xpf.Editors.Settings;

namespace DevExpress.Xpf.Grid
{
    public partial class ColumnBase : BaseColumn
    {
        public string FieldName { get; set; }
        public object Header { get; set; }
        public bool ReadOnly { get; set; }
        public DefaultBoolean AllowEditing { get; set; } = DefaultBoolean.Default;
        public DefaultBoolean AllowSorting { get; set; } = DefaultBoolean.Default;
        public BaseEditSettings EditSettings { get; set; }
        public double Width { get; set; } = double.NaN;
        public bool FixedWidth { get; set; }
        public DataTemplate CellTemplate { get; set; }
        public UnboundColumnType UnboundType { get; set; }
        public string UnboundExpression { get; set; }
        public bool AllowUnboundExpressionEditor { get; set; }

        /// <summary>The type of the column's values: the row property's type, set when the grid binds the column.</summary>
        public Type FieldType { get; set; }
    }

    public class GridColumn : ColumnBase
    {
        public ColumnSortOrder SortOrder { get; set; }
        public int SortIndex { get; set; } = -1;
        public int VisibleIndex { get; set; }
    }

    public partial class GridColumnCollection : ObservableCollection<GridColumn>
    {
        /// <summary>The column bound to the field, or null.</summary>
        public GridColumn this[string fieldName]
        {
            get { return this.FirstOrDefault(x => x.FieldName == fieldName); }
        }
    }

    public class GridSummaryItem
    {
        public SummaryItemType SummaryType { get; set; }
        public string FieldName { get; set; }
        public string DisplayFormat { get; set; }
    }

    public class GridSummaryItemCollection : ObservableCollection<GridSummaryItem>
    {
        public GridSummaryItem Add(SummaryItemType summaryType, string fieldName)
        {
            var item = new GridSummaryItem { SummaryType = summaryType, FieldName = fieldName };
            Add(item);
            return item;
        }
    }
}
