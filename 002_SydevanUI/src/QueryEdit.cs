/*
 * Lookup editor that lists rows from a QueryDataSource, stores the selected row's Id and shows its
 * Name by default. Assigning DataSource resets the version counter and hooks VersionChanged while
 * the control is loaded, so each new query version replaces ItemsSource and, when the popup is
 * open, the grid's PopupItems. The first popup opening builds the grid view and columns, then
 * closes and reopens the popup; later openings size the new-item and button rows and select the
 * current value. Closing the popup other than by cancelling can turn text typed in the new-item
 * box into a matched or newly saved entity.
 */
using Sydevan.Asms2.Localization;
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using DevExpress.Utils;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.LookUp;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Sydevan.UI
{
    public partial class QueryEdit : LookUpEdit
    {
        /// <summary>
        /// Popup grid, fetched on each popup opening; the version handler reuses it only while the
        /// popup is open.
        /// </summary>
        private GridControl grid;
        private QueryDataSource m_DataSource;
        /// <summary>
        /// True until the popup has built its columns for the current DataSource; the DataSource
        /// setter sets it again so the next opening rebuilds them.
        /// </summary>
        private bool resetPopup = true;

        public QueryEdit()
        {
            InitializeComponent();

            NullText = "(none)";
            ValueMember = "Id";
            DisplayMember = "Name";
            AllowRejectUnknownValues = false;
            // Keeping the popup content lets the columns built on the first opening carry over to
            // later openings.
            AllowRecreatePopupContent = false;
            AutoPopulateColumns = false;
            PopupOpened += QueryEdit_PopupOpened;
            EditValueChanging += QueryEdit_EditValueChanging;
            PopupMaxWidth = 600;
            Loaded += QueryEdit_Loaded;
            Unloaded += QueryEdit_Unloaded;
            AutoComplete = true;
            IncrementalFiltering = true;
            // Selecting the whole text on focus means typing replaces the current entry.
            GotFocus += (s, e) => { SelectAll(); };
        }

        public HashSet<string> ExceptProperties { get; set; }


        public bool HasRefresh
        {
            // Derived from the button collection rather than stored, so it also reflects buttons
            // added by other means.
            get => Buttons.OfType<ButtonInfo>().Any(x => x.GlyphKind == DevExpress.Xpf.Editors.GlyphKind.Refresh);
            set
            {
                // Acting only on a change keeps repeated true assignments from adding a second
                // refresh button; false removes the first refresh button found.
                if (HasRefresh != value)
                {
                    if (value)
                    {
                        var button = new ButtonInfo()
                        {
                            GlyphKind = DevExpress.Xpf.Editors.GlyphKind.Refresh,
                        };
                        button.Click += (s, e) =>
                        {
                            // The invalidation task is not awaited, so the click returns at once.
                            DataSource.Query.InvalidateAsync();
                        };
                        Buttons.Add(button);
                    }
                    else
                        Buttons.Remove(Buttons.OfType<ButtonInfo>().First(x => x.GlyphKind == DevExpress.Xpf.Editors.GlyphKind.Refresh));

                }
            }
        }

        public bool HasEllipsis
        {
            get => Buttons.OfType<ButtonInfo>().Any(x => x.GlyphKind == DevExpress.Xpf.Editors.GlyphKind.Navigation);
            set
            {
                // Same pattern as HasRefresh, for the navigation button that runs EditValues.
                if (HasEllipsis != value)
                {
                    if (value)
                    {
                        var button = new ButtonInfo()
                        {
                            GlyphKind = DevExpress.Xpf.Editors.GlyphKind.Navigation,
                        };
                        button.Click += (s, e) =>
                        {
                            EditValues();
                        };
                        Buttons.Add(button);
                    }
                    else
                        Buttons.Remove(Buttons.OfType<ButtonInfo>().First(x => x.GlyphKind == DevExpress.Xpf.Editors.GlyphKind.Navigation));

                }

            }
        }
        public Func<bool> QueryHasPopupBottons { get; set; }

        /// <summary>
        /// True only when the delegate is set and returns true, so a null delegate hides the popup
        /// button row.
        /// </summary>
        public bool HasPopupButtons => QueryHasPopupBottons?.Invoke() == true;
        public async void EditValues()
        {
            await Task.Delay(10);//no tengo ni idea porque, pero si pongo los autocomplete=true entonces es necesario aquí el yield, sino no se cargan el item periodicamente
            if (EllipsisMethod != null)
            {
                // EllipsisMethod is invoked with a null target, so it must be static, and it
                // receives the current EditValue as its only argument; a null result leaves the
                // value unchanged.
                var result = EllipsisMethod.Invoke(null, new Object[] { this.EditValue });
                if (result != null)
                    EditValue = result;
            }
            else
            {
                // The dialog gets the item type's table name, the source's filter and the current
                // value as int?, which is null for any non-int value.
                var result = Sydevan.UI.Modal.GridEditDialog.Edit(DataSource.Query.ItemType.GetTableName(), DataSource.ItemsFilter, this.EditValue as int?);
                if (result != null)
                {
                    // Clearing first makes the result count as a change even when the dialog
                    // returns the id that is already selected.
                    EditValue = null;
                    await Task.Yield();//no tengo ni idea porque, pero si pongo los autocomplete=true entonces es necesario aquí el yield, que no se cargan el item periodicamente
                    EditValue = result.Value;
                }
            }
        }

        public Func<string> QueryNewValueMember { get; set; }
        /// <summary>
        /// Null when no delegate is set; a null or blank result hides the new-item row and skips
        /// CommitNewValue.
        /// </summary>
        public string NewValueMember => QueryNewValueMember?.Invoke();

        public string TreeParentColumn { get; set; }

        public Func<List<string>> QueryGridColumns { get; set; }

        public List<string> GridColumns
        {
            // Each read invokes the delegate again; without one, a fresh list holding only "Name"
            // is returned.
            get => QueryGridColumns?.Invoke() ?? new List<string>() { "Name" };
            // The setter wraps the list in a delegate, so later reads return that same list
            // instance.
            set => QueryGridColumns = () => value;
        }



        public QueryDataSource DataSource
        {
            get => m_DataSource;
            set
            {
                if (m_DataSource != value)
                {
                    resetPopup = true;
                    if (m_DataSource != null)
                    {
                        // Unhooking the old source stops it from updating this editor after the
                        // swap.
                        m_DataSource.VersionChanged -= DataSource_VersionChanged;
                    }
                    // Resetting to 0 makes the immediate call below see a version mismatch and
                    // load the new source's items, unless its query version is itself 0.
                    QueryVersion = 0;
                    m_DataSource = value;
                    if (value != null)
                        DataSource_VersionChanged(value);
                    // Subscribes only while loaded; otherwise QueryEdit_Loaded subscribes later,
                    // and QueryEdit_Unloaded removes the handler.
                    if (IsLoaded && m_DataSource != null)
                    {
                        m_DataSource.VersionChanged += DataSource_VersionChanged;
                    }
                }
            }
        }

        private void DataSource_VersionChanged(QueryDataSource obj)
        {
            // Comparing with the last applied version keeps repeated notifications for the same
            // version from reassigning ItemsSource.
            if (QueryVersion != DataSource.Query.Version)
            {
                QueryVersion = DataSource.Query.Version;
                // The assignment is queued on the dispatcher and runs later on the UI thread, so
                // ItemsSource can still hold the old items right after this returns.
                Dispatcher.BeginInvoke(() =>
                {
                    this.ItemsSource = obj.Items;
                    if (IsPopupOpen && grid != null)
                    {
                        // The popup grid takes PopupItems, while the editor itself uses Items.
                        grid.ItemsSource = obj.PopupItems;
                    }
                }); ;
            }
        }


        /// <summary>
        /// Last query version applied to ItemsSource; 0 right after a DataSource change.
        /// </summary>
        public int QueryVersion { get; private set; }



        public MethodInfo EllipsisMethod { get; set; }


        protected override string GetDisplayText(object editValue, bool applyFormatting)
        {
            // Only a boxed int 0 matches here, so a long or string zero falls through to the base
            // lookup.
            if (0.Equals(editValue))
                return "(custom)";
            if (editValue == null)
                return "(none)";
            return base.GetDisplayText(editValue, applyFormatting);
        }


        private void QueryEdit_Unloaded(object sender, RoutedEventArgs e)
        {
            if (m_DataSource != null)
                m_DataSource.VersionChanged -= DataSource_VersionChanged;
        }

        private void QueryEdit_Loaded(object sender, RoutedEventArgs e)
        {
            if (m_DataSource != null)
            {
                // Removing before adding means a handler already added by the DataSource setter is
                // not attached twice when Loaded fires again.
                m_DataSource.VersionChanged -= DataSource_VersionChanged;
                m_DataSource.VersionChanged += DataSource_VersionChanged;
                // Applies any version change that happened while the editor was unloaded.
                DataSource_VersionChanged(m_DataSource);
            }
        }

        private async void QueryEdit_EditValueChanging(object sender, EditValueChangingEventArgs e)
        {
            if (DataSource != null)
            {
                // Only positive int ids are fetched; null, 0 and non-int values skip the query.
                // Because the handler is async void, the value change goes ahead without waiting,
                // the fetched item is not used here, and failures go to
                // WpfHelpers.ProcessException.
                if (e.NewValue is int id && id > 0)
                {
                    try
                    {
                        await DataSource.Query.GetItemAsync(id);
                    }
                    catch (Exception ex)
                    {
                        WpfHelpers.ProcessException(ex);
                    }
                }

            }
        }

        private void QueryEdit_PopupOpened(object sender, RoutedEventArgs e)
        {
            grid = this.GetGridControl();
            // Rebuilds when the source has changed or the grid has no columns yet.
            if (resetPopup || grid.Columns.Count == 0)
            {
                resetPopup = false;
                grid.Columns.Clear();
                var b = new Binding()
                {
                    Path = new PropertyPath(nameof(Sydevan.Data.Cache.CachedQuery.IsBusy)),
                    Source = this.DataSource.Query
                };
                // The loading panel follows the query's IsBusy.
                grid.SetBinding(GridControl.ShowLoadingPanelProperty, b);

                //Tree
                if (!string.IsNullOrWhiteSpace(TreeParentColumn))
                {
                    var tree = new TreeListView()
                    {
                        AutoExpandAllNodes = true,
                        KeyFieldName = "Id",
                        ParentFieldName = TreeParentColumn,
                        ShowColumnHeaders = GridColumns.Count > 1,
                        ShowIndicator = false,
                        AutoWidth = true
                    };
                    grid.View = tree;
                }
                else
                {
                    var view = new TableView()
                    {
                        ShowColumnHeaders = GridColumns.Count > 1,
                        ShowIndicator = false,
                        AutoWidth = true
                    };
                    grid.View = view;
                }

                foreach (var each in GridColumns)
                {
                    // The column that matches DisplayMember, ignoring case, sorts ascending; every
                    // column is read-only and takes its header from Languages.CheckForTranslation.
                    if (this.DisplayMember.Equals(each, StringComparison.InvariantCultureIgnoreCase))
                    {
                        grid.Columns.Add(new GridColumn()
                        {
                            FieldName = each,
                            Header = Languages.CheckForTranslation(each, true),
                            ReadOnly = true,
                            SortOrder = DevExpress.Data.ColumnSortOrder.Ascending,
                            AllowEditing = DefaultBoolean.False
                        });
                    }
                    else
                    {
                        grid.Columns.Add(new GridColumn()
                        {
                            FieldName = each,
                            Header = Languages.CheckForTranslation(each, true),
                            ReadOnly = true,
                            AllowEditing = DefaultBoolean.False
                        });
                    }
                }

                // The first listed column gets sort index 0, which makes it the primary sort.
                grid.Columns[0].SortIndex = 0;

                // Closing with Cancel keeps OnPopupClosed from committing. Reopening fires
                // PopupOpened again, and with resetPopup false and columns present it takes the
                // layout path below.
                this.ClosePopup(DevExpress.Xpf.Editors.PopupCloseMode.Cancel);
                ShowPopup();
                return;
            }
            // Row 1 of the popup's "theGrid" holds the new-item box and row 2 holds the popup
            // buttons; a height of 0 hides a row.
            var panel = (Grid)LayoutHelper.FindElement(Popup.PopupContent as FrameworkElement, x => x is Grid && x.Name == "theGrid");
            LayoutHelper.ForEachElement(panel, (x) =>
            {
                if (x is Control ctrl)
                {
                    ctrl.FontWeight = FontWeights.Regular;
                    ctrl.FontStyle = FontStyles.Normal;
                }
            });

            if (string.IsNullOrWhiteSpace(NewValueMember))
                panel.RowDefinitions[1].Height = new GridLength(0);
            else
                panel.RowDefinitions[1].Height = new GridLength(25);


            if (HasPopupButtons)
                panel.RowDefinitions[2].Height = new GridLength(25);
            else
                panel.RowDefinitions[2].Height = new GridLength(0);

            // Selection is cleared before the lookup, so a value with no matching row leaves
            // nothing selected.
            grid.ItemsSource = DataSource.PopupItems;
            grid.SelectedItem = null;

            // FindRowByValue looks up the row whose Id equals EditValue; the grid scrolls only
            // when that row was actually selected.
            var index = grid.FindRowByValue("Id", this.EditValue);

            grid.SelectItem(index);
            if (grid.SelectedItem != null)
            {
                grid.View.ScrollIntoView(index);
            }
        }

        protected override void OnPopupClosed()
        {
            // Normal closes such as buttonAddNew_Click commit; Edit_Click and Clear_Click close
            // with Cancel and skip the commit.
            if (!string.IsNullOrWhiteSpace(NewValueMember) && PopupCloseMode != DevExpress.Xpf.Editors.PopupCloseMode.Cancel)
            {
                CommitNewValue();
            }
            base.OnPopupClosed();
        }

        /// <summary>
        /// Turns text typed in the new-item box into a value, either by selecting an existing item
        /// whose display or new-value property matches or by creating and saving a new one.
        /// </summary>
        private async void CommitNewValue()
        {
            var txt = (TextEdit)LayoutHelper.FindElement(Popup.PopupContent as FrameworkElement, x => x is ButtonEdit && x.Name == "textNewItem");

            if (txt != null)
            {
                var textinput = (string)txt.EditValue;
                if (!string.IsNullOrWhiteSpace(textinput))
                {
                    // The box is cleared before the lookup, so it opens empty next time whichever
                    // path runs.
                    txt.EditValue = null;

                    var pDisplay = DataSource.Query.ItemType.GetCachedProperty(this.DisplayMember, true);

                    //si lo encuentro en el display, seleccionalo
                    var pNew = DataSource.Query.ItemType.GetCachedProperty(this.NewValueMember, true);
                    // Items are scanned in order, checking DisplayMember and then NewValueMember,
                    // both ignoring case, and the first hit wins; typing "red" selects an item
                    // named "Red" without creating anything. The pDisplay != pNew check avoids
                    // comparing the same property twice.
                    foreach (BusinessEntity each in DataSource.Items.OfType<BusinessEntity>())
                    {
                        if (((string)pDisplay.GetValue(each) ?? "").Equals(textinput, StringComparison.InvariantCultureIgnoreCase))
                        {
                            this.EditValue = each.GetPrimaryKey();
                            return;
                        }
                        if (pDisplay != pNew && ((string)pNew.GetValue(each) ?? "").Equals(textinput, StringComparison.InvariantCultureIgnoreCase))
                        {
                            this.EditValue = each.GetPrimaryKey();
                            return;
                        }
                    }
                    // creame uno nuevo y añadelo
                    try
                    {
                        var newItem = Context.Create(DataSource.Query.ItemType);

                        // A filter such as "CategoryId = 3" is split at '=' and its trimmed parts
                        // are applied to the new item as name and string value; IndexOf > 0
                        // requires a field name before the '='.
                        if (!string.IsNullOrEmpty(DataSource.ItemsFilter) && DataSource.ItemsFilter.IndexOf('=') > 0)
                        {
                            var split = DataSource.ItemsFilter.Split('=', StringSplitOptions.None);
                            newItem.SetValue(split[0].Trim(), split[1].Trim());
                        }
                        newItem.SetValue(NewValueMember, textinput);

                        // Save runs on a thread-pool thread; the primary key is read only
                        // afterwards and cast to int.
                        await Task.Run(() => newItem.Save());

                        var id = (int)newItem.GetPrimaryKey();
                        // The saved item is loaded into the query before it becomes the EditValue.
                        await DataSource.Query.LoadItemAsync(id);
                        this.EditValue = id;
                    }
                    catch (Exception ex)
                    {
                        WpfHelpers.ProcessException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Closing in Normal mode lets OnPopupClosed commit the typed text.
        /// </summary>
        private void buttonAddNew_Click(object sender, RoutedEventArgs e) => ClosePopup(PopupCloseMode.Normal);


        private void Refresh_Click(object sender, RoutedEventArgs e) => DataSource.Query.InvalidateAsync();


        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            // Cancel mode keeps OnPopupClosed from committing typed text before the edit runs.
            ClosePopup(PopupCloseMode.Cancel);
            EditValues();
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            ClosePopup(PopupCloseMode.Cancel);
            EditValue = null;
        }

    }
}
