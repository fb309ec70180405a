// Stand-in for the DevExpress WPF grid's event arguments, which no registry serves.
using System.Collections.Generic;
using System.Windows;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Editors;

namespace DevExpress.Xpf.Grid
{
    public delegate void CurrentItemChangedEventHandler(object sender, CurrentItemChangedEventArgs e);

    public class CurrentItemChangedEventArgs : RoutedEventArgs
    {
        public CurrentItemChangedEventArgs(object oldItem, object newItem)
        {
            OldItem = oldItem;
            NewItem = newItem;
        }

        public object OldItem { get; private set; }
        public object NewItem { get; private set; }
    }

    public delegate void CurrentColumnChangedEventHandler(object sender, CurrentColumnChangedEventArgs e);

    public class CurrentColumnChangedEventArgs : RoutedEventArgs
    {
        public CurrentColumnChangedEventArgs(GridColumn oldColumn, GridColumn newColumn)
        {
            OldColumn = oldColumn;
            NewColumn = newColumn;
        }

        public GridColumn OldColumn { get; private set; }
        public GridColumn NewColumn { get; private set; }
    }

    public delegate void AutoGeneratingColumnEventHandler(object sender, AutoGeneratingColumnEventArgs e);

    public class AutoGeneratingColumnEventArgs : RoutedEventArgs
    {
        public AutoGeneratingColumnEventArgs(GridColumn column)
        {
            Column = column;
        }

        public GridColumn Column { get; private set; }
        public bool Cancel { get; set; }
    }

    public delegate void InitNewRowEventHandler(object sender, InitNewRowEventArgs e);

    public class InitNewRowEventArgs : RoutedEventArgs
    {
        public InitNewRowEventArgs(int rowHandle)
        {
            RowHandle = rowHandle;
        }

        public int RowHandle { get; private set; }
    }

    public delegate void EditorEventHandler(object sender, EditorEventArgs e);

    /// <summary>
    /// Only the editor is given here, unlike DevExpress, whose editor event arguments also give the
    /// column and the row handle.
    /// </summary>
    public class EditorEventArgs : RoutedEventArgs
    {
        public EditorEventArgs(IBaseEdit editor)
        {
            Editor = editor;
        }

        public IBaseEdit Editor { get; private set; }
    }

    public delegate void GridSelectionChangedEventHandler(object sender, GridSelectionChangedEventArgs e);

    /// <summary>
    /// This stub's selection-change arguments carry no data, unlike DevExpress, whose arguments
    /// also say what changed and on which row.
    /// </summary>
    public class GridSelectionChangedEventArgs : RoutedEventArgs
    {
    }

    /// <summary>The column the menu was opened on (null off the column headers).</summary>
    public class GridMenuInfo
    {
        public ColumnBase Column { get; set; }
    }

    public delegate void GridMenuEventHandler(object sender, GridMenuEventArgs e);

    public class GridMenuEventArgs : RoutedEventArgs
    {
        public GridMenuEventArgs(GridMenuInfo menuInfo)
        {
            MenuInfo = menuInfo;
        }

        public GridMenuInfo MenuInfo { get; private set; }
    }

    /// <summary>A word of the search text to highlight in a field.</summary>
    public class FieldAndHighlightingString
    {
        public FieldAndHighlightingString(string field, string highlightingString)
        {
            Field = field;
            HighlightingString = highlightingString;
        }

        public string Field { get; private set; }
        public string HighlightingString { get; private set; }
    }

    public delegate void SearchStringToFilterCriteriaEventHandler(object sender, SearchStringToFilterCriteriaEventArgs e);

    /// <summary>The search panel's text, for a handler to turn into Filter and Highlighting.</summary>
    public class SearchStringToFilterCriteriaEventArgs : RoutedEventArgs
    {
        public SearchStringToFilterCriteriaEventArgs(string searchString)
        {
            SearchString = searchString;
        }

        public string SearchString { get; private set; }
        public CriteriaOperator Filter { get; set; }
        public List<FieldAndHighlightingString> Highlighting { get; set; }
    }
}
