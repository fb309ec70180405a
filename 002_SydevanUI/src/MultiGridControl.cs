/*
 * Hosts several data grids as tabs in one docking document group, with a status bar row below that
 * is created only when a button or submenu is first added. Each tab keeps the function that
 * produces its data in the panel Tag, and RefreshPanel runs that function on a worker thread and
 * binds the result. An IQueryable result is wrapped in a paged source keyed on Id. The control's
 * DataContext follows the current row of the active tab: it is updated when the current row
 * changes and when the selected tab changes, and AddButton handlers receive it on click. The
 * search and group toggles store their shown or hidden state in Tag and re-read it from the newly
 * selected grid's view on each tab change.
 */
using Sydevan.Asms2.Localization;
using Sydevan.Data;
using DevExpress.Data.Linq;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Docking.Base;
using DevExpress.Xpf.Grid;
using SelectedItemChangedEventArgs = DevExpress.Xpf.Docking.Base.SelectedItemChangedEventArgs;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Sydevan.UI
{
    public class MultiGridControl : UserControl
    {
        /// <summary>
        /// Root layout with two rows: row 0 holds the docking manager, and row 1 holds the status
        /// bar once one of the Add methods creates it.
        /// </summary>
        private Grid grid;
        public DocumentGroup documentGroup;
        /// <summary>
        /// Stays null until AddSearchAndGroupButtons, AddBarSubItem or AddButton first runs; each
        /// of them creates the bar the same way.
        /// </summary>
        public StatusBarControl statusBar;
        /// <summary>
        /// DocumentGroup_SelectedItemChanged looks up the toggles by name only when this is true,
        /// so it does not search a bar that lacks them.
        /// </summary>
        private bool searchAndGroupButtonsAdded = false;
        /// <summary>
        /// Set from outside; while true, Grid_CurrentItemChanged keeps moving focus toward the row
        /// whose Id equals lastAddedValue.
        /// </summary>
        public bool newItemAdded = false;
        /// <summary>
        /// Compared with object.Equals, so a boxed value must match in type as well as value: a
        /// boxed int 5 does not equal a boxed long 5.
        /// </summary>
        public object lastAddedValue = null;

        public MultiGridControl()
        {
            grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(100, GridUnitType.Star) });
            // The auto-sized row fits the status bar and has zero height while no bar exists.
            grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            this.Content = grid;

            grid.Children.Add(new DockLayoutManager
            {
                LayoutRoot = new LayoutGroup
                {
                    Items =
                    {
                        (documentGroup = new DocumentGroup())
                    }
                }
            });

            // Keeps DataContext and the toggle captions in step with whichever tab becomes
            // selected.
            documentGroup.SelectedItemChanged += DocumentGroup_SelectedItemChanged;
        }

        /// <summary>
        /// Each call adds one new pair of toggles. The name lookups done on tab change use the
        /// first match.
        /// </summary>
        public void AddSearchAndGroupButtons()
        {
            if (statusBar == null)
            {
                statusBar = new StatusBarControl
                {
                    Height = 30
                };

                grid.Children.Add(statusBar);
                Grid.SetRow(statusBar, 1);
            }

            var btnGroup = new BarButtonItem();
            btnGroup.Content = Languages.GetLocalizedString("showGroups", "");
            btnGroup.Name = "btn_Groups";
            btnGroup.Alignment = BarItemAlignment.Far;
            // Tag records whether the panel is shown on the active grid. It starts false to match
            // the ShowGroupPanel = false view that AddGrid creates.
            btnGroup.Tag = false;
            btnGroup.ItemClick += ShowOrHideGroups;
            statusBar.Items.Add(btnGroup);

            var btnSearch = new BarButtonItem();
            btnSearch.Content = Languages.GetLocalizedString("showSearch", "");
            btnSearch.Name = "btn_Search";
            btnSearch.Alignment = BarItemAlignment.Far;
            btnSearch.Tag = false;
            btnSearch.ItemClick += ShowOrHideSearch;
            statusBar.Items.Add(btnSearch);

            searchAndGroupButtonsAdded = true;
        }

        /// <summary>
        /// Acts only on the grid in the active tab. If no tab is active or its content is not a
        /// GridControl, neither the view nor the caption changes.
        /// </summary>
        private void ShowOrHideGroups(object sender, ItemClickEventArgs e)
        {
            // The exact type comparison skips subclasses of DocumentPanel.
            DocumentPanel selectedPannel = documentGroup.Items.FirstOrDefault(x => x.GetType() == typeof(DocumentPanel) && x.IsActive) as DocumentPanel;
            if (selectedPannel == null) { return; }
            var currentGrid = selectedPannel.Content as GridControl;
            if (currentGrid == null) { return; }
            BarButtonItem btnGroup = sender as BarButtonItem;

            // One flag serves all tabs, so DocumentGroup_SelectedItemChanged rewrites it from the
            // newly selected grid's view before a click here relies on it.
            if (!((bool)btnGroup.Tag))
            {
                ((TableView)currentGrid.View).ShowGroupPanel = true;
                btnGroup.Tag = true;
                btnGroup.Content = Languages.GetLocalizedString("hideGroups", "");
            }
            else
            {
                ((TableView)currentGrid.View).ShowGroupPanel = false;
                btnGroup.Tag = false;
                btnGroup.Content = Languages.GetLocalizedString("showGroups", "");
            }
        }

        /// <summary>
        /// Any alignment set by the caller is overwritten, so the item always lands at the far end
        /// next to the other buttons.
        /// </summary>
        public void AddBarSubItem(BarSubItem bsi)
        {
            if (statusBar == null)
            {
                statusBar = new StatusBarControl
                {
                    Height = 30
                };

                grid.Children.Add(statusBar);
                Grid.SetRow(statusBar, 1);
            }

            bsi.Alignment = BarItemAlignment.Far;
            statusBar.Items.Add(bsi);
        }

        /// <summary>
        /// Same lookup and early returns as ShowOrHideGroups, applied to the search panel.
        /// </summary>
        private void ShowOrHideSearch(object sender, ItemClickEventArgs e)
        {
            DocumentPanel selectedPannel = documentGroup.Items.FirstOrDefault(x => x.GetType() == typeof(DocumentPanel) && x.IsActive) as DocumentPanel;
            if (selectedPannel == null) { return; }
            var currentGrid = selectedPannel.Content as GridControl;
            if (currentGrid == null) { return; }
            BarButtonItem btnSearch = sender as BarButtonItem;

            if (!((bool)btnSearch.Tag))
            {
                ((TableView)currentGrid.View).ShowSearchPanel(true);
                ((TableView)currentGrid.View).SearchPanelNullText = Languages.GetLocalizedString("search", "");
                btnSearch.Tag = true;
                btnSearch.Content = Languages.GetLocalizedString("hideSearch", "");
            }
            else
            {
                ((TableView)currentGrid.View).HideSearchPanel();
                btnSearch.Tag = false;
                btnSearch.Content = Languages.GetLocalizedString("showSearch", "");
            }
        }

        /// <summary>
        /// Returns the button so the caller can change it later. On click, the handler receives the
        /// control's DataContext as it is at that moment, which is the active tab's current row or
        /// null. Its UserMessage goes to ProcessMessage, and an exception from the handler or from
        /// processing goes to ProcessException.
        /// </summary>
        public BarButtonItem AddButton(string caption, Func<object, UserMessage> handler, string imageId = null)
        {
            if (statusBar == null)
            {
                statusBar = new StatusBarControl
                {
                    Height = 30
                };

                grid.Children.Add(statusBar);
                Grid.SetRow(statusBar, 1);
            }

            BarButtonItem btn = new BarButtonItem();
            btn.Content = caption;
            btn.Alignment = BarItemAlignment.Far;
            // Without an image id the button shows its text only.
            if (imageId != null)
            {
                btn.Glyph = DXImageHelper.GetImageSource(imageId);
                btn.BarItemDisplayMode = BarItemDisplayMode.ContentAndGlyph;
            }
            else
            {
                btn.BarItemDisplayMode = BarItemDisplayMode.Content;
            }
            btn.ItemClick += (s, e) =>
            {
                try
                {
                    WpfHelpers.ProcessMessage(handler(this.DataContext));
                }
                catch (Exception ex)
                {
                    WpfHelpers.ProcessException(ex);
                }
            };
            statusBar.Items.Add(btn);
            return btn;
        }

        /// <summary>
        /// Adds a read-only tab and starts loading it at once. fn stays in the panel Tag so that
        /// later refreshes run it again. gridKey names the grid and attaches the unload layout
        /// hook. groupBy is applied only after this first load.
        /// </summary>
        public void AddGrid(string caption, Func<object> fn, string gridKey = null, bool selectMultiple = true, string groupBy = null)
        {
            DocumentPanel doc = new DocumentPanel
            {
                AllowActivate = true,
                AllowClose = false,
                AllowFloat = false,
                Caption = caption
            };
            GridControl gridControl = new GridControl();
            // When this is false, SelectionMode keeps the grid's default.
            if (selectMultiple)
            {
                gridControl.SelectionMode = MultiSelectMode.Row;
            }
            // Only grids given a key get the Unloaded hook.
            if (!String.IsNullOrWhiteSpace(gridKey))
            {
                gridControl.Name = gridKey;
                gridControl.Unloaded += Grid_Unloaded;
            }
            gridControl.CurrentItemChanged += Grid_CurrentItemChanged;
            gridControl.AutoGenerateColumns = AutoGenerateColumnsMode.AddNew;
            gridControl.ShowLoadingPanel = true;
            gridControl.View = new TableView { AllowEditing = false, ShowGroupPanel = false };

            TableView view = new TableView();
            MultiGridEditor.AddTotalsContextMenu(gridControl);
            view.ShowAutoFilterRow = true;

            UIConfigurationOptions.IntializeGridOptions(gridControl);

            doc.Content = gridControl;
            doc.Tag = fn;
            // TabIndex equals the panel's position at the time it is added: the third grid gets 2.
            // changeTab uses this value as the selected index.
            doc.TabIndex = documentGroup.Items.Count;
            documentGroup.Items.Add(doc);

            // Only the first tab is activated here; tabs added later start inactive.
            if (documentGroup.Items.Count == 1)
            {
                doc.IsActive = true;
            }

            // RefreshPanel is async void, so AddGrid returns before the data has arrived.
            RefreshPanel(doc, groupBy); ;
        }

        /// <summary>
        /// Calls the static ApplyGridLayout hook with the grid and the flags true and false. If the
        /// hook is unset, nothing happens.
        /// </summary>
        private static void Grid_Unloaded(object sender, RoutedEventArgs e)
        {
            ApplyGridLayout?.Invoke((GridControl)sender, true, false);
        }

        /// <summary>
        /// Copies the current row into DataContext, but only for grids hosted inside a
        /// DocumentPanel. A missing row or a NotLoadedObject placeholder from the paged source sets
        /// DataContext to null.
        /// </summary>
        private void Grid_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
            if (sender is GridControl grid)
            {
                if (grid.FindElementByTypeInParents<DocumentPanel>() != null)
                {
                    if (e.NewItem != null && e.NewItem.GetType() != typeof(DevExpress.Data.NotLoadedObject))
                    {
                        // After an insert, rows keep being reported as the paged source loads
                        // them. Each change that is not the added record is handled here by
                        // refocusing the row whose Id equals lastAddedValue. The flag is cleared
                        // once the DataContext's Id equals that value, or once refocusing lands back on
                        // the previous row.
                        if (newItemAdded)
                        {
                            // If the row type has no Id property, the null-conditional chain
                            // yields null, which matches only when lastAddedValue is also null.
                            if (Equals(this.DataContext?.GetType().GetProperty("Id")?.GetValue(this.DataContext), lastAddedValue))
                            {
                                // We found the added value, proceed focusing on it normally.
                                newItemAdded = false;
                                return;
                            }

                            // We still trying to focus, the new item was added but we aren't on it yet.
                            if (e.NewItem.GetType() != typeof(DevExpress.Data.NotLoadedObject))
                            {
                                e.Handled = true;
                                // Looks up the row handle by the value in the Id column.
                                int expectedRowHandle = grid.FindRowByValue("Id", lastAddedValue);
                                grid.View.FocusedRowHandle = expectedRowHandle;
                                // If the looked-up row is the one focus has just left, focusing
                                // cannot move any further, so the flag is cleared to stop
                                // retrying.
                                if (grid.GetRow(expectedRowHandle) != e.OldItem)
                                {
                                    grid.CurrentItem = grid.GetRow(expectedRowHandle);
                                    // If setting CurrentItem raises this event again, the Id check
                                    // above finds DataContext already on the added row and clears
                                    // the flag.
                                    this.DataContext = grid.GetRow(expectedRowHandle);
                                }
                                else
                                {
                                    newItemAdded = false;
                                }
                                return;
                            }
                        }

                        this.DataContext = e.NewItem;
                    }
                    else
                    {
                        this.DataContext = null;
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when no tab is active or the active tab's content is not a GridControl.
        /// </summary>
        public GridControl GetCurrentGrid()
        {
            return documentGroup.Items.OfType<DocumentPanel>().Where(x => x.IsActive).Select(x => x.Content).OfType<GridControl>().FirstOrDefault();
        }

        /// <summary>
        /// Matches the caption exactly against ActualCaption. Both a panel with that caption and a
        /// currently active panel must exist. The selection handler is called directly with a null
        /// sender, so DataContext and the toggle state are taken from the target grid.
        /// </summary>
        public void changeTab(string caption)
        {
            DocumentPanel targetPanel = documentGroup.Items.OfType<DocumentPanel>().Where(x => x.ActualCaption == caption).FirstOrDefault();
            DocumentPanel previousPanel = documentGroup.Items.OfType<DocumentPanel>().Where(x => x.IsActive).FirstOrDefault();
            documentGroup.SelectedTabIndex = targetPanel.TabIndex;
            previousPanel.IsActive = false;
            targetPanel.IsActive = true;
            DocumentGroup_SelectedItemChanged(null, new SelectedItemChangedEventArgs(targetPanel, previousPanel));
        }

        /// <summary>
        /// Sets DataContext to the selected grid's current row. If the toggles exist, it then
        /// rewrites their Tag and caption from that grid's view, so the next click flips the panel
        /// the right way.
        /// </summary>
        private void DocumentGroup_SelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
        {
            DocumentPanel pannel = e.Item as DocumentPanel;
            if (pannel != null)
            {
                GridControl grid = pannel.Content as GridControl;
                if (grid != null)
                {
                    DataContext = grid.CurrentItem;

                    if (searchAndGroupButtonsAdded)
                    {
                        var gridView = grid.View as TableView;
                        if (gridView != null)
                        {
                            var btnGroup = statusBar.Items.FirstOrDefault(x => ((BarItem)x).Name == "btn_Groups" && x.GetType() == typeof(BarButtonItem)) as BarButtonItem;
                            if (gridView.ShowGroupPanel)
                            {
                                btnGroup.Tag = true;
                                btnGroup.Content = Languages.GetLocalizedString("hideGroups", "");
                            }
                            else
                            {
                                btnGroup.Tag = false;
                                btnGroup.Content = Languages.GetLocalizedString("showGroups", "");
                            }

                            var btnSearch = statusBar.Items.FirstOrDefault(x => ((BarItem)x).Name == "btn_Search" && x.GetType() == typeof(BarButtonItem)) as BarButtonItem;
                            if (gridView.ActualShowSearchPanel == true)
                            {
                                btnSearch.Tag = true;
                                btnSearch.Content = Languages.GetLocalizedString("hideSearch", "");
                            }
                            else
                            {
                                btnSearch.Tag = false;
                                btnSearch.Content = Languages.GetLocalizedString("showSearch", "");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes one of two paths. A grid already bound to an EntityInstantFeedbackSource is only
        /// refreshed: fn is not run again, and grouping and layout restore are skipped. Otherwise
        /// fn runs again and its result is bound. The method is async void, so its callers do not
        /// wait for it.
        /// </summary>
        public async void RefreshPanel(DocumentPanel panel, string groupBy = null)
        {
            GridControl grid = panel.Content as GridControl;
            if (grid != null)
            {
                var collectionView = grid.ItemsSource as EntityInstantFeedbackSource;
                if (collectionView != null)
                {
                    collectionView.Refresh();
                }
                else
                {
                    // Columns left from an earlier load are kept by turning generation off, which
                    // also keeps any replacement button columns. With no columns yet, they are
                    // generated on bind and then post-processed by Grid_AutoGeneratedColumns.
                    if (grid.Columns.Count > 0)
                    {
                        grid.AutoGenerateColumns = AutoGenerateColumnsMode.None;
                    }
                    else
                    {
                        grid.AutoGeneratedColumns += Grid_AutoGeneratedColumns;
                        grid.AutoGenerateColumns = AutoGenerateColumnsMode.AddNew;
                    }

                    if (panel.Tag is Func<object> fn)
                    {
                        grid.ShowLoadingPanel = true;
                        object ds = null;
                        try
                        {
                            // fn runs on a thread-pool thread, so it must not touch UI objects.
                            // The code after the await resumes on the UI thread.
                            ds = await Task.Run(() => { return fn(); });
                        }
                        catch (Exception ex)
                        {
                            // When fn throws, ds stays null, so the grid is bound to null and
                            // shows no rows.
                            WpfHelpers.ProcessException(ex);
                        }
                        finally
                        {
                            grid.ShowLoadingPanel = false;
                        }

                        // The IQueryable is not enumerated here. Wrapping it lets the grid query
                        // it in pages, with the async operation events driving the loading panel
                        // from then on. Rows must expose an Id property because it serves as the
                        // key.
                        if (ds is IQueryable queryable)
                        {
                            grid.AsyncOperationStarted += grid_AsyncOperationStarted;
                            grid.AsyncOperationCompleted += grid_AsyncOperationCompleted;
                            ds = new EntityInstantFeedbackSource(e =>
                            {
                                e.AreSourceRowsThreadSafe = true;
                                e.KeyExpression = "Id";
                                e.QueryableSource = queryable;
                            });
                        }
                        grid.ItemsSource = ds;
                    }

                    // Any exception from grouping or expanding is swallowed, so the tab still
                    // shows its rows ungrouped.
                    if (!string.IsNullOrWhiteSpace(groupBy))
                    {
                        try
                        {
                            grid.GroupBy(groupBy, false);
                            grid.ExpandAllGroups();
                        }
                        catch { }
                    }

                    // Restores the saved layout only after the data and grouping are in place.
                    UIConfigurationOptions.ApplyGridLayout(grid, UIConfigurationOptions.ApplyLayoutType.Restore, null);
                }
            }
        }

        /// <summary>
        /// Names each generated column after its field and sets a translated header. A column whose
        /// field type is Action is replaced by an unbound column whose cells hold a button. The
        /// loop runs over a copy of the column list because it removes and adds columns.
        /// </summary>
        private static void Grid_AutoGeneratedColumns(object sender, RoutedEventArgs e)
        {
            var grid = sender as GridControl;
            var list = grid.Columns.ToList();
            foreach (var column in list)
            {
                column.Name = column.FieldName;
                column.Header = Languages.CheckForTranslation(column.FieldName, true);
                var prop = column.FieldType;

                if (prop == typeof(Action))
                {
                    var propName = column.FieldName;
                    var columnReplace = new GridColumn();
                    columnReplace.Header = column.Header;
                    var buttonTemplate = new DataTemplate(typeof(Button));

                    var buttonFactory = new FrameworkElementFactory(typeof(Button));
                    buttonFactory.SetValue(Button.ContentProperty, "Test");
                    buttonFactory.AddHandler(Button.ClickEvent, (RoutedEventHandler)((se, ea) =>
                    {
                        try
                        {
                            // The delegate is read by reflection from grid.CurrentItem. A null row
                            // or a null delegate throws, and the catch below reports it.
                            var actionValue = grid.CurrentItem.GetType().GetProperty(propName).GetValue(grid.CurrentItem);
                            (actionValue as Action).Invoke();
                        }
                        catch (Exception ex)
                        {
                            WpfHelpers.ProcessException(ex);
                        }
                    }));

                    buttonTemplate.VisualTree = buttonFactory;
                    columnReplace.CellTemplate = buttonTemplate;

                    // Because the replacement is appended, Action columns move to the end of the
                    // column order.
                    grid.Columns.Remove(column);
                    grid.Columns.Add(columnReplace);
                }
            }

            // Calls the static RestoreGridLayout hook with the grid and null arguments, or does
            // nothing if the hook is unset.
            RestoreGridLayout?.Invoke(sender, null);
        }

        /// <summary>
        /// Subscribed only for grids bound to the paged source, so the loading panel tracks its
        /// background fetches.
        /// </summary>
        private void grid_AsyncOperationCompleted(object sender, RoutedEventArgs e)
        {
            (sender as GridControl).ShowLoadingPanel = false;
        }

        private void grid_AsyncOperationStarted(object sender, RoutedEventArgs e)
        {
            (sender as GridControl).ShowLoadingPanel = true;
        }

        /// <summary>
        /// No groupBy is passed, so a grid that is reloaded from fn here comes back ungrouped
        /// unless the restored layout groups it.
        /// </summary>
        public void RefreshAll()
        {
            foreach (DocumentPanel panel in documentGroup.Items.OfType<DocumentPanel>())
            {
                RefreshPanel(panel);
            }
        }

        /// <summary>
        /// Static hooks shared by every instance and assigned from outside. Their callers use
        /// ?.Invoke, so leaving a hook unset just skips that layout step.
        /// </summary>
        public static Action<GridControl, bool, bool> ApplyGridLayout { get; set; }

        public static Action<object, RoutedEventArgs> RestoreGridLayout { get; set; }
    }
}
