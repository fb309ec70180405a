// Stand-in for the DevExpress WPF grid views (DataViewBase, GridViewBase, TableView, TreeListView) and the
// conditional formats and search box they hold, which no registry serves: the options the grid's callers
// set, the menus they add items to, and the focused row.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core.ConditionalFormatting;
using DevExpress.Xpf.Editors;

namespace DevExpress.Xpf.Grid
{
    public enum FindMode
    {
        Default,
        Always,
        FindClick
    }

    public enum SearchPanelParseMode
    {
        Mixed,
        And,
        Or,
        Exact
    }

    /// <summary>A rule that draws the rows matching Expression (or one field of them) with Format.</summary>
    public partial class FormatCondition
    {
        public string FieldName { get; set; }
        public string Expression { get; set; }
        public Format Format { get; set; }
    }

    public class SearchControl : Control
    {
        public string SearchText { get; set; }
    }

    public partial class DataViewBase : Control
    {
        int focusedRowHandle;

        public GridControl Grid { get; internal set; }
        public SearchControl SearchControl { get; private set; }
        public BaseEdit ActiveEditor { get; private set; }
        public bool AllowEditing { get; set; } = true;
        public bool IsEditing { get; private set; }
        public bool ShowColumnHeaders { get; set; } = true;
        public bool ShowIndicator { get; set; } = true;
        public bool AutoWidth { get; set; }
        public bool ShowTotalSummary { get; set; }
        public ShowSearchPanelMode ShowSearchPanelMode { get; set; }
        public string SearchPanelNullText { get; set; }
        public FindMode SearchPanelFindMode { get; set; }
        public SearchPanelParseMode SearchPanelParseMode { get; set; }
        public IncrementalSearchMode IncrementalSearchMode { get; set; }
        public ScrollBarVisibility VerticalScrollbarVisibility { get; set; } = ScrollBarVisibility.Auto;

        public ObservableCollection<BarItem> ColumnMenuCustomizations { get; } = new ObservableCollection<BarItem>();
        public ObservableCollection<BarItem> RowCellMenuCustomizations { get; } = new ObservableCollection<BarItem>();
        public ObservableCollection<BarItem> GroupPanelMenuCustomizations { get; } = new ObservableCollection<BarItem>();
        public ObservableCollection<BarItem> TotalSummaryMenuCustomizations { get; } = new ObservableCollection<BarItem>();

        public int FocusedRowHandle
        {
            get { return focusedRowHandle; }
            set
            {
                focusedRowHandle = value;
                if (Grid != null)
                {
                    Grid.CurrentItem = Grid.GetRow(value);
                }
            }
        }

        /// <summary>Whether the search box is shown.</summary>
        public bool ActualShowSearchPanel
        {
            get { return ShowSearchPanelMode != ShowSearchPanelMode.Never && (ShowSearchPanelMode == ShowSearchPanelMode.Always || SearchControl != null); }
        }

        /// <summary>
        /// Nothing in this stub raises ShowGridMenu or SearchStringToFilterCriteria; DevExpress
        /// raises them when a grid menu opens and when search text is turned into a filter.
        /// </summary>
        public event GridMenuEventHandler ShowGridMenu;
        public event EditorEventHandler ShownEditor;
        public event EditorEventHandler HiddenEditor;
        public event SearchStringToFilterCriteriaEventHandler SearchStringToFilterCriteria;

        public void ShowSearchPanel(bool moveFocus)
        {
            if (SearchControl == null)
            {
                SearchControl = new SearchControl();
            }
        }

        public void HideSearchPanel()
        {
            SearchControl = null;
        }

        /// <summary>The search box's text; setting it shows the box.</summary>
        public string SearchString
        {
            get { return SearchControl?.SearchText; }
            set
            {
                ShowSearchPanel(false);
                SearchControl.SearchText = value;
            }
        }

        /// <summary>
        /// Empty body in this stub, so no row is scrolled, unlike DevExpress, which brings the row
        /// with this handle into view.
        /// </summary>
        public void ScrollIntoView(int rowHandle)
        {
        }

        /// <summary>Opens the editor of the focused cell.</summary>
        public void ShowEditor()
        {
            if (!IsEditing && AllowEditing)
            {
                IsEditing = true;
                // This stub always opens a plain TextEdit holding the focused cell's value,
                // whatever editor settings the column has; DevExpress builds the column's own
                // editor.
                ActiveEditor = new TextEdit { EditValue = Grid?.CurrentCellValue };
                ShownEditor?.Invoke(this, new EditorEventArgs(ActiveEditor));
            }
        }

        /// <summary>Closes the cell editor without taking its value.</summary>
        public void CancelRowEdit()
        {
            if (IsEditing)
            {
                IsEditing = false;
                HiddenEditor?.Invoke(this, new EditorEventArgs(ActiveEditor));
                ActiveEditor = null;
            }
        }

        /// <summary>Ends the cell edit in progress, writing the editor's value to the focused cell.</summary>
        public void CommitEditing()
        {
            if (IsEditing)
            {
                if (Grid?.CurrentColumn != null)
                {
                    Grid.SetFocusedRowCellValue(Grid.CurrentColumn.FieldName, ActiveEditor.EditValue);
                }
                CancelRowEdit();
            }
        }
    }

    public class GridViewBase : DataViewBase
    {
        public bool ShowGroupPanel { get; set; } = true;
        public bool AllowGrouping { get; set; } = true;

        /// <summary>
        /// Empty in this stub; DevExpress opens its group summary editor dialog.
        /// </summary>
        public void ShowGroupSummaryEditor()
        {
        }
    }

    public partial class TableView : GridViewBase
    {
        public ObservableCollection<FormatCondition> FormatConditions { get; } = new ObservableCollection<FormatCondition>();
        public bool ShowAutoFilterRow { get; set; }
        public NewItemRowPosition NewItemRowPosition { get; set; }
        public bool ShowDataNavigator { get; set; }
        public NavigatorButtonType DataNavigatorButtons { get; set; }
        public bool EnableImmediatePosting { get; set; }
        public ScrollAnimationMode ScrollAnimationMode { get; set; }
        public RowAnimationKind RowAnimationKind { get; set; }

        /// <summary>The visible columns in their order.</summary>
        public IList<GridColumn> VisibleColumns
        {
            get { return Grid == null ? new List<GridColumn>() : Grid.Columns.Where(x => x.Visible).ToList(); }
        }

        public event InitNewRowEventHandler InitNewRow;

        /// <summary>Removes the row from a list source and tells nothing else.</summary>
        public void DeleteRow(int rowHandle)
        {
            var row = Grid?.GetRow(rowHandle);
            if (row != null && Grid.ItemsSource is System.Collections.IList list)
            {
                list.Remove(row);
            }
        }
    }

    public partial class TreeListView : DataViewBase
    {
        public string KeyFieldName { get; set; }
        public string ParentFieldName { get; set; }
        public bool AutoExpandAllNodes { get; set; }
    }
}
