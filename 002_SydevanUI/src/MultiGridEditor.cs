/*
 * Shows the rows of one entity source in a set of tabbed, editable DevExpress grids. RefreshData
 * runs Factory, narrowed by Filter and an optional stored default filter, through a PagedQuery and
 * copies the rows into a typed list. For union entities it also sorts the rows by type id into one
 * extra tab per type, which AddGrid builds or refills. allPanels links each type id (0 when none)
 * to its list and panel; Save, Delete, copy, undo and AddNewEntity keep those lists in step.
 * Column editors, shading and saved views come from property metadata, business rules and the
 * layouts under GridViewLayoutsKey, while EntityKeysChanged and a polling loop refresh rows
 * changed elsewhere.
 */
using ASMS2.Common;
using Sydevan.Asms2;
using Sydevan.Asms2.Localization;
using Sydevan.Asms2.Settings;
using Sydevan.Asms2.Workflows;
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Cache;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Metadata;
using Sydevan.UI.GridViews;
using Sydevan.UI.Modal;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.ConditionalFormatting;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Docking.Base;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using SelectedItemChangedEventArgs = DevExpress.Xpf.Docking.Base.SelectedItemChangedEventArgs;
using DevExpress.Xpf.Grid.DragDrop;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using System.Windows.Threading;
using DB = Sydevan.Asms2.Asms2DbContext;
using UserControl = System.Windows.Controls.UserControl;

namespace Sydevan.UI
{
    /// <summary>
    /// Content is a two-row Grid. The star row first holds a loading label and later, after the
    /// first RefreshData, a DockLayoutManager with the document tabs. The auto-height row holds the
    /// status bar once EnsureStatusBar creates it.
    /// </summary>
    public class MultiGridEditor : UserControl
    {
        /// <summary>
        /// Keyed by type id, with 0 for a grid that has none. Each value pairs the list a grid
        /// shows with the panel that hosts it. It is rebuilt on every RefreshData and filled by
        /// AddGrid. Delete, CopySelectedRows, AddNewEntity and the new-row handler write to its
        /// lists, and RefreshVisiblePanels uses its count to decide whether the key-0 tab stays.
        /// </summary>
        private Dictionary<int, Tuple<IList, DevExpress.Xpf.Docking.DocumentPanel>> allPanels;
        /// <summary>
        /// Hides FrameworkElement.Parent and is set only through SetParentObject. When set, methods
        /// named LoadChildren and AddDialogToRightSide are found on it by reflection and called
        /// with one argument, so the object must expose both.
        /// </summary>
        private new object Parent;
        /// <summary>
        /// Set by AddSearchAndGroupButtons. After that, DocumentGroup_SelectedItemChanged looks the
        /// two buttons up by name and makes their captions match the newly selected grid.
        /// </summary>
        private bool searchAndGroupButtonsAdded;
        private string m_GridViewLayoutsKey;
        /// <summary>
        /// Created in the GridViewLayoutsKey setter only when customization is allowed. Its
        /// EditValue is the GridViewLayout that SetCurrentGridLayout, SaveCurrentLayout and the
        /// colours dialog act on.
        /// </summary>
        public BarEditItem m_layoutsComboBox;
        public ComboBoxEditSettings viewsSettings;
        /// <summary>
        /// True while Save works through its rows. RefreshKeys returns at once while it is set, so
        /// the editor's own saves do not cause a reload in the middle of the loop.
        /// </summary>
        private bool saving;
        /// <summary>
        /// Root layout grid, not one of the GridControls. Methods that declare a local named grid
        /// write this.grid when they mean this one, mostly to show or hide the wait indicator.
        /// </summary>
        private readonly Grid grid;
        public DevExpress.Xpf.Docking.DocumentGroup documentGroup;
        public StatusBarControl statusBar;
        /// <summary>
        /// The PagedQuery of the RefreshData call in progress, null otherwise. A newer refresh
        /// replaces it, and the older call then sees query != thisQuery and builds no grids.
        /// OnSelectionChanged does nothing while it is set.
        /// </summary>
        private PagedQuery query;
        /// <summary>
        /// The typed list created in the query callback of the latest load. RefreshKeys searches it
        /// for changed keys, Save appends reloaded rows to it and UndoSelectedRows removes new rows
        /// from it.
        /// </summary>
        private IList allItemsList;
        private BarStaticItem rowCountLabel;
        /// <summary>
        /// Guards ProcessAutoRefresh so the constructor and each Loaded event never start a second
        /// polling loop while one is still waiting.
        /// </summary>
        private bool autoRefreshRunning;

        /// <summary>
        /// Stored in each GridControl.Tag by AddGrid. OriginalItems is the unfiltered list and
        /// PreviousSearch the last criteria string applied. SearchId is a token a running
        /// background search compares against, so it can tell that a newer search or a refill has
        /// replaced it.
        /// </summary>
        public class GridTag
        {
            public IList OriginalItems;
            public string PreviousSearch;
            public Guid SearchId;
            public Action<GridControl> ResetLayoutInterceptor { get; set; }
            public int? TypeId { get; set; }
        }

        /// <summary>
        /// Object edited in the auto-refresh dialog opened from the column menu; only its delay is
        /// copied back to the editor and the saved layouts.
        /// </summary>
        public class AutoRefresh : BusinessEntity
        {
            public virtual TimeSpan AutoRefreshDelay { get; set; }
        }

        /// <summary>
        /// Criteria function GetLookupTableId(name). It returns the Id of the first cached
        /// LookupTable whose Name matches case-insensitively, or 0 when none matches, because
        /// FirstOrDefault over ints yields 0.
        /// </summary>
        public class GetLookupTableIdFunction : DevExpress.Data.Filtering.ICustomFunctionOperator
        {
            public string Name => "GetLookupTableId";

            public object Evaluate(params object[] operands)
            {
                string prop = (string)operands.GetValue(0);
                return Sydevan.Data.Cache.CacheFactory.Get<LookupTable>().Where(x => x.Name.Equals(prop, StringComparison.InvariantCultureIgnoreCase)).Select(x => x.Id).FirstOrDefault();
            }

            public Type ResultType(params Type[] operands) => typeof(int);
        }

        /// <summary>
        /// Criteria function HasVisibleProperty(row, propertyName). It asks the business rules
        /// whether the property is visible on that row. Grid_AutoGeneratingColumn uses it with
        /// [__This] as the row to shade hidden cells.
        /// </summary>
        public class HasVisiblePropertyFunction : DevExpress.Data.Filtering.ICustomFunctionOperator
        {
            public string Name => "HasVisibleProperty";

            public object Evaluate(params object[] operands)
            {
                var prop = (string)operands.GetValue(1);
                return Context.IsVisible(operands.GetValue(0), prop);
            }

            public Type ResultType(params Type[] operands) => typeof(bool);
        }

        /// <summary>
        /// Criteria function IsReadOnlyProperty(row, propertyName). It is true only when the
        /// property is both visible and read-only on the row, so a hidden cell matches only the
        /// visibility rule.
        /// </summary>
        public class IsReadOnlyPropertyFunction : DevExpress.Data.Filtering.ICustomFunctionOperator
        {
            public string Name => "IsReadOnlyProperty";

            public object Evaluate(params object[] operands)
            {
                var prop = (string)operands.GetValue(1);
                return Context.IsVisible(operands.GetValue(0), prop) && Context.IsReadOnly(operands.GetValue(0), prop);
            }

            public Type ResultType(params Type[] operands) => typeof(bool);
        }

        /// <summary>
        /// Registers the three criteria functions once, before any instance exists. The format
        /// conditions built by this class call them by name and cannot be evaluated without this
        /// registration.
        /// </summary>
        static MultiGridEditor()
        {
            DevExpress.Data.Filtering.CriteriaOperator.RegisterCustomFunction(new GetLookupTableIdFunction());
            DevExpress.Data.Filtering.CriteriaOperator.RegisterCustomFunction(new HasVisiblePropertyFunction());
            DevExpress.Data.Filtering.CriteriaOperator.RegisterCustomFunction(new IsReadOnlyPropertyFunction());
        }

        /// <summary>
        /// Default ResetLayoutInterceptor. It passes two empty name lists to the shared layout
        /// reset. AddGrid copies the interceptor into each grid's tag when the grid is created.
        /// </summary>
        private static void DefaultGridReset(GridControl obj)
        {
            UIConfigurationOptions.ResetGridLayout(obj, new string[0], new string[0]);
        }

        /// <summary>
        /// Raised with the newly focused entity. It is raised with null when RefreshData or Save
        /// begins, so listeners can drop their view of the old row.
        /// </summary>
        public event EventHandler<BusinessEntity> SelectionChanged;

        /// <summary>
        /// Builds only the layout and a placeholder; no data is loaded until Loaded or RefreshData.
        /// The polling loop started here waits once before checking IsLoaded, so a control loaded
        /// within that wait keeps the same loop running.
        /// </summary>
        public MultiGridEditor()
        {
            RowContextMenu = new List<KeyValuePair<string, Action>>();
            IncludeColumns = new List<string>();
            // Case-insensitive, so an entry such as "id" hides the property Id in
            // Grid_AutoGeneratingColumn.
            ExceptProperties = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);

            grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(100, GridUnitType.Star)
            });
            // Auto height lets the status bar take only the space it needs; the star row above
            // takes the rest.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Content = grid;
            // RefreshData finds and removes this label with OfType<Label>().First() when it builds
            // the docking host.
            grid.Children.Add(new Label { Content = "...loading..." });
            Loaded += MultiGridEditor_Loaded;
            Unloaded += MultiGridEditor_Unloaded;
            ProcessAutoRefresh();
        }

        private async void ProcessAutoRefresh()
        {
            // Only one loop runs per editor. It ends once the control is no longer loaded and is
            // started again on Loaded.
            if (autoRefreshRunning)
            {
                return;
            }
            autoRefreshRunning = true;
            while (true)
            {
                // With no positive delay the loop still wakes every 5 seconds but does not
                // refresh, so a delay set later from the menu takes effect after the current wait.
                // Example: a delay of 30 seconds refreshes about every 30 seconds. RefreshData is
                // not awaited, so the next wait starts at once and a slow load can overlap it; the
                // query token resolves the overlap.
                await Task.Delay(AutoRefreshDelay <= TimeSpan.Zero ? TimeSpan.FromSeconds(5) : AutoRefreshDelay);
                // The loop ends on the first wake after unloading. MultiGridEditor_Loaded starts
                // it again.
                if (!IsLoaded)
                {
                    break;
                }
                if (AutoRefreshDelay > TimeSpan.Zero)
                {
                    RefreshData();
                }
            }
            autoRefreshRunning = false;
        }

        /// <summary>
        /// Handler for EntityKeysChanged. Only keys that start with this editor's table name
        /// followed by "[" count. One to four matching keys reload just those rows in place, five
        /// or more reload the whole list. Example: EntityTableName "Order" with {"Order[12]",
        /// "Customer[3]"} gives one match, so only rows whose entity key is in the set are
        /// refreshed.
        /// </summary>
        private async void RefreshKeys(object sender, HashSet<string> hash)
        {
            if (saving)
            {
                return;
            }
            // Needs a loaded control, a list of persistent entities and a known table name;
            // EntityTableName is set only once the first query has run.
            if (allItemsList is IEnumerable<Asms2PersistentEntity> all && IsLoaded && !string.IsNullOrWhiteSpace(EntityTableName))
            {
                var lst = hash.Where(x => x.StartsWith($"{EntityTableName}[")).ToList();
                if (lst.Count == 0)
                {
                    return;
                }
                else if (lst.Count < 5)
                {
                    var grid = GetCurrentGrid();
                    if (grid == null) return;
                    IsEnabled = false;
                    var waiter = this.grid.BeginLoading("Refreshing");
                    try
                    {
                        // The current row is excluded only when it has unsaved changes, so a
                        // reload never overwrites the user's edits. Without changes, ignore
                        // becomes null and no row is excluded.
                        var ignore = CurrentItem;
                        if ((ignore?.HasChanges ?? false) == false)
                        {
                            ignore = null;
                        }
                        // The match runs over the whole list on a worker thread, with the same key
                        // set the event delivered.
                        var rows = await Task.Run(() => all.Where(x => x != ignore && hash.Contains(x.GetEntityKey())).ToList());

                        // Data updates are batched until the finally block, which also re-enables
                        // the control even if a refresh throws.
                        grid.BeginDataUpdate();
                        int currentIndex = 1;
                        foreach (var row in rows)
                        {
                            waiter.Content = $"Refreshing {currentIndex++}/{rows.Count}";
                            // Rows reload one after another on a worker thread, so the progress
                            // caption counts them up.
                            await Task.Run(() => row.Refresh());
                        }
                    }
                    catch (Exception ex)
                    {
                        WpfHelpers.ProcessException(ex);
                    }
                    finally
                    {
                        grid.EndDataUpdate();
                        waiter.EndLoading();
                        IsEnabled = true;
                    }
                }
                else
                {
                    RefreshData();
                }
            }
        }

        private void MultiGridEditor_Unloaded(object sender, RoutedEventArgs e)
        {
            // The event is static and holds a reference to this handler, so the editor
            // unsubscribes when unloaded and subscribes again in MultiGridEditor_Loaded.
            MultiGridEditor.EntityKeysChanged -= RefreshKeys;
        }
        /// <summary>
        /// Table name of the element type of the last query, set inside the query callback.
        /// RefreshKeys matches key prefixes against it and Save uses it to reload a record.
        /// </summary>
        public string EntityTableName { get; private set; }

        /// <summary>
        /// On every load the editor subscribes to key changes and restarts polling. It also
        /// rebuilds everything when the schema version differs from the one last seen. On the first
        /// load DatabaseVersion still holds its default of 0, so data loads here unless the schema
        /// version is also 0.
        /// </summary>
        private void MultiGridEditor_Loaded(object sender, RoutedEventArgs e)
        {
            MultiGridEditor.EntityKeysChanged += RefreshKeys;
            ProcessAutoRefresh();
            if (DatabaseVersion != Sydevan.Data.Metadata.DbSchema.schemaVersion)
            {
                documentGroup?.Items.Clear();
                allPanels = new Dictionary<int, Tuple<IList, DevExpress.Xpf.Docking.DocumentPanel>>();
                DatabaseVersion = Sydevan.Data.Metadata.DbSchema.schemaVersion;
                RefreshData();
            }
        }
        /// <summary>
        /// Passed unchanged to each PagedQuery that RefreshData creates.
        /// </summary>
        public List<string> IncludeColumns = new List<string>();

        /// <summary>
        /// Each pair becomes a cell menu item in grids created afterwards, and a named link in the
        /// popup shown inside cell editors. The name is "item" plus the key with every non-letter
        /// replaced by "_". For example "Open file" becomes "itemOpen_file". AddGrid and
        /// GetContextMenu must build the same name.
        /// </summary>
        public List<KeyValuePair<string, Action>> RowContextMenu { get; set; }

        /// <summary>
        /// Calls GridViewLayouts.Get each time it is read. Code that changes layouts keeps the
        /// returned object in a local, changes and saves that local, and then reads the property
        /// again.
        /// </summary>
        public Sydevan.UI.GridViews.GridViewLayouts GridViewLayouts => Sydevan.UI.GridViews.GridViewLayouts.Get(GridViewLayoutsKey);

        /// <summary>
        /// A non-null key builds the view selector and its menu in the status bar, but only if
        /// AllowGridViewsCustomization is already true, so set that flag first. Each such
        /// assignment adds another combo and menu. With customization off, the key still selects
        /// stored layouts, and SetCurrentGridLayout then applies the default one.
        /// </summary>
        public string GridViewLayoutsKey
        {
            get => m_GridViewLayoutsKey;
            set
            {
                m_GridViewLayoutsKey = value;

                if (value != null && AllowGridViewsCustomization)
                {
                    EnsureStatusBar();
                    m_layoutsComboBox = new BarEditItem();
                    viewsSettings = new ComboBoxEditSettings
                    {
                        AllowNullInput = false,
                        IsTextEditable = false,
                        ImmediatePopup = true,
                        ItemsSource = GridViewLayouts.GetAllLayouts(),
                    };
                    // Choosing another view applies it at once to the grid of the selected tab.
                    m_layoutsComboBox.EditValueChanged += (s, e) => SetCurrentGridLayout();

                    var bsi = new BarSubItem
                    {
                        Content = Languages.GetLocalizedString("viewOptions", "")
                    };

                    var bbiAdd = new BarButtonItem
                    {
                        Glyph = DXImageHelper.GetImageSource("Add", DevExpress.Utils.Design.ImageSize.Size16x16),
                        Content = "Add new",
                        BarItemDisplayMode = BarItemDisplayMode.ContentAndGlyph
                    };
                    // Saves the current grid's serialized layout as a new named view. Names are
                    // compared case-insensitively, so "Open" and "open" count as the same. After
                    // saving, the list is read again and its last entry is selected.
                    bbiAdd.ItemClick += (s, e) =>
                    {
                        string name = Dialog.GetString("Please enter the view name", "Add a view", "New View");
                        if (!string.IsNullOrWhiteSpace(name))
                        {
                            if (GridViewLayouts.GetAllLayouts().Any(x => x.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase)))
                            {
                                WpfHelpers.UIWarningPresenter($"A view named '{name}' exists");
                                return;
                            }
                            MemoryStream stream = new MemoryStream();
                            // The layout is written to a memory stream and read back as a string,
                            // because GridViewLayout keeps layouts as text.
                            GetCurrentGrid().SaveLayoutToStream(stream);
                            stream.Seek(0, SeekOrigin.Begin);
                            var l = (new StreamReader(stream)).ReadToEnd();
                            var allLayouts = GridViewLayouts;
                            allLayouts.Layouts.Add(new GridViewLayout()
                            {
                                Name = name,
                                Layout = l
                            });
                            allLayouts.Save(GridViewLayoutsKey);
                            viewsSettings.ItemsSource = GridViewLayouts.GetAllLayouts();
                            m_layoutsComboBox.EditValue = ((IEnumerable<object>)viewsSettings.ItemsSource).Last();
                            WpfHelpers.UISuccessPresenter($"Added Grid View '{name}'");
                        }
                    };
                    bsi.Items.Add(bbiAdd);

                    var bbiRemove = new BarButtonItem
                    {
                        Glyph = DXImageHelper.GetImageSource("Delete", DevExpress.Utils.Design.ImageSize.Size16x16),
                        Content = "Remove",
                        BarItemDisplayMode = BarItemDisplayMode.ContentAndGlyph
                    };
                    // The first item of the list is the default view and cannot be deleted. Other
                    // views are removed by name from a fresh copy, and the selection falls back to
                    // the first item.
                    bbiRemove.ItemClick += (s, e) =>
                    {
                        GridViewLayout currentLayout = (GridViewLayout)m_layoutsComboBox.EditValue;
                        if ((object)currentLayout == ((IEnumerable<object>)viewsSettings.ItemsSource).First())
                        {
                            WpfHelpers.UIWarningPresenter("Could not delete the default view");
                            return;
                        }

                        var allLayouts = GridViewLayouts;
                        allLayouts.Layouts.RemoveAll(x => x.Name == currentLayout.Name);
                        allLayouts.Save(GridViewLayoutsKey);
                        viewsSettings.ItemsSource = GridViewLayouts.GetAllLayouts();
                        m_layoutsComboBox.EditValue = ((IEnumerable<GridViewLayout>)viewsSettings.ItemsSource).First();
                        WpfHelpers.UISuccessPresenter($"Removed Grid View '{currentLayout.Name}'");
                    };
                    bsi.Items.Add(bbiRemove);

                    var bbiEdit = new BarButtonItem
                    {
                        Glyph = DXImageHelper.GetImageSource("Apply", DevExpress.Utils.Design.ImageSize.Size16x16),
                        Content = "Save",
                        BarItemDisplayMode = BarItemDisplayMode.ContentAndGlyph
                    };
                    // Overwrites the selected view with the grid's current state.
                    bbiEdit.ItemClick += SaveCurrentLayout;
                    bsi.Items.Add(bbiEdit);

                    var bbiReset = new BarButtonItem
                    {
                        Glyph = DXImageHelper.GetImageSource("Refresh", DevExpress.Utils.Design.ImageSize.Size16x16),
                        Content = Languages.GetLocalizedString("refresh", ""),
                        BarItemDisplayMode = BarItemDisplayMode.ContentAndGlyph
                    };
                    // Applies the selected view again and discards unsaved changes the user made
                    // to columns, filters or search.
                    bbiReset.ItemClick += (s, e) => SetCurrentGridLayout();
                    bsi.Items.Add(bbiReset);

                    m_layoutsComboBox.EditSettings = viewsSettings;
                    // The first entry is selected when the selector is built.
                    m_layoutsComboBox.EditValue = ((IEnumerable<object>)viewsSettings.ItemsSource).First();
                    m_layoutsComboBox.Content = "View";
                    m_layoutsComboBox.Alignment = BarItemAlignment.Near;
                    bsi.Alignment = BarItemAlignment.Near;
                    statusBar.Items.Add(m_layoutsComboBox);
                    statusBar.Items.Add(bsi);
                }
            }
        }

        /// <summary>
        /// Overwrites the selected view, or the default one when nothing is selected, with the
        /// current grid's layout, filter string, search-panel state and auto-filter-row state. The
        /// selected object is matched by name in the list of the local copy, because that copy is
        /// the one saved. Single throws when the name is missing or appears twice. The view is
        /// selected again by name afterwards.
        /// </summary>
        private void SaveCurrentLayout(object s, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            var all = GridViewLayouts;
            var layout = (GridViewLayout)m_layoutsComboBox.EditValue;
            if (layout == null)
            {
                layout = all.DefaultLayout;
            }
            else
            {
                layout = all.GetAllLayouts().Single(x => x.Name == layout.Name);
            }
            MemoryStream stream = new MemoryStream();
            GetCurrentGrid().SaveLayoutToStream(stream);
            stream.Seek(0, SeekOrigin.Begin);
            layout.Layout = (new StreamReader(stream)).ReadToEnd();
            layout.FilterString = GetCurrentGrid().FilterString;
            layout.ShowSearch = GetCurrentGrid().View.ActualShowSearchPanel;
            layout.ShowFilter = (GetCurrentGrid().View as TableView)?.ShowAutoFilterRow ?? false;
            all.Save(GridViewLayoutsKey);
            viewsSettings.ItemsSource = GridViewLayouts.GetAllLayouts();
            m_layoutsComboBox.EditValue = ((IEnumerable<GridViewLayout>)viewsSettings.ItemsSource).FirstOrDefault(x => x.Name == layout.Name);
            WpfHelpers.UISuccessPresenter($"Updated Grid View '{layout.Name}'");
        }

        /// <summary>
        /// When true, groups are expanded by default and RefreshData remembers the groups the user
        /// collapsed. When false, groups are collapsed by default and it remembers the expanded
        /// ones. RefreshVisiblePanels replays the remembered ones after a reload.
        /// </summary>
        public bool DefaultExpandGroups { get; set; }
        /// <summary>
        /// Drops the current item and all tabs, then reloads. RefreshData creates the tabs again
        /// from scratch.
        /// </summary>
        public void Reset()
        {
            CurrentItem = null;
            documentGroup.Items.Clear();
            RefreshData();
        }

        /// <summary>
        /// Static, so one call reaches every subscribed editor. Each editor subscribes only while
        /// loaded.
        /// </summary>
        public static event EventHandler<HashSet<string>> EntityKeysChanged;

        /// <summary>
        /// Broadcasts a set of changed entity keys. Delivery is queued on the application
        /// dispatcher, so worker threads can call this. An empty set, or no dispatcher, delivers
        /// nothing. The handler list is captured now, so editors that subscribe after the call are
        /// not notified. Handlers get a null sender.
        /// </summary>
        public static void TriggerKeys(HashSet<string> keys)
        {
            if (keys.Any())
            {
                var handler = EntityKeysChanged;
                if (handler != null)
                {
                    Action<EventHandler<HashSet<string>>, HashSet<string>> d = (EventHandler<HashSet<string>> e, HashSet<string> k) => e.Invoke(null, k);
                    Application.Current?.Dispatcher?.BeginInvoke(d, new object[] { handler, keys });
                }
            }
        }

        /// <summary>
        /// Applies the selected view, or the default view when customization is off, to the current
        /// grid. It keeps some format rules, clears the rest, restores the stored layout, search
        /// panel, filter row and filter string, and clears the rules again. It then re-adds the
        /// kept rules, the global and per-view colours, and the row change markers. Errors while
        /// restoring are swallowed, and the rules are still rebuilt.
        /// </summary>
        private void SetCurrentGridLayout()
        {
            if (!string.IsNullOrWhiteSpace(GridViewLayoutsKey))
            {
                GridViewLayout layoutToApply = GridViewLayouts.DefaultLayout;
                if (AllowGridViewsCustomization)
                {
                    layoutToApply = (GridViewLayout)m_layoutsComboBox.EditValue;
                }
                var grid = GetCurrentGrid();
                if (layoutToApply != null && grid != null)
                {
                    var view = (TableView)grid.View;

                    // Keeps every rule whose expression mentions __This, which are the hidden and
                    // read-only shading rules from Grid_AutoGeneratingColumn. It also keeps column
                    // rules that set no background.
                    var formatRules = view.FormatConditions.OfType<FormatCondition>().Where(x => !string.IsNullOrWhiteSpace(x.FieldName) && x.Format.Background == null || x.Expression?.Contains("__This") == true).ToList();
                    // The rules are cleared before restoring and again afterwards. Whatever
                    // conditions the stored layout carried, the view ends with only the rules this
                    // method adds.
                    view.FormatConditions.Clear();
                    try
                    {
                        if (layoutToApply.Layout != null)
                        {
                            MemoryStream stream = new MemoryStream();
                            StreamWriter writer = new StreamWriter(stream);
                            writer.Write(layoutToApply.Layout);
                            writer.Flush();
                            stream.Seek(0, SeekOrigin.Begin);
                            grid.RestoreLayoutFromStream(stream);
                        }

                        // Showing the search panel also clears its text, so an old search does not
                        // carry over to the new view.
                        if (layoutToApply.ShowSearch)
                        {
                            grid.View.ShowSearchPanel(true);
                            grid.View.SearchString = "";
                        }
                        else
                        {
                            grid.View.HideSearchPanel();
                        }
                        ((TableView)grid.View).ShowAutoFilterRow = layoutToApply.ShowFilter;

                        grid.FilterString = layoutToApply.FilterString;

                    }
                    catch (Exception)
                    {
                    }
                    view.FormatConditions.Clear();

                    // In read-only mode the kept rules, including the hidden-cell shading, are not
                    // added back after a view is applied. The rows are detached from the grid
                    // while the kept rules are added.
                    if (!IsReadOnly)
                    {
                        var oldsource = grid.ItemsSource;
                        grid.ItemsSource = null;

                        foreach (var item in formatRules)
                        {
                            view.FormatConditions.Add(item);
                        }

                        grid.ItemsSource = oldsource;
                    }

                    // Global colours are added before the view's own colours. AddFormatCondition
                    // skips a rule with the same expression and column, so a view colour that
                    // repeats a global one is dropped. Colour strings go through ColorConverter,
                    // and a string it cannot read throws out of this method.
                    var layouts = GridViewLayouts;
                    if (layouts != null)
                    {
                        foreach (var item in layouts.Formatting)
                        {
                            AddFormatCondition(view, item.Condition, item.Column, (Color)ColorConverter.ConvertFromString(item.Color));
                        }

                        foreach (var item in layoutToApply.Formatting)
                        {
                            AddFormatCondition(view, item.Condition, item.Column, (Color)ColorConverter.ConvertFromString(item.Color));
                        }
                    }

                    // Added last, after the stored rules.
                    AddViewChangesFormats(view);
                }
            }
        }

        /// <summary>
        /// Whole-row markers, because neither rule names a field. Rows with Id 0, not yet saved,
        /// show in italics. Saved rows with pending changes show in bold. AddFormatCondition skips
        /// a marker that is already present, so calling this again adds nothing.
        /// </summary>
        private void AddViewChangesFormats(TableView view)
        {
            AddFormatCondition(view, "Id = 0", new Format { FontStyle = FontStyles.Italic });
            AddFormatCondition(view, "Id > 0 && HasChanges = True", new Format { FontWeight = FontWeights.Bold });
        }

        public bool AllowGridViewsCustomization { get; set; }

        /// <summary>
        /// The button awaits Delete and reports nothing itself; Delete shows its own messages.
        /// </summary>
        public void AddDeleteButton()
        {
            AddButton(Languages.GetLocalizedString("deleteButton", ""), async x => { await Delete(); return null; }, "Delete");
        }

        /// <summary>
        /// Reloads everything, the same as pressing F5 while a row is focused.
        /// </summary>
        public void AddRefreshButton()
        {
            AddButton(Languages.GetLocalizedString("refreshButton", ""), x => { RefreshData(); return (UserMessage)null; }, "Refresh");
        }

        /// <summary>
        /// Adds a column-menu item that turns the footer summary row on and off. Its caption is set
        /// each time the menu opens, so it always names the action a click will perform.
        /// </summary>
        public static void AddTotalsContextMenu(GridControl grid)
        {
            var cb = grid.View;
            if (cb is TableView)
            {
                var view = (TableView)cb;

                BarButtonItem bbi = new BarButtonItem();
                view.ColumnMenuCustomizations.Add(bbi);
                bbi.ItemClick += (s, e) =>
                {
                    view.ShowTotalSummary = !view.ShowTotalSummary;
                };
                view.ShowGridMenu += (s, e) =>
                {
                    bbi.Content = $"{(view.ShowTotalSummary ? "Hide" : "Show")} Total Summary";
                };
            }
        }

        /// <summary>
        /// Copies the selected rows of the current tab, the same as Ctrl+Insert.
        /// </summary>
        public void AddCopyButton()
        {
            AddButton(Languages.GetLocalizedString("copyButton", ""), x => { CopySelectedRows(); return (UserMessage)null; }, "Copy");
        }

        public void AddApplyButton()
        {
            // Passes true so Save reloads a record whose key changed and warns when nothing was
            // counted.
            AddButton(Languages.GetLocalizedString("applyButton", ""), async x => { await Save(true); return null; }, "Apply");
        }

        /// <summary>
        /// Column prefixes hidden when Filter targets one lookup table. Filter must then read
        /// "LookupTableId = n", and the text after the first "=" is parsed as the table id.
        /// Example: "LookupTableId = 7" hides LookupTableId, hides Code when table 7 has no codes,
        /// and hides Translation_ columns when it does not allow translations. The set is built
        /// again on every read, including once for each generated column.
        /// </summary>
        private HashSet<string> ExcludedPrefixes
        {
            get
            {
                var result = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
                if (Filter?.StartsWith("LookupTableId", StringComparison.InvariantCultureIgnoreCase) == true)
                {
                    result.Add("LookupTableId");
                    var lt = Sydevan.Data.Cache.CacheFactory.Get<LookupTable>(int.Parse(Filter.Substring(1 + Filter.IndexOf('=')).Trim()));
                    if (!lt.HasCode)
                    {
                        result.Add("Code");
                    }

                    if (!lt.AllowTranslations)
                    {
                        result.Add("Translation_");
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Wait indicator over the whole editor, used by the code that hosts it.
        /// </summary>
        public WaitIndicator BeginLoading(string caption = null) => grid.BeginLoading(caption);
        public void EndLoading() => grid.EndLoading();

        public event EventHandler AfterSave;
        public event EventHandler AfterDelete;
        /// <summary>
        /// Commits the active edit, then saves each row of the current grid that has changes or Id
        /// 0. Rows are saved one at a time on a worker thread while a progress caption runs.
        /// Nothing to save returns true at once. Otherwise the result is true only when no row
        /// failed and none was cancelled in a prompt. Each failed row keeps its own error text.
        /// </summary>
        public async Task<bool> Save(bool withNoActionMessage = false)
        {
            var grid = GetCurrentGrid();
            var selection = (BusinessEntity)grid.CurrentItem;
            bool isNewSelection = selection?.IsNew == true;
            if ( isNewSelection)
            {
                // Moves to the next visible column of a new row before committing. Example:
                // columns A, B and C with B current: SkipWhile drops A, Skip(1) drops B, and C is
                // chosen. On the last column nothing moves.
                var newColumn = grid.Columns.OrderBy(x => x.VisibleIndex).SkipWhile(x => x != grid.CurrentColumn).Skip(1).FirstOrDefault();
                if (newColumn != null)
                {
                    grid.CurrentColumn = newColumn;

                }
            }
            grid.View.CommitEditing();
            // Only the rows of the current tab's source are considered, not the other tabs.
            var rows = ((IEnumerable)grid.ItemsSource).Cast<BusinessEntity>().Where(x => x.HasChanges || x.GetValue<int>("Id") == 0).ToList();
            if (rows.Count == 0)
            {
                return true;
            }

            // The selection is cleared and listeners are told with null before any row is saved.
            // The yield first lets pending UI work run.
            CurrentItem = null;
            var selectionChanged = SelectionChanged;
            if (selectionChanged != null)
            {
                await Task.Yield();
                selectionChanged.Invoke(this, null);
            }

            var waiter = this.grid.BeginLoading("Saving");
            int updated = 0;
            int added = 0;
            int errors = 0;
            IsEnabled = false;
            grid.BeginDataUpdate();
            // Keeps RefreshKeys from reloading rows while they are being saved.
            saving = true;
            int currentIndex = 1;
            foreach (var item in rows)
            {
                if (item.HasChanges || item.GetValue<int>("Id") == 0)
                {
                    waiter.Content = $"Saving {currentIndex++}/{rows.Count}";
                    item.Error = null;
                    try
                    {
                        // The key before saving tells an update apart from an insert, and shows
                        // whether the save gave the row a new key.
                        int oldId = (int)item.GetPrimaryKey();
                        // A confirmation message offers Yes, which sets SaveAction to Create, or
                        // No, which sets Update. Cancel skips the row and counts it as an error.
                        // The messages are built on a worker thread, but the dialog is shown back
                        // on the UI thread.
                        var message = await Task.Run(() => item.GetConfirmationMessage());
                        if (!string.IsNullOrWhiteSpace(message))
                        {
                            await Task.Yield();
                            var result = DXMessageBox.Show(message, "Confirmation", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                            if (result == MessageBoxResult.Cancel)
                            {
                                errors++;
                                continue;
                            }
                            else if (result == MessageBoxResult.Yes)
                            {
                                item.SaveAction = BusinessEntity.SaveActionType.Create;
                            }
                            else
                            {
                                item.SaveAction = BusinessEntity.SaveActionType.Update;
                            }
                        }

                        // A warning allows only OK or Cancel; Cancel skips the row and counts it
                        // as an error.
                        message = await Task.Run(() => item.GetWarningMessage());
                        if (!string.IsNullOrWhiteSpace(message))
                        {
                            await Task.Yield();
                            var result = DXMessageBox.Show(message, "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                            if (result == MessageBoxResult.Cancel)
                            {
                                errors++;
                                continue;
                            }
                        }
                        await (Task.Run(() => item.Save()));


                        // Example: old key 12 and key 12 after saving counts as updated. Old key
                        // 12 and key 45 after saving counts as added. With withNoActionMessage,
                        // the record at key 12 is then fetched again and appended to the full
                        // list, so both rows appear. Old key 0 always counts as added.
                        if (oldId > 0) // Was edit
                        {
                            if (oldId != (int)item.GetPrimaryKey())
                            {
                                if (withNoActionMessage)
                                {
                                    var n = await Task.Run(() => ((DynamicDbContext)DB.GetThreadContext()).Find(this.EntityTableName, oldId));
                                    allItemsList.Add(n);
                                }
                                added++;
                            }
                            else
                            {
                                updated++;
                            }
                        }
                        else
                        {
                            added++;
                        }
                    }
                    catch (Exception x)
                    {
                        errors++;
                        // The innermost exception's message is stored on the row, and the loop
                        // goes on with the next row.
                        while (x.InnerException != null)
                        {
                            x = x.InnerException;
                        }
                        item.Error = x.Message;
                    }
                }
            }
            grid.EndDataUpdate();
            saving = false;
            // A new row focused before saving is focused again once the batch ends.
            if (isNewSelection)
            {
                grid.CurrentItem = selection;
                await Task.Yield();
            }
            string statusMessage = "";
            // Example: 2 added and 3 updated gives two lines, "2 rows added" and "3 rows updated".
            // Failures are reported in a separate error message.
            if (added > 0)
            {
                statusMessage = $"{added} {Languages.GetLocalizedString("rowsAdded", "rows added")}";
            }
            if (updated > 0)
            {
                if (!string.IsNullOrWhiteSpace(statusMessage))
                {
                    statusMessage += Environment.NewLine;
                }

                statusMessage += $"{updated} {Languages.GetLocalizedString("rowsUpdated", "rows updated")}";
            }
            if (!string.IsNullOrWhiteSpace(statusMessage))
            {
                WpfHelpers.UISuccessPresenter(statusMessage);
            }
            if (errors > 0)
            {
                WpfHelpers.UIErrorPresenter($"{errors} {Languages.GetLocalizedString("rowsFailed", "rows failed")}");
            }

            // Shown only for an explicit Apply when no row was counted as added, updated or
            // failed.
            if (withNoActionMessage && (errors + updated + added) == 0)
            {
                WpfHelpers.UIWarningPresenter(Languages.GetLocalizedString("nothingToSave", ""));
            }

            IsEnabled = true;
            this.grid.EndLoading();
            // Called directly with null arguments to update cell editability, raise
            // SelectionChanged and reload parent children for the row now current.
            Grid_CurrentItemChanged(grid, null);
            AfterSave?.Invoke(this, EventArgs.Empty);
            return errors == 0;
        }
        /// <summary>
        /// Asks for confirmation with the number of selected rows, then deletes them one by one on
        /// a worker thread. Rows of a table-backed type whose key is 0 were never stored, so they
        /// are only removed from the lists. Each removed row leaves the key-0 list and its own type
        /// list. A failure stores the innermost message on the row. When any delete ran, the cache
        /// of the last table seen is invalidated.
        /// </summary>
        public async Task Delete()
        {
            var grid = GetCurrentGrid();
            if (grid.SelectedItems == null || grid.SelectedItems.Count == 0 ||
                DXMessageBox.Show(Languages.GetLocalizedString("delete", "") + " " + grid.SelectedItems.Count + " " + Languages.GetLocalizedString("rows", ""), Languages.GetLocalizedString("delete", ""), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }

            int count = grid.SelectedItems.Count;
            int currentIndex = 1;
            var waiter = this.grid.BeginLoading("Deleting");
            string tableName = string.Empty;

            IsEnabled = false;
            bool refresh = false;
            int errors = 0;
            int deleted = 0;
            var source = (IList)grid.ItemsSource;
            grid.BeginDataUpdate();
            // The selection is copied to a list first, because removing rows from the lists
            // changes the grid's selection while the loop runs.
            foreach (var entity in grid.SelectedItems.Cast<BusinessEntity>().ToList())
            {
                waiter.Content = $"Deleting {currentIndex++}/{count}";

                try
                {
                    if (entity.HasTableName())
                    {
                        tableName = entity.GetType().GetTableName();
                        if (!0.Equals(entity.GetPrimaryKey()))
                        {
                            await Task.Run(() => entity.Delete());
                            refresh = true;
                        }
                    }
                    else
                    {
                        await Task.Run(() => entity.Delete());
                        refresh = true;
                    }

                    // The row is removed from both the key-0 list and its own type list, so it
                    // disappears from every tab that shows it.
                    if (allPanels.ContainsKey(0))
                    {
                        allPanels[0].Item1.Remove(entity);
                    }
                    if (entity is IBusinessEntityUnion union)
                    {
                        var id = union.GetTypeId();
                        if (id != null && allPanels.ContainsKey(id.Value))
                        {
                            allPanels[id.Value].Item1.Remove(entity);
                        }
                    }

                    deleted++;
                }
                catch (Exception x)
                {
                    while (x.InnerException != null)
                    {
                        x = x.InnerException;
                    }
                    entity.Error=x.Message;
                    errors++;
                }
            }

            if (deleted > 0)
            {
                WpfHelpers.UISuccessPresenter($"{deleted} { Languages.GetLocalizedString("rowsDeleted", "rows deleted")}");
            }
            if (errors > 0)
            {
                WpfHelpers.UIErrorPresenter($"{errors} {Languages.GetLocalizedString("rowsFailed", "rows failed")}");
            }
            grid.EndDataUpdate();
            IsEnabled = true;
            // The table cache is invalidated only after the grid's data update has ended.
            if (refresh)
            {
                await CacheFactory.InvalidateAsync(tableName);
            }
            this.grid.EndLoading();
            AfterDelete?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Criteria string applied to the factory's queryable through Where. InitNewRow also splits
        /// it to prefill new rows, and ExcludedPrefixes parses it. The literal "False" makes the
        /// query return the empty typed list and removes the new-item row.
        /// </summary>
        public static readonly DependencyProperty FilterProperty =
            DependencyProperty.Register("Filter", typeof(string), typeof(MultiGridEditor));

        public string Filter
        {
            // Only assignments through this CLR property reload. A binding or SetValue writes the
            // dependency property directly and does not call RefreshData.
            get => (string)GetValue(FilterProperty); set
            {
                SetValue(FilterProperty, value);
                if (Factory != null && IsLoaded)
                {
                    RefreshData();
                }
            }
        }
        public BusinessEntity CurrentItem { get; set; }
        public int? SelectedId { get; set; }
        public HashSet<string> ExceptProperties { get; private set; }
        public TimeSpan AutoRefreshDelay { get; set; } = TimeSpan.Zero;

        public static readonly DependencyProperty FactoryProperty =
            DependencyProperty.Register("Factory", typeof(Func<IEnumerable>), typeof(MultiGridEditor));

        /// <summary>
        /// Function that supplies the rows. The element type of the runtime collection it returns,
        /// its first generic argument, sets the list types, the table name and ItemType. As with
        /// Filter, only assignment through this property reloads, and only when the value changes.
        /// </summary>
        public Func<IEnumerable> Factory
        {
            get { return (Func<IEnumerable>)GetValue(FactoryProperty); }
            set
            {
                if (Factory != value)
                {
                    SetValue(FactoryProperty, value);
                    if (IsLoaded)
                    {
                        RefreshData();
                    }
                }
            }
        }

        /// <summary>
        /// Copied into each GridTag when a grid is created, so changing it later affects only grids
        /// created afterwards.
        /// </summary>
        public Action<GridControl> ResetLayoutInterceptor { get; set; } = DefaultGridReset;
        /// <summary>
        /// When true and a layouts key is set, RefreshData adds the stored default filter to the
        /// query. The column-menu toggle flips it for this editor only; it is not saved.
        /// </summary>
        public bool ApplyDefaultFilter { get; private set; } = true;

        /// <summary>
        /// Schema version of the last load. A different current version makes Loaded and
        /// RefreshData drop all tabs and rebuild them.
        /// </summary>
        public int DatabaseVersion
        {
            get;
            private set;
        }

        /// <summary>
        /// Adds two toggles, named btn_Groups and btn_Search, at the right of the status bar. Each
        /// keeps its on/off state as a bool in Tag. DocumentGroup_SelectedItemChanged finds them by
        /// those names, so call this once per editor.
        /// </summary>
        public void AddSearchAndGroupButtons()
        {
            EnsureStatusBar();
            var bbi = new BarButtonItem
            {
                Content = Languages.GetLocalizedString("showGroups", ""),
                Name = "btn_Groups",
                Alignment = BarItemAlignment.Far,
                Tag = false
            };
            bbi.ItemClick += ShowOrHideGroups;
            statusBar.Items.Add(bbi);

            bbi = new BarButtonItem
            {
                Content = Languages.GetLocalizedString("showSearch", ""),
                Name = "btn_Search",
                Alignment = BarItemAlignment.Far,
                Tag = false
            };
            bbi.ItemClick += ShowOrHideSearch;
            statusBar.Items.Add(bbi);
            searchAndGroupButtonsAdded = true;
        }

        /// <summary>
        /// Toggles the group panel of the selected tab's grid and flips the button caption. The
        /// bool in Tag decides which way the toggle goes.
        /// </summary>
        private void ShowOrHideGroups(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            if (!(this.documentGroup.SelectedItem is DevExpress.Xpf.Docking.DocumentPanel panel))
            {
                return;
            }
            if (!(panel.Content is GridControl grid))
            {
                return;
            }

            var groupsButton = sender as BarButtonItem;
            if (!(bool)groupsButton.Tag)
            {
                ((TableView)grid.View).ShowGroupPanel = true;
                groupsButton.Tag = true;
                groupsButton.Content = Languages.GetLocalizedString("hideGroups", "");
            }
            else
            {
                ((TableView)grid.View).ShowGroupPanel = false;
                groupsButton.Tag = false;
                groupsButton.Content = Languages.GetLocalizedString("showGroups", "");
            }
        }

        /// <summary>
        /// Toggles the search panel of the selected tab's grid and sets its placeholder text. The
        /// bool in Tag decides which way the toggle goes.
        /// </summary>
        private void ShowOrHideSearch(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            if (!(this.documentGroup.SelectedItem is DevExpress.Xpf.Docking.DocumentPanel panel))
            {
                return;
            }
            if (!(panel.Content is GridControl grid))
            {
                return;
            }
            var searchButton = sender as BarButtonItem;
            if (!(bool)searchButton.Tag)
            {
                ((TableView)grid.View).ShowSearchPanel(true);
                ((TableView)grid.View).SearchPanelNullText = Languages.GetLocalizedString("search", "");
                searchButton.Tag = true;
                searchButton.Content = Languages.GetLocalizedString("hideSearch", "");
            }
            else
            {
                ((TableView)grid.View).HideSearchPanel();
                searchButton.Tag = false;
                searchButton.Content = Languages.GetLocalizedString("showSearch", "");
            }
        }

        /// <summary>
        /// Reloads all tabs. It builds the docking host on first use and remembers the focused Id
        /// and the group state. It cancels any running query and fetches rows on a worker thread.
        /// It then puts every row in the main list and sorts union rows into per-type lists. Only
        /// if no newer refresh has started does it fill the tabs, restore the groups and refocus
        /// the remembered Id. It is async void: callers cannot await it.
        /// </summary>
        public async void RefreshData()
        {
            if (SelectionChanged != null)
            {
                CurrentItem = null;
                SelectionChanged(this, CurrentItem);
                await Task.Yield();
            }
            Application.Current.MainWindow.Cursor = Cursors.Wait;
            // Two calls in the same dispatcher turn both see no document group. After the yield,
            // the call that finds one already built returns and leaves the build to the other.
            if (documentGroup == null)
            {
                await Task.Yield();
                if (documentGroup != null)
                {
                    return;
                }
                grid.Children.Remove(grid.Children.OfType<Label>().First());
                grid.Children.Add(new DockLayoutManager
                {
                    LayoutRoot = new LayoutGroup
                    {
                        Items =
                        {
                            (documentGroup=new DevExpress.Xpf.Docking.DocumentGroup
                            {
                                AllowDock = false,
                                AllowClose = false,
                                AllowFloat = false,
                                AllowMove = false,
                                AllowSplitters = false
                            })
                        }
                    }
                });
                // A tab header for a single page appears only when SingleGridCaption is set.
                this.documentGroup.ShowTabForSinglePage = !string.IsNullOrWhiteSpace(this.SingleGridCaption);
                documentGroup.SelectedItemChanged += DocumentGroup_SelectedItemChanged;
            }

            // The Id of the focused data row is remembered so it can be focused again after
            // reloading. Group rows do not count. Before any grid exists, SelectedId is used
            // instead.
            int? idToSelect = null;
            var currentGrid = GetCurrentGrid();
            if (currentGrid != null)
            {
                if (!currentGrid.IsGroupRowHandle(currentGrid.View.FocusedRowHandle) && currentGrid.GetFocusedRow() != null)
                {
                    idToSelect = currentGrid.GetFocusedRowCellValue("Id") as int?;
                }
            }
            else
            {
                idToSelect = SelectedId;
            }
            if (query != null)
            {
                // Ends the previous query. Its RefreshData call then finds that query no longer
                // matches and builds no grids.
                query.Complete();
            }

            if (DatabaseVersion != Sydevan.Data.Metadata.DbSchema.schemaVersion)
            {
                allPanels = new Dictionary<int, Tuple<IList, DevExpress.Xpf.Docking.DocumentPanel>>();
                this.documentGroup.Items.Clear();
            }
            DatabaseVersion = Sydevan.Data.Metadata.DbSchema.schemaVersion;

            IsEnabled = false;
            var waiter = grid.BeginLoading("Loading");
            IList list = null;

            // Dependency property values are read here on the UI thread. The query callback reads
            // these locals, because GetValue called from another thread throws.
            string filter = Filter;
            var factory = Factory;
            string serverFilter = string.Empty;
            if (ApplyDefaultFilter && !string.IsNullOrWhiteSpace(GridViewLayoutsKey))
            {
                serverFilter = GridViewLayouts.DefaultFilter;
            }
            // A stored default filter of two single quotes counts as none.
            if (serverFilter == "''")
            {
                serverFilter = "";
            }
            // Builds the source for the query. The factory result is narrowed first by Filter and
            // then by the default filter, each through Where, and only when it is IQueryable. It
            // records the element type's table name. It also creates the empty typed list that
            // rows are later copied into.
            var thisQuery = query = new PagedQuery(() =>
            {
                try
                {
                    var e = factory();
                    if (!string.IsNullOrWhiteSpace(filter))
                    {
                        if (e is IQueryable q)
                        {
                            e = q.Where(filter).Rewrite();
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(serverFilter))
                    {
                        if (e is IQueryable q)
                        {
                            e = q.Where(serverFilter).Rewrite();
                        }
                    }
                    // The element type is the first generic argument of the runtime type the
                    // factory returns, passed through GetConstrainedType.
                    var type = e.GetType().GetGenericArguments().First().GetConstrainedType();
                    EntityTableName = type.GetTableName();
                    if (AllowDragDrop)
                    {
                        // Drag and drop gets an ObservableCollection; otherwise an EditList of the
                        // same element type is used.
                        list = (IList)Activator.CreateInstance(typeof(System.Collections.ObjectModel.ObservableCollection<>).MakeGenericType(new[] { type }));
                    }
                    else
                    {
                        list = (IList)Activator.CreateInstance(typeof(Sydevan.Data.Editing.EditList<>).MakeGenericType(new[] { type }));
                    }
                    allItemsList = list;
                    if ("False".Equals(filter, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return list;
                    }

                    return e;
                }
                catch (Exception x)
                {
                    throw x;
                }
            }, IncludeColumns);

            GridControl firstGrid = null;
            var otherTypes = new Dictionary<int, IList>();
            // For each grouped grid, records the path of group values, outermost first, of every
            // group whose state differs from the default. Example: grouped by Country then City,
            // groups collapsed by default, with FR and FR/Paris open gives [FR] and [FR, Paris].
            // Only visible rows are scanned, so groups inside a collapsed parent are not recorded.
            Dictionary<GridControl, List<List<object>>> expanded = new Dictionary<GridControl, List<List<object>>>();
            foreach (var panel in documentGroup.Items.OfType<DevExpress.Xpf.Docking.DocumentPanel>())
            {
                if (panel.Content is GridControl g && g.GroupCount > 0)
                {
                    var expList = new List<List<object>>();
                    expanded.Add(g, expList);
                    for (int rowIndex = 0; rowIndex < g.VisibleRowCount; rowIndex++)
                    {
                        var rowHandle = g.GetRowHandleByVisibleIndex(rowIndex);
                        if (g.IsGroupRowHandle(rowHandle))
                        {
                            if (DefaultExpandGroups && !g.IsGroupRowExpanded(rowHandle) || !DefaultExpandGroups && g.IsGroupRowExpanded(rowHandle))
                            {
                                var values = new List<object>();
                                for (int row = rowHandle; g.IsGroupRowHandle(row); row = g.GetParentRowHandle(row))
                                {
                                    values.Add(g.GetGroupRowValue(row));
                                }
                                values.Reverse();
                                expList.Add(values);
                            }
                        }
                    }
                }
            }
            var grids = new List<Tuple<string, IList, int?>>();
            try
            {
                // Emptied before loading. Each AddGrid call adds one entry back, so after the load
                // only the tabs built in this pass are listed.
                allPanels = new Dictionary<int, Tuple<IList, DevExpress.Xpf.Docking.DocumentPanel>>();

                bool tabsInitialized = false;
                IsEnabled = true;
                IList page = null;
                try
                {
                    page = await Task.Run(() => thisQuery.GetList());
                    if (!tabsInitialized)
                    {
                        tabsInitialized = true;
                        // Once rows arrive, each existing grid gets an empty list of the same
                        // element type, so old rows are not shown while the new lists are filled.
                        documentGroup.Items.OfType<DevExpress.Xpf.Docking.DocumentPanel>().ToList().ForEach(x => ResetItemsSource((GridControl)x.Content));
                    }
                }
                catch (Exception x)
                {
                    WpfHelpers.ProcessException(x);
                    throw x;
                }
                finally
                {
                    // After a failed fetch the page is empty. If the query failed before making
                    // the typed list, an empty list of the previous load's type stands in, so the
                    // main tab still gets a source.
                    if (page == null)
                    {
                        page = new object[0];
                    }
                    if (list == null && allItemsList != null)
                    {
                        list = (IList)Activator.CreateInstance(allItemsList.GetType());
                    }
                    waiter.Content = "Loading " + page.Count + " rows";
                    await Task.Yield();
                    // firstGrid is never assigned in this method, so the "All" grid entry (or the
                    // SingleGridCaption grid) is added whenever a typed list exists. Its type id is
                    // SingleTypeId.
                    if (firstGrid == null && list != null)
                    {
                        grids.Add(Tuple.Create(SingleGridCaption ?? "All", list, SingleTypeId));
                    }
                }


                // Every row goes to the main list. Without SingleGridCaption, a union row with a
                // type id also goes to that type's list, and each new type id queues a tab
                // captioned with its property set's translation. Example: type ids 3, 5, 3 give
                // the tabs All, type 3 and type 5, in that order.
                foreach (var item in page)
                {
                    var entity = (BusinessEntity)item;
                    if (string.IsNullOrWhiteSpace(SingleGridCaption))
                    {
                        if (entity is IBusinessEntityUnion union && union.GetTypeId() is int id)
                        {
                            if (!otherTypes.TryGetValue(id, out var otherList))
                            {
                                otherTypes.Add(id, otherList = (IList)Activator.CreateInstance(list.GetType()));
                                grids.Add(Tuple.Create(Sydevan.Data.Cache.CacheFactory.Get<PropertySetTable>(id).Translation, otherList, (int?)id));
                            }
                            otherTypes[id].Add(item);
                        }
                    }
                    list.Add(item);
                }
            }
            catch (InvalidOperationException)
            {
            }
            catch (Exception x)
            {
                Logger.Error(x);
                WpfHelpers.ProcessException(x);
            }
            // A newer refresh has replaced this query, so this call leaves the tabs and the cursor
            // to that one.
            if (query == thisQuery)
            {
                foreach (var gridInfo in grids)
                {
                    // Tabs are built in order: main list first, then each type in the order it
                    // first appeared.
                    await AddGrid(gridInfo.Item1, gridInfo.Item2, gridInfo.Item3);
                }
                IsEnabled = true;

                grid.EndLoading();
                query = null;
                RefreshVisiblePanels(expanded);
                if (GetCurrentGrid() is GridControl g)
                {
                    // The remembered Id is focused, selected and scrolled into view in the
                    // selected tab's grid.
                    int rowHandle = g.FindRowByValue("Id", idToSelect);
                    g.CurrentItem = null;
                    g.View.FocusedRowHandle = rowHandle;
                    g.SelectItem(rowHandle);
                    g.View.ScrollIntoView(rowHandle);
                    UpdateStatistics(g);
                }
                Application.Current.MainWindow.Cursor = Cursors.Arrow;

            }
        }

        /// <summary>
        /// Replaces the source with an empty List&lt;T&gt;, where T is the first generic argument
        /// of the current source's type.
        /// </summary>
        private void ResetItemsSource(GridControl content)
        {
            var itemsSource = content.ItemsSource;
            if (itemsSource != null)
            {
                content.ItemsSource = Activator.CreateInstance(typeof(List<>).MakeGenericType(new[] { itemsSource.GetType().GetGenericArguments().First() }));
            }
        }

        /// <summary>
        /// Removes each tab that is no longer in allPanels and decides whether the key-0 tab stays.
        /// With ShowAllTab it goes when exactly one other tab exists; otherwise it goes when any
        /// other tab exists. Example: keys {0, 3} remove it in both modes, and {0, 3, 5} keep it
        /// only with ShowAllTab. The entry stays in allPanels, so its list is still updated. Then
        /// group expansion is restored.
        /// </summary>
        private void RefreshVisiblePanels(Dictionary<GridControl, List<List<object>>> expanded)
        {
            documentGroup.Items.OfType<DevExpress.Xpf.Docking.DocumentPanel>().ToList().ForEach(x =>
            {
                var tag = allPanels.Where(y => y.Value.Item2 == x).FirstOrDefault();
                if (tag.Value != null)
                {
                    if (tag.Key == 0)
                    {
                        if (Sydevan.Asms2.Settings.ConfigurationSetting.ShowAllTab)
                        {
                            if (allPanels.Count == 2)
                            {
                                documentGroup.Remove(x);
                                return;
                            }
                        }
                        else if (allPanels.Count > 1)
                        {
                            documentGroup.Remove(x);
                            return;
                        }
                    }
                }
                else
                {
                    this.documentGroup.Remove(x);
                    return;
                }

                if (x.Content is GridControl g && g.GroupCount > 0)
                {
                    if (expanded != null && expanded.ContainsKey(g))
                    {
                        var values = new List<object>();
                        var groups = expanded[g];
                        // Replays the remembered group paths. The current path is cut back to the
                        // row's level before its value is added. Example: FR at level 0 gives
                        // [FR], Paris at level 1 gives [FR, Paris], and DE at level 0 gives [DE].
                        // A match is expanded when groups are collapsed by default.
                        // VisibleRowCount is read on each pass, so child groups of a group
                        // expanded just now are visited too.
                        for (int rowIndex = 0; rowIndex < g.VisibleRowCount; rowIndex++)
                        {
                            var rowHandle = g.GetRowHandleByVisibleIndex(rowIndex);
                            if (g.IsGroupRowHandle(rowHandle))
                            {
                                int level = g.GetRowLevelByRowHandle(rowHandle);
                                while (level < values.Count)
                                {
                                    values.RemoveAt(values.Count - 1);
                                }
                                values.Add(g.GetGroupRowValue(rowHandle));
                                if (groups.Any(x => values.SequenceEqual(x)))
                                {
                                    if (!DefaultExpandGroups)
                                    {
                                        g.ExpandGroupRow(rowHandle);
                                    }
                                }
                                else
                                {
                                    if (DefaultExpandGroups)
                                    {
                                        g.ExpandGroupRow(rowHandle);
                                    }
                                }
                            }
                        }
                        // Remembered state replaces the default, so ExpandAllGroups below is not
                        // applied to this grid.
                        return;
                    }

                    if (DefaultExpandGroups)
                    {
                        g.ExpandAllGroups();

                    }
                }
            });
        }

        /// <summary>
        /// Creates the tab for a caption on first use, or refills the existing tab. Tabs are
        /// matched by caption, so two types with the same translation share one tab. Key-0 tabs go
        /// first, typed tabs are added at the end. It records the list and panel in allPanels, sets
        /// the new-item row, and sets ItemType for the whole editor from this list's element type.
        /// </summary>
        private async Task<GridControl> AddGrid(string caption, IList items, int? typeId)
        {
            int typeKey = typeId ?? 0;

            var ignoreList = ExcludedPrefixes;

            var type = ItemType = items.GetType().GetGenericArguments().First().GetConstrainedType();
            var panel = documentGroup.Items.OfType<DevExpress.Xpf.Docking.DocumentPanel>().FirstOrDefault(x => (string)x.Caption == caption);

            // Filters the grid's original rows with the criteria string from the search handler,
            // not through the grid. An empty string restores the original list. Otherwise the rows
            // are evaluated on a worker thread and the matches are shown as a new typed list. A
            // hidden search panel counts as no search. With no rows and a non-empty string, the
            // grid is left unchanged.
            Func<string, Task> applySearch = async newfilter =>
                {
                    var grid = (GridControl)panel.Content;
                    if (grid.View.SearchControl == null)
                    {
                        newfilter = null;
                    }
                    var tag = (GridTag)grid.Tag;
                    tag.PreviousSearch = newfilter;
                    IList originalItems = tag.OriginalItems;
                    Guid searchId = Guid.NewGuid();
                    if (string.IsNullOrEmpty(newfilter))
                    {
                        // A new SearchId stops any background search still running on this grid.
                        tag.SearchId = searchId;

                        grid.ItemsSource = originalItems;
                        this.grid.EndLoading();
                    }
                    else if (originalItems.Count > 0)
                    {
                        originalItems = originalItems.ToTypedList();
                        grid.ItemsSource = null;

                        tag.SearchId = searchId;
                        var newItems = new List<object>();
                        this.grid.BeginLoading("Searching " + grid.View.SearchControl.SearchText);
                        await Task.Run(() =>
                        {
                            // Property descriptors come from the first row, so every row must
                            // expose the properties the criteria use. The loop stops as soon as
                            // another search or a refill changes SearchId.
                            var e = new DevExpress.Data.Filtering.Helpers.ExpressionEvaluator(TypeDescriptor.GetProperties(originalItems[0]), DevExpress.Data.Filtering.CriteriaOperator.Parse(newfilter));
                            foreach (var row in originalItems)
                            {
                                if (tag.SearchId != searchId)
                                {
                                    return;
                                }
                                var result = e.Evaluate(row);
                                if (result is bool && (bool)result)
                                {
                                    newItems.Add(row);
                                }
                            }
                        });
                        // A result whose SearchId has been replaced is dropped, so the newest
                        // search's rows are not overwritten by an older one.
                        if (tag.SearchId == searchId)
                        {
                            grid.ItemsSource = newItems.ToTypedList();
                            this.grid.EndLoading();
                        }
                    }
                };
            if (panel == null)
            {
                panel = new DevExpress.Xpf.Docking.DocumentPanel
                {
                    AllowActivate = true,
                    AllowClose = false,
                    AllowFloat = false,
                    Caption = caption
                };

                if (typeKey == 0)
                {
                    documentGroup.Items.Insert(0, panel);
                }
                else
                {
                    documentGroup.Items.Add(panel);
                }

                // The tag keeps the unfiltered list, the tab's type id and the reset interceptor
                // of this moment.
                var result = new GridControl { Tag = new GridTag { ResetLayoutInterceptor = ResetLayoutInterceptor, TypeId = typeId, OriginalItems = items } };
                panel.Content = result;

                result.CustomSummary += Grid_CustomSummary;
                // Example: element table "Items", caption "Open Orders" and Filter
                // "LookupTableId=7" give "Grid_Items_Open_Orders_LookupTableId_Equals_7". Any
                // character other than letters, digits and underscores becomes "_".
                string name = "Grid_" + items.GetType().GetGenericArguments().First().GetTableName() + "_" + caption + "_";
                if ((Filter ?? "").IndexOf("LookupTableId", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    name += (Filter ?? "").Replace("=", "_Equals_");
                }
                result.Name = Regex.Replace(name, "[^a-z0-9_]", "_", RegexOptions.IgnoreCase);
                result.FilterChanged += (s, e) => UpdateStatistics((GridControl)s);
                // Display statistics in the grid.
                result.SelectionChanged += (s, e) => UpdateStatistics((GridControl)s);
                // Enable multi-select.
                result.SelectionMode = DevExpress.Xpf.Grid.MultiSelectMode.Row;
                result.CurrentItemChanged += Grid_CurrentItemChanged;
                result.CurrentColumnChanged += Grid_CurrentColumnChanged;
                result.View = new TableView
                {
                    AllowEditing = !IsReadOnly,
                    ShowGroupPanel = false,
                    EnableImmediatePosting = true,
                    ShowAutoFilterRow = true
                };

                var view = (TableView)result.View;
                // Replaces the built-in search. The text is split on spaces and apostrophes, which
                // keeps quote characters out of the quoted literals. Each word becomes an OR over
                // the visible columns, and the words are joined with AND. Numeric words use
                // Contains on any property; other words match only string properties, lower-cased.
                // Foreign keys match only through a _Label property when no visible column shows
                // it. Example: "ab 12" over Name (string) and Qty (int) gives
                // (Contains(Lower(Name), 'ab')) AND (Contains(Name, '12') OR Contains(Qty, '12')).
                view.SearchStringToFilterCriteria += async (s, e) =>
                {
                string newFilter = string.Empty;
                    if (!string.IsNullOrWhiteSpace(e.SearchString))
                    {
                        var filters = new List<string>();
                        e.Highlighting = new List<FieldAndHighlightingString>();
                        foreach (var item in e.SearchString.Split(new char[] { ' ', '\'' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            var fields = new List<string>();
                            var visibleFields = new HashSet<string>(view.VisibleColumns.Select(x => x.FieldName), StringComparer.OrdinalIgnoreCase);
                            foreach (var field in visibleFields)
                            {
                                var property = ItemType.GetProperty(field);
                                if (property != null)
                                {
                                    if (!property.IsForeignKey())
                                    {
                                        if (Int32.TryParse(item, out int _))
                                        {
                                            fields.Add($"Contains({property.Name}, '{item}')");
                                            e.Highlighting.Add(new FieldAndHighlightingString(property.Name, item));
                                        }
                                        else if (property.PropertyType == typeof(string))
                                        {
                                            fields.Add($"Contains(Lower({property.Name}), '{item.ToLower()}')");
                                            e.Highlighting.Add(new FieldAndHighlightingString(property.Name, item));
                                        }
                                    }

                                    if (!visibleFields.Contains(field + "_Label"))
                                    {
                                        var label = ItemType.GetProperty(field + "_Label");
                                        if (label != null)
                                        {
                                            fields.Add($"Contains(Lower({label.Name}), '{item.ToLower()}')");
                                            e.Highlighting.Add(new FieldAndHighlightingString(property.Name, item));
                                        }
                                    }
                                }
                            }

                            if (fields.Any())
                            {
                                filters.Add($"({ string.Join(" OR ", fields)})");
                            }
                        }
                        if (filters.Any())
                        {
                            newFilter = string.Join(" AND ", filters);
                        }
                    }

                    // Filters again only when the criteria text changed. Words that build the same
                    // criteria as before do not start a new search.
                    if (((GridTag)result.Tag).PreviousSearch != newFilter)
                    {
                        await applySearch(newFilter);
                    }
                };
                view.IncrementalSearchMode = IncrementalSearchMode.Default;
                view.SearchPanelFindMode = FindMode.Always;
                view.SearchPanelParseMode = SearchPanelParseMode.And;
                view.ScrollAnimationMode = ScrollAnimationMode.EaseOut;
                view.RowAnimationKind = RowAnimationKind.Opacity;
                view.ShownEditor += View_ShownEditor;
                view.HiddenEditor += View_HiddenEditor;

                foreach (var item in RowContextMenu)
                {
                    // The same name is used by GetContextMenu to link this item into the popup
                    // inside cell editors. Exceptions from the action are shown, not thrown.
                    var bbi = new BarButtonItem { Content = item.Key, Name = $"item{Regex.Replace(item.Key, "[^a-z]", "_", RegexOptions.IgnoreCase)}" };
                    Action a = item.Value;
                    bbi.ItemClick += (s, e) =>
                    {
                        try { a(); }
                        catch (Exception x) { WpfHelpers.ProcessException(x); }
                    };
                    view.RowCellMenuCustomizations.Add(bbi);
                }

                // Opens the group summary editor from the group panel menu.
                var bbiSummary = new BarButtonItem { Content = "Group Summaries" };
                bbiSummary.ItemClick += (s, e) => view.ShowGroupSummaryEditor();
                view.GroupPanelMenuCustomizations.Add(bbiSummary);

                // Column-menu items that add a read-only unbound column of decimal or string type.
                var barSubItem = new BarSubItem() { Content = "Add column" };
                var bbiDecimal = new BarButtonItem { Content = "Decimal..." };
                bbiDecimal.ItemClick += (s, e) => AddColumn(result, DevExpress.Data.UnboundColumnType.Decimal);
                barSubItem.Items.Add(bbiDecimal);
                var bbiString = new BarButtonItem { Content = "String..." };
                bbiString.ItemClick += (s, e) => AddColumn(result, DevExpress.Data.UnboundColumnType.String);
                barSubItem.Items.Add(bbiString);
                view.ColumnMenuCustomizations.Add(barSubItem);

                if (AllowDragDrop)
                {
                    var behaviors = Interaction.GetBehaviors(result);
                    var ddm = new DevExpress.Xpf.Grid.GridDragDropManager { AllowDrag = true, AllowDrop = true };
                    // Drops are allowed only when a QueryAllowDrop subscriber returns true for the
                    // dragged rows; with no subscriber, every drop is refused. On drop, HandleDrop
                    // gets the dragged rows and the event is marked handled.
                    ddm.DragOver += new GridDragOverEventHandler((object s, DevExpress.Xpf.Grid.DragDrop.GridDragOverEventArgs e) =>
                    {
                        e.Handled = true;
                        if (QueryAllowDrop?.Invoke(e.DraggedRows) == true)
                        {
                            e.AllowDrop = true;
                        }
                        else
                        {
                            e.AllowDrop = false;
                        }
                    });
                    ddm.Drop += new GridDropEventHandler((object s, DevExpress.Xpf.Grid.DragDrop.GridDropEventArgs e) =>
                    {
                        e.Handled = true;
                        HandleDrop?.Invoke(e.DraggedRows);

                    });
                    behaviors.Add(ddm);
                }

                CustomizeGrid(result);

                // With customization, the column menu gets view tools; otherwise the shared grid
                // options are set up.
                if (AllowGridViewsCustomization)
                {
                    InitializeGridViewsCustomization(result);
                }
                else
                {
                    UIConfigurationOptions.IntializeGridOptions(result);
                }

                // Columns are not generated while the grid is set up. Generation switches to
                // AddNew just before the source is bound, so every column passes through
                // Grid_AutoGeneratingColumn.
                result.AutoGenerateColumns = AutoGenerateColumnsMode.None;

                if (!IsReadOnly)
                {
                    // A new-item row is offered when the grid shows one plain type: a single
                    // caption, a type that is not a union, or a tab with a type id. The combined
                    // tab of union rows gets none, since a new row there has no type.
                    if (!string.IsNullOrWhiteSpace(SingleGridCaption) || !ItemType.GetInterfaces().Contains(typeof(IBusinessEntityUnion)) || typeId.HasValue)
                    {
                        view.NewItemRowPosition = NewItemRowPosition.Bottom;
                        // Prefills a new row from Filter. A single "Prop = value" pair is set as
                        // trimmed text. Otherwise the filter is split on " and " or "&", and each
                        // right-hand side is evaluated before being set. Example: "LookupTableId =
                        // 7" sets LookupTableId to "7", while "A = 1 and B = 2" evaluates 1 and 2.
                        // Union rows first take the tab's type id and are also added to the key-0
                        // list. Failures are only logged.
                        view.InitNewRow += (s, e) =>
                        {
                            e.Handled = true;
                            var r = result.GetRow(e.RowHandle) as BusinessEntity;
                            try
                            {
                                if (!(r is IBusinessEntityUnion union))
                                {
                                    if (!string.IsNullOrWhiteSpace(Filter) && Filter.IndexOf('=') > 0)
                                    {
                                        var filterParts = Filter.Split('=');
                                        if (filterParts.Length == 2)
                                        {
                                            r.TrySetValue(filterParts[0].Trim(), filterParts[1].Trim());
                                        }
                                        else
                                        {
                                            foreach (var item in Regex.Replace(Filter, " and ", " & ", RegexOptions.IgnoreCase).Split('&'))
                                            {
                                                var filterTerms = item.Split('=');
                                                var propertyToSet = filterTerms.First().Trim();
                                                object filterValue = Sydevan.Data.Business.Context.Evaluator.Invoke(filterTerms.ElementAt(1), null);

                                                r.TrySetValue(propertyToSet, filterValue);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    if (typeId.HasValue)
                                    {
                                        union.ChangeType(typeId.Value);
                                    }
                                    if (!string.IsNullOrWhiteSpace(Filter) && Filter.IndexOf('=') > 0)
                                    {
                                        var filterParts = Filter.Split('=');
                                        if (filterParts.Length == 2)
                                        {
                                            r.TrySetValue(filterParts[0].Trim(), filterParts[1].Trim());
                                        }
                                        else
                                        {
                                            foreach (var item in Regex.Replace(Filter, " and ", " & ", RegexOptions.IgnoreCase).Split('&'))
                                            {
                                                var filterTerms = item.Split('=');
                                                var propertyToSet = filterTerms.First().Trim();
                                                object filterValue = Sydevan.Data.Business.Context.Evaluator.Invoke(filterTerms.ElementAt(1), null);

                                                r.TrySetValue(propertyToSet, filterValue);
                                            }
                                        }
                                    }

                                    if (allPanels.ContainsKey(0) && !allPanels[0].Item1.Contains(r))
                                    {
                                        allPanels[0].Item1.Add(r);
                                    }
                                }
                                r.SaveState();
                            }
                            catch (Exception x)
                            {
                                Logger.Error(x);
                            }
                        };
                    }
                }

                result.AutoGenerateColumns = AutoGenerateColumnsMode.AddNew;
                result.AutoGeneratingColumn += Grid_AutoGeneratingColumn;

                result.ItemsSource = items;

                // Without a layouts key, the shared stored layout is restored, with the column
                // rules kept around it. Otherwise SetCurrentGridLayout applies the selected view
                // to the selected tab's grid, which may be a different grid from the one just
                // built.
                if (string.IsNullOrWhiteSpace(GridViewLayoutsKey))
                {
                    var formatRules = view.FormatConditions.Where(x => !string.IsNullOrWhiteSpace(x.FieldName)).ToList();
                    view.FormatConditions.Clear();
                    UIConfigurationOptions.ApplyGridLayout(result, UIConfigurationOptions.ApplyLayoutType.Restore);

                    view.FormatConditions.Clear();
                    foreach (var item in formatRules)
                    {
                        view.FormatConditions.Add(item);
                    }
                    AddViewChangesFormats(view);
                }
                else
                {
                    SetCurrentGridLayout();
                }
            }
            else
            {
                // An existing tab is refilled. A new SearchId stops a search still running on the
                // old list, and the last search is run again over the new rows.
                var result = (GridControl)panel.Content;
                result.ItemsSource = items;
                ((GridTag)result.Tag).SearchId = Guid.NewGuid();
                ((GridTag)result.Tag).OriginalItems = items;
                await applySearch(((GridTag)result.Tag).PreviousSearch);
            }

            // Replaces any earlier entry for the same key, so allPanels always points at the
            // latest list.
            allPanels[typeKey] = Tuple.Create(items, panel);
            if (panel.Content is GridControl gc && gc.View is TableView tv)
            {
                // Sets the new-item row last, whichever branch ran. It is also removed when Filter
                // is "False" or the editor is read-only.
                if (!string.Equals(Filter, "False", StringComparison.OrdinalIgnoreCase) && (IsReadOnly == false) && (!string.IsNullOrWhiteSpace(SingleGridCaption) || !(typeof(IBusinessEntityUnion).IsAssignableFrom(ItemType) == true) || typeId != null))
                {
                    tv.NewItemRowPosition = NewItemRowPosition.Bottom;
                }
                else
                {
                    tv.NewItemRowPosition = NewItemRowPosition.None;
                }
            }
            return (GridControl)panel.Content;
        }

        /// <summary>
        /// Asks for a header and adds a read-only unbound column whose expression the user can
        /// edit. Its name is "unbound" plus a random non-negative number, and the new column is
        /// then made current.
        /// </summary>
        private async void AddColumn(GridControl grid, UnboundColumnType columnType)
        {
            var caption = Activities.Prompt("New Column", "Please enter the new column header", "New Column");
            if (!string.IsNullOrWhiteSpace(caption))
            {
                var name = "unbound" + (new Random()).Next().ToString();
                var column = new GridColumn
                {
                    Header = caption,
                    Name = name,
                    FieldName = name,
                    UnboundType = columnType,
                    ReadOnly = true,
                    AllowUnboundExpressionEditor = true,
                    UnboundExpression = ""
                };

                grid.Columns.Add(column);
                await Task.Delay(100);
                grid.CurrentColumn = column;
            }
        }

        /// <summary>
        /// Sums TimeSpan cell values for every custom summary. The total starts at zero and
        /// non-TimeSpan values, including nulls, are skipped. Example: 1:30 plus 0:45 gives 2:15.
        /// The Total Time and Group Time menu items add custom summary items that this handler
        /// fills.
        /// </summary>
        private void Grid_CustomSummary(object sender, DevExpress.Data.CustomSummaryEventArgs e)
        {
            if (e.SummaryProcess == CustomSummaryProcess.Start)
            {
                e.TotalValue = TimeSpan.Zero;
            }
            if (e.SummaryProcess == CustomSummaryProcess.Calculate && e.FieldValue is TimeSpan)
            {
                e.TotalValue = ((TimeSpan)e.TotalValue).Add((TimeSpan)e.FieldValue);
            }
        }

        /// <summary>
        /// Adds column-menu toggles that add or remove a custom TimeSpan total for a column, in the
        /// footer or per group.
        /// </summary>
        private void CustomizeGrid(GridControl grid)
        {

            AddTotalsContextMenu(grid);

            var totalTimeItem = new BarCheckItem();
            totalTimeItem.Content = "Total Time";

            // Tag holds the column under the menu when it last opened. A click then adds a custom
            // footer summary for that field, or removes the one already there.
            totalTimeItem.ItemClick += (s, e) =>
            {
                var column = totalTimeItem.Tag as ColumnBase;
                var cs = grid.TotalSummary.OfType<GridSummaryItem>().FirstOrDefault(x => x.SummaryType == DevExpress.Data.SummaryItemType.Custom && column.FieldName.Equals(x.FieldName, StringComparison.OrdinalIgnoreCase));
                if (cs == null)
                {
                    grid.TotalSummary.Add(new GridSummaryItem { SummaryType = DevExpress.Data.SummaryItemType.Custom, FieldName = column.FieldName, DisplayFormat = "Total time: {0}" });
                }
                else
                {
                    grid.TotalSummary.Remove(cs);
                }
            };
            grid.View.TotalSummaryMenuCustomizations.Add(totalTimeItem);

            grid.View.ShowGridMenu += (s, e) =>
            {
                // Enabled only for TimeSpan or nullable TimeSpan columns. The check mark shows
                // whether that field already has a custom footer summary.
                totalTimeItem.IsEnabled = (e.MenuInfo.Column?.FieldType == typeof(TimeSpan) || e.MenuInfo.Column?.FieldType == typeof(TimeSpan?));
                if (totalTimeItem.IsEnabled)
                {
                    totalTimeItem.Tag = e.MenuInfo.Column;
                    var cs = grid.TotalSummary.OfType<GridSummaryItem>().FirstOrDefault(x => x.SummaryType == DevExpress.Data.SummaryItemType.Custom && e.MenuInfo.Column.FieldName.Equals(x.FieldName, StringComparison.OrdinalIgnoreCase));
                    totalTimeItem.IsChecked = cs != null;
                }
                else
                {
                    totalTimeItem.IsChecked = false;
                }
            };
            var groupTimeItem = new BarCheckItem();
            groupTimeItem.Content = "Group Time";

            groupTimeItem.ItemClick += (s, e) =>
            {
                var column = groupTimeItem.Tag as ColumnBase;
                var cs = grid.GroupSummary.OfType<GridSummaryItem>().FirstOrDefault(x => x.SummaryType == DevExpress.Data.SummaryItemType.Custom && column.FieldName.Equals(x.FieldName, StringComparison.OrdinalIgnoreCase));
                if (cs == null)
                {
                    grid.GroupSummary.Add(new GridSummaryItem { SummaryType = DevExpress.Data.SummaryItemType.Custom, FieldName = column.FieldName, DisplayFormat = "Group time: {0}" });
                }
                else
                {
                    grid.GroupSummary.Remove(cs);
                }
            };
            grid.View.ColumnMenuCustomizations.Add(groupTimeItem);

            grid.View.ShowGridMenu += (s, e) =>
            {
                // Group totals also need at least one grouping, so the item is disabled in an
                // ungrouped grid.
                groupTimeItem.IsEnabled = grid.GroupCount > 0 && (e.MenuInfo.Column?.FieldType == typeof(TimeSpan) || e.MenuInfo.Column?.FieldType == typeof(TimeSpan?));
                if (groupTimeItem.IsEnabled)
                {
                    groupTimeItem.Tag = e.MenuInfo.Column;

                    var cs = grid.GroupSummary.OfType<GridSummaryItem>().FirstOrDefault(x => x.SummaryType == DevExpress.Data.SummaryItemType.Custom && e.MenuInfo.Column.FieldName.Equals(x.FieldName, StringComparison.OrdinalIgnoreCase));
                    groupTimeItem.IsChecked = cs != null;
                }
                else
                {
                    groupTimeItem.IsChecked = false;
                }
            };
        }

        /// <summary>
        /// Removes the editor popup set in View_ShownEditor; it only does so when row menu items
        /// exist.
        /// </summary>
        private void View_HiddenEditor(object sender, EditorEventArgs e)
        {
            if (RowContextMenu.Any())
            {
                if (e.Editor is InplaceBaseEdit)
                {
                    var editor = (InplaceBaseEdit)e.Editor;
                    editor.ContextMenu = null;
                    BarManager.SetDXContextMenu(editor, null);
                }
                else if (e.Editor is TextEdit)
                {
                    var editor = (TextEdit)e.Editor;
                    editor.ContextMenu = null;
                    BarManager.SetDXContextMenu(editor, null);
                }
            }
        }

        /// <summary>
        /// When row menu items exist, each shown editor gets the popup from GetContextMenu. An
        /// InplaceBaseEdit has its WPF menu removed; a TextEdit gets an empty WPF ContextMenu.
        /// </summary>
        private void View_ShownEditor(object sender, EditorEventArgs e)
        {
            if (RowContextMenu.Any())
            {
                if (e.Editor is InplaceBaseEdit)
                {
                    var editor = (InplaceBaseEdit)e.Editor;
                    editor.ContextMenu = null;
                    BarManager.SetDXContextMenu(editor, GetContextMenu());
                }
                else if (e.Editor is TextEdit)
                {
                    var editor = (TextEdit)e.Editor;
                    editor.ContextMenu = new ContextMenu();
                    BarManager.SetDXContextMenu(editor, GetContextMenu());
                }
            }
        }

        /// <summary>
        /// Builds the popup from links by name: cut, copy and paste, then one per row menu item.
        /// The item names must match the BarButtonItems that AddGrid creates.
        /// </summary>
        private IPopupControl GetContextMenu()
        {
            var popupMenu = new PopupMenu();

            popupMenu.ItemLinks.Add(new BarItemLink { BarItemName = "bCut" });
            popupMenu.ItemLinks.Add(new BarItemLink { BarItemName = "bCopy" });
            popupMenu.ItemLinks.Add(new BarItemLink { BarItemName = "bPaste" });

            foreach (var item in RowContextMenu)
            {
                popupMenu.ItemLinks.Add(new BarItemLink { BarItemName = $"item{Regex.Replace(item.Key, "[^a-z]", "_", RegexOptions.IgnoreCase)}" });
            }
            return popupMenu;
        }
        /// <summary>
        /// Decides, for each generated column, whether it appears and which editor it uses. It is
        /// cancelled for properties missing from ItemType, excluded, entity-typed, not browsable,
        /// under an excluded prefix or not custom-visible. It is also cancelled for custom string
        /// properties tied to a lookup table, custom properties not defined for the tab's type, and
        /// references to property sets without names. The editor is chosen by type first and may be
        /// replaced from metadata. Shading rules are added last.
        /// </summary>
        private void Grid_AutoGeneratingColumn(object sender, AutoGeneratingColumnEventArgs e)
        {
            var grid = (GridControl)sender;
            var tag = grid.Tag as GridTag;
            int? typeId = tag?.TypeId;
            var view = (TableView)grid.View;

            var property = ItemType.GetProperty(e.Column.FieldName);
            if (property == null || ExceptProperties.Contains(property.Name) || typeof(BusinessEntity).IsAssignableFrom(property.PropertyType) || BrowsableAttribute.No.Match(property.GetCustomAttr<BrowsableAttribute>()) || ExceptProperties.Contains(property.Name) ||
                ExcludedPrefixes.Any(x => property.Name.StartsWith(x, StringComparison.InvariantCultureIgnoreCase)) ||
                !Sydevan.Asms2.Asms2Property.IsCustomVisible(property.Name))
            {
                e.Cancel = true;
                return;
            }

            var column = e.Column;
            column.Name = property.Name;
            var caption = property.Name;
            var displayAttribute = property.GetCustomAttr<DisplayAttribute>();
            if (displayAttribute != null)
            {
                caption = displayAttribute.GetName() ?? property.Name;
            }
            // The header is the translated caption after its last "/", so "Orders/Total" shows as
            // "Total".
            column.Header = Languages.CheckForTranslation(caption, true).Split('/').Last();
            FormatCondition result;
            if (property.PropertyType == typeof(object))
            {
                var editSettings = new ButtonEditSettings
                {
                    Cursor = Cursors.Hand,
                    IsTextEditable = false,
                    AllowDefaultButton = !IsReadOnly
                };
                // The button edits CurrentItem, the focused entity, not the cell value.
                editSettings.DefaultButtonClick += (s, ea) => { Dialog.ShowDialog("Edit", CurrentItem, x => ""); };
                column.EditSettings = editSettings;
            }
            else if (property.PropertyType.IsEnum)
            {
                var editSettings = new ComboBoxEditSettings
                {
                    IsTextEditable = false,
                    ItemsSource = Enum.GetNames(property.PropertyType)
                };
                column.EditSettings = editSettings;
            }
            else if (property.GetCustomAttr<LookupAttribute>()?.Combo == true)
            {
                var editSettings = new ComboBoxEditSettings
                {
                    IsTextEditable = property.GetCustomAttr<LookupAttribute>().AllowMissingValues,
                    ItemsSource = property.GetCustomAttr<LookupAttribute>().GetItems(null, null)
                };
                column.EditSettings = editSettings;
            }
            else if (property.PropertyType.GetValueType() == typeof(DateTime))
            {
                var editSettings = new DateEditSettings
                {
                    Mask = "F",
                    MaskUseAsDisplayFormat = true
                };
                column.EditSettings = editSettings;
            }
            // Custom properties take their editor from the property definition. Properties that
            // are not custom use PropertyMetadataAttribute in the else branch.
            var prop = Asms2Property.GetCustomProperty(property.Name);
            if (prop != null)
            {
                if (prop.LookupTableId != null && property.PropertyType == typeof(string))
                {
                    e.Cancel = true;
                    return;
                }

                if (typeId != null && !PropertySetTable.IsCustomPropertyDefined(typeId.Value, property.Name))
                {
                    e.Cancel = true;
                    return;
                }

                if (prop.ReferencedPropertySetId != null)
                {
                    var pt = CacheFactory.Get<PropertySetTable>(prop.ReferencedPropertySetId.Value);
                    if (pt.HasName != true)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // A reference to another property set searches that set's rows, limited to
                    // those with Favourite = True.
                    var editSettings = new QueryEditorSettings
                    {
                        ImmediatePopup = false,
                        QueryHasPopupButtons = () => true,
                        DataSource = QueryDataSource.Get(pt.Name, "", "Favourite = True")
                    };
                    column.EditSettings = editSettings;
                }
                else if (prop.LookupTableId != null)
                {
                    var editSettings = new QueryEditorSettings
                    {
                        ImmediatePopup = false,
                        QueryHasPopupButtons = () =>
                        {
                            return CacheFactory.Get<LookupTable>(prop.LookupTableId.Value).AllowNewValues;
                        },
                        QueryGridColumns = () =>
                        {
                            List<string> columns = new List<string>();
                            var l = CacheFactory.Get<LookupTable>(prop.LookupTableId.Value);
                            if (l.HasCode)
                            {
                                columns.Add("Code");
                            }
                            if (l.AllowTranslations)
                            {
                                columns.Add("Name");
                            }
                            columns.Add("Label");
                            return columns;
                        },
                        QueryNewValueMember = () =>
                        {
                            // A typed value that is not in the list is kept as the Label only when
                            // a data row or the new-item row is focused. The table must allow new
                            // values and have neither codes nor translations; otherwise null is
                            // returned.
                            bool isEditingCell = (view.FocusedRowHandle >= 0 || view.FocusedRowHandle == DataControlBase.NewItemRowHandle);
                            var lt = CacheFactory.Get<LookupTable>(prop.LookupTableId.Value);
                            if (isEditingCell && lt.AllowNewValues && lt.HasCode == false && lt.AllowTranslations == false)
                            {
                                return "Label";
                            }

                            return null;
                        },
                        DataSource = QueryDataSource.Get(typeof(LookupTableItem).GetTableName(), "LookupTableId=" + prop.LookupTableId.Value.ToString(), "IsDisabled = False")
                    };
                    column.EditSettings = editSettings;
                    // Hidden companion columns for the label and, when the table has codes, the
                    // code. They can be shown from the column chooser. The search handler uses the
                    // _Label property whenever no visible column shows it.
                    grid.Columns.Add(new GridColumn { Visible = false, Header = column.Header?.ToString() + " Label", FieldName = column.FieldName + "_Label", Name = column.FieldName + "_Label" });
                    if (CacheFactory.Get<LookupTable>(prop.LookupTableId.Value).HasCode)
                    {
                        grid.Columns.Add(new GridColumn { Visible = false, Header = column.Header?.ToString() + " Code", FieldName = column.FieldName + "_Code", Name = column.FieldName + "_Code" });
                    }
                }
                else if (property.PropertyType.GetValueType() == typeof(int))
                {
                    var editSettings = new TextEditSettings
                    {
                        AllowSpinOnMouseWheel = false,
                        MaskType = DevExpress.Xpf.Editors.MaskType.Numeric,
                        Mask = "##########0",
                        MaskUseAsDisplayFormat = true
                    };
                    column.EditSettings = editSettings;
                }
                else if (property.PropertyType.GetValueType() == typeof(decimal))
                {
                    var editSettings = new TextEditSettings
                    {
                        AllowSpinOnMouseWheel = false,
                        MaskType = DevExpress.Xpf.Editors.MaskType.Numeric
                    };
                    // Example: Decimals 2 gives the mask "##########0.00". Decimals 0 or unset
                    // gives "##########0", with no fraction.
                    if (prop.Decimals.GetValueOrDefault() == 0)
                    {
                        editSettings.Mask = "##########0";
                    }
                    else
                    {
                        editSettings.Mask = "##########0." + new string('0', prop.Decimals.GetValueOrDefault());
                    }

                    editSettings.MaskUseAsDisplayFormat = true;
                    column.EditSettings = editSettings;
                }
                else if (property.PropertyType.GetValueType() == typeof(double))
                {
                    var editSettings = new TextEditSettings
                    {
                        AllowSpinOnMouseWheel = false,
                        MaskType = DevExpress.Xpf.Editors.MaskType.Numeric,
                        Mask = "#########0.##########",
                        MaskUseAsDisplayFormat = true
                    };
                    column.EditSettings = editSettings;
                }
                else if (prop.Type == "url")
                {
                    var editSettings = new ButtonEditSettings
                    {
                        AllowDefaultButton = !IsReadOnly,
                        Cursor = Cursors.Hand,
                        IsTextEditable = !IsReadOnly,
                        TextDecorations = TextDecorations.Underline
                    };
                    var buttonInfo = new ButtonInfo
                    {
                        GlyphKind = DevExpress.Xpf.Editors.GlyphKind.Right
                    };
                    editSettings.Buttons.Add(buttonInfo);
                    buttonInfo.Click += (s, ea) =>
                    {
                        var editor = (s as System.Windows.Controls.Button).FindElementByTypeInParents<ButtonEdit>();
                        if (editor != null && !string.IsNullOrWhiteSpace(editor.EditValue as string))
                        {
                            try
                            {
                                Process.Start(new ProcessStartInfo { FileName = (string)editor.EditValue, UseShellExecute = true });
                            }
                            catch (Exception x)
                            {
                                WpfHelpers.ProcessException(x);
                            }
                        }
                    };
                    // The default button depends only on the property's read-only expression and
                    // replaces the IsReadOnly value set above; RefreshCurrentCell turns it off in
                    // read-only mode.
                    editSettings.AllowDefaultButton = !"True".Equals(prop.GetReadOnlyExpression(), StringComparison.OrdinalIgnoreCase);
                    editSettings.DefaultButtonClick += (s, ea) =>
                    {
                        var editor = s as ButtonEdit;
                        var fileDialog = new OpenFileDialog();
                        if (string.IsNullOrWhiteSpace(editor.EditValue as string))
                        {
                            fileDialog.InitialDirectory = prop.GetDefaultFolder();
                        }
                        var filter = prop.GetFileFilter();
                        if (!string.IsNullOrWhiteSpace(filter))
                        {
                            // A filter string in a format the dialog rejects is ignored, and the
                            // dialog opens unfiltered.
                            try { fileDialog.Filter = filter; } catch (Exception) { }
                        }
                        fileDialog.FileName = editor.EditValue as string;
                        if (fileDialog.ShowDialog().GetValueOrDefault())
                        {
                            editor.EditValue = fileDialog.FileName;
                        }
                    };
                    column.EditSettings = editSettings;
                }
            }
            else
            {
                // Properties that are not custom use PropertyMetadataAttribute. Its foreign-key
                // editor queries the named source with the metadata filter, and CustomEditName,
                // when set, picks a method of CustomEditors by name for the ellipsis.
                var metadata = property.GetCustomAttr<PropertyMetadataAttribute>();
                if (metadata != null && metadata.Editor == PropertyEditor.ForeignKeyProperty)
                {
                    var editSettings = new QueryEditorSettings
                    {
                        ImmediatePopup = false,
                        TreeParentColumn = metadata.TreeParentColumn,
                        DataSource = QueryDataSource.Get(metadata.Name, metadata.Filter, null)
                    };
                    column.EditSettings = editSettings;
                    if (!string.IsNullOrWhiteSpace(metadata.CustomEditName))
                    {
                        editSettings.EllipsisMethod = typeof(CustomEditors).GetMethod(metadata.CustomEditName);
                    }
                }
                else if (property.IsForeignKey())
                {
                    var editSettings = new QueryEditorSettings
                    {
                        ImmediatePopup = false,
                        DataSource = QueryDataSource.Get(property.GetReference().PropertyType.GetTableName(), null, null)
                    };
                    column.EditSettings = editSettings;
                }
                else
                {
                    if (metadata != null && (metadata.Editor == PropertyEditor.AdvancedExpression || metadata.Editor == PropertyEditor.AdvancedUnboundExpression || metadata.Editor == PropertyEditor.AdvancedUnboundCriteria || metadata.Editor == PropertyEditor.AdvancedUnboundAggregate))
                    {
                        var editSettings = new ButtonEditSettings
                        {
                            IsTextEditable = true
                        };
                        var bi = new ButtonInfo
                        {
                            GlyphKind = DevExpress.Xpf.Editors.GlyphKind.Edit,
                        };
                        // On click, the focused row's defined-properties method,
                        // GetDefinedProperties unless the metadata names another, is called. Its
                        // result goes in the editor's Tag before the expression editor opens. The
                        // two flags are true for AdvancedExpression or AdvancedUnboundAggregate,
                        // and for AdvancedUnboundCriteria or AdvancedUnboundAggregate.
                        bi.Click += (s, ed) =>
                        {
                            var o = grid.GetFocusedRow();

                            if (o != null)
                            {
                                var editor = (s as DependencyObject).FindElementByTypeInParents<ButtonEdit>();
                                var method = o.GetType().GetMethod(metadata.GetDefinedPropertiesMethod ?? "GetDefinedProperties");
                                if (method != null)
                                {
                                    editor.Tag = method.Invoke(o, null);
                                }
                                AdvancedExpressionEditor.Edit(editor, metadata.Editor == PropertyEditor.AdvancedExpression || metadata.Editor == PropertyEditor.AdvancedUnboundAggregate ,  metadata.Editor == PropertyEditor.AdvancedUnboundCriteria || metadata.Editor == PropertyEditor.AdvancedUnboundAggregate);
                            }
                        };
                        editSettings.AllowDefaultButton = false;
                        editSettings.Buttons.Add(bi);
                        column.EditSettings = editSettings;
                    }
                    else if (metadata != null && metadata.Editor == PropertyEditor.Workflow)
                    {
                        var editSettings = new ButtonEditSettings
                        {
                            IsTextEditable = false,
                        };
                        var bi = new ButtonInfo
                        {
                            GlyphKind = DevExpress.Xpf.Editors.GlyphKind.Edit,
                        };

                        // Opens the workflow editor on the focused cell's text. A non-empty result
                        // is written back and the row is redrawn. Errors are shown, not thrown.
                        bi.Click += new RoutedEventHandler(async (s, ed) =>
                     {
                         try
                         {
                             var commandText = await Dialog.EditWorkflow((string)grid.GetFocusedRowCellValue(column.FieldName));
                             if (!string.IsNullOrWhiteSpace(commandText))
                             {
                                 grid.SetFocusedRowCellValue(column.FieldName, commandText);
                                 grid.RefreshRow(grid.View.FocusedRowHandle);
                             }
                         }
                         catch (Exception x)
                         {
                             WpfHelpers.ProcessException(x);
                         }
                     });
                        editSettings.AllowDefaultButton = false;
                        editSettings.Buttons.Add(bi);
                        column.EditSettings = editSettings;
                    }
                }
            }

            // Shades cells grey wherever the row hides this property. The rule uses the registered
            // function with [__This] as the row. Its expression mentions __This, so
            // SetCurrentGridLayout keeps it when a view is applied.
            result = new FormatCondition();
            result.FieldName = column.FieldName;
            result.Format = new Format() { Background = Brushes.LightGray };
            result.Expression = "HasVisibleProperty([__This], '" + column.FieldName + "') = False";
            view.FormatConditions.Add(result);

            // In an editable grid, read-only cells are also shaded, with black text.
            if (!IsReadOnly)
            {
                result = new FormatCondition();
                result.FieldName = column.FieldName;
                result.Format = new Format() { Background = Brushes.LightGray, Foreground = Brushes.Black };
                result.Expression = "IsReadOnlyProperty([__This], '" + column.FieldName + "') = True";
                view.FormatConditions.Add(result);
            }
        }

        /// <summary>
        /// Adds a whole-row rule unless a rule with the same expression and no field name is
        /// already there.
        /// </summary>
        private void AddFormatCondition(TableView view, string condition, Format format)
        {
            if (!view.FormatConditions.Any(x => x.Expression == condition && string.IsNullOrWhiteSpace(x.FieldName)))
            {
                var result = new FormatCondition { Format = format, Expression = condition };
                view.FormatConditions.Add(result);
            }
        }

        /// <summary>
        /// Skips a rule with the same expression for the same column; a null and an empty field
        /// name count as the same column.
        /// </summary>
        private void AddFormatCondition(TableView view, string condition, string fieldName, Color color)
        {
            if (!view.FormatConditions.Any(x => x.Expression == condition && ((string.IsNullOrWhiteSpace(fieldName) && string.IsNullOrWhiteSpace(x.FieldName)) || (fieldName == x.FieldName))))
            {
                var result = new FormatCondition();
                result.FieldName = fieldName;
                result.Format = new Format() { Background = new SolidColorBrush(color) };
                result.Expression = condition;
                view.FormatConditions.Add(result);
            }
        }

        /// <summary>
        /// Set by every AddGrid call, so with several tabs it holds the element type of the last
        /// grid added. Column generation, search and RefreshCurrentCell all read it.
        /// </summary>
        public Type ItemType { get; private set; }

        /// <summary>
        /// Adds view tools to the column menu: filter row, auto refresh, default filter on/off,
        /// default filter editing, colours and revert. It also loads the saved auto-refresh delay
        /// into AutoRefreshDelay, which the polling loop reads.
        /// </summary>
        private void InitializeGridViewsCustomization(GridControl grid)
        {
            grid.View.ColumnMenuCustomizations.Add(new BarItemSeparator());
            {
                AddFilterRowToggle(grid);
                var autoRefreshItem = new BarCheckItem()
                {
                    Content = Languages.GetLocalizedString("autoRefresh", "Auto Refresh...")
                };
                AutoRefreshDelay = GridViewLayouts.AutoRefreshDelay;
                autoRefreshItem.IsChecked = AutoRefreshDelay > TimeSpan.Zero;
                // Edits a copy of the delay in a dialog. When confirmed, the delay is saved with
                // the layouts and set on the editor, so the polling loop uses it after its current
                // wait. A zero delay stops refreshing and clears the check.
                autoRefreshItem.ItemClick += (s, e) =>
                {
                    AutoRefresh auto = Context.Create<AutoRefresh>();
                    auto.AutoRefreshDelay = this.AutoRefreshDelay;
                    if (Dialog.ShowDialog("Auto refresh", auto, x => null))
                    {
                        var all = GridViewLayouts;
                        all.AutoRefreshDelay = this.AutoRefreshDelay = auto.AutoRefreshDelay;
                        all.Save(GridViewLayoutsKey);
                        autoRefreshItem.IsChecked = AutoRefreshDelay > TimeSpan.Zero;
                    }
                };
                grid.View.ColumnMenuCustomizations.Add(autoRefreshItem);

                var applyDefaultFilterItem = new BarCheckItem()
                {
                    Content = Languages.GetLocalizedString("defaultFilter", "Apply default filter")
                };
                applyDefaultFilterItem.IsChecked = ApplyDefaultFilter;
                // Flips the flag and reloads with or without the stored default filter.
                applyDefaultFilterItem.ItemClick += (s, e) =>
                {
                    applyDefaultFilterItem.IsChecked = ApplyDefaultFilter = !ApplyDefaultFilter;
                    RefreshData();
                };
                grid.View.ColumnMenuCustomizations.Add(applyDefaultFilterItem);

                var defaultFilterItem = new BarButtonItem()
                {
                    Content = Languages.GetLocalizedString("defaultFilter", "Default Filter...")
                };
                // Opens the expression editor on the stored default filter, with every column's
                // field name and type as context. A confirmed edit is saved and the data reloaded,
                // so the filter takes effect at once.
                defaultFilterItem.ItemClick += (s, e) =>
                {
                    var edit = new ButtonEdit();
                    edit.Tag = grid.Columns.ToDictionary(x => x.FieldName, x => x.FieldType);
                    var layouts = GridViewLayouts;
                    edit.EditValue = layouts.DefaultFilter;
                    if (AdvancedExpressionEditor.Edit(edit, false, true))
                    {
                        layouts.DefaultFilter = (string)edit.EditValue;
                        layouts.Save(GridViewLayoutsKey);
                        RefreshData();
                    }
                };
                grid.View.ColumnMenuCustomizations.Add(defaultFilterItem);

                var colorsItem = new BarButtonItem()
                {
                    Content = Languages.GetLocalizedString("manageColors", "Colors...")
                };
                // Collects the global colours and the selected view's own colours into one list,
                // each marked as global or not. After the dialog they are split back by that mark
                // and saved, and the view is applied again. Colours are stored as Color.ToString
                // text, such as "#FF00FF00", which ColorConverter reads back.
                colorsItem.ItemClick += (s, e) =>
                {
                    var layouts = GridViewLayouts;
                    var colors = new List<GridColor>();
                    foreach (var color in layouts.Formatting)
                    {
                        colors.Add(new GridColor
                        {
                            IsGlobal = true,
                            Color = (Color)ColorConverter.ConvertFromString(color.Color),
                            Filter = color.Condition,
                            Column = color.Column,
                        });
                    }
                    var currentLayout = (GridViewLayout)m_layoutsComboBox.EditValue;
                    currentLayout = layouts.GetAllLayouts().Single(x => x.Name == currentLayout.Name);
                    foreach (var color in currentLayout.Formatting)
                    {
                        colors.Add(new GridColor
                        {
                            IsGlobal = false,
                            Color = (Color)ColorConverter.ConvertFromString(color.Color),
                            Filter = color.Condition,
                            Column = color.Column,
                        });
                    }
                    if (GridColorsForm.ShowDialog(this, colors))
                    {
                        layouts.Formatting = colors.Where(x => x.IsGlobal).Select(x => new GridRowFormatting { Color = x.Color.ToString(), Condition = x.Filter, Column = x.Column }).ToList();
                        currentLayout.Formatting = colors.Where(x => !x.IsGlobal).Select(x => new GridRowFormatting { Color = x.Color.ToString(), Condition = x.Filter, Column = x.Column }).ToList();
                        layouts.Save(GridViewLayoutsKey);
                        viewsSettings.ItemsSource = GridViewLayouts.GetAllLayouts();
                        m_layoutsComboBox.EditValue = ((IEnumerable<GridViewLayout>)viewsSettings.ItemsSource).FirstOrDefault(x => x.Name == currentLayout.Name);
                        SetCurrentGridLayout();
                    }
                }; grid.View.ColumnMenuCustomizations.Add(colorsItem);

                var revertItem = new BarButtonItem()
                {
                    Content = Languages.GetLocalizedString("revertBack", "")
                };
                revertItem.ItemClick += (s, e) =>
                {
                    // Restores the grid's original layout through the shared layout options.
                    UIConfigurationOptions.RevertToOriginalLayout(grid);
                };
                grid.View.ColumnMenuCustomizations.Add(revertItem);
            }
        }

        /// <summary>
        /// Adds a column-menu toggle for the auto-filter row. The check is set again each time the
        /// menu opens, because applying a view can also change the row.
        /// </summary>
        public static void AddFilterRowToggle(GridControl grid)
        {
            var itemF = new BarCheckItem()
            {
                Content = Languages.GetLocalizedString("filterRow", "Filter row")
            };
            itemF.ItemClick += (s, e) =>
            {
                var isVisible = (grid.View as TableView).ShowAutoFilterRow;
                (grid.View as TableView).ShowAutoFilterRow = !isVisible;
                itemF.IsChecked = !isVisible;
            };
            grid.View.ColumnMenuCustomizations.Add(itemF);
            (grid.View as TableView).ShowGridMenu += (s, e) =>
            {
                itemF.IsChecked = (grid.View as TableView).ShowAutoFilterRow;
            };
        }

        /// <summary>
        /// Recomputes whether the newly focused cell can be edited, for the focused row.
        /// </summary>
        private void Grid_CurrentColumnChanged(object sender, CurrentColumnChangedEventArgs e)
        {
            var g = sender as GridControl;
            RefreshCurrentCell(g, g.GetFocusedRow(), g.CurrentColumn);

        }

        /// <summary>
        /// Updates editability for the new row, raises selection handling for the selected tab's
        /// grid, and asks the parent object, if any, to load children for the row.
        /// </summary>
        private void Grid_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
            var g = sender as GridControl;

            if (g != null)
            {
                RefreshCurrentCell(g, g.CurrentItem, g.CurrentColumn);
            }

            if (g == GetCurrentGrid())
            {
                OnSelectionChanged();
            }

            if (Parent != null && g != null)
            {
                Parent.GetType().GetMethod("LoadChildren").Invoke(Parent, new object[] { g.CurrentItem });
            }
        }

        /// <summary>
        /// Does nothing while a query runs. CancelState is called on the previous item when it has
        /// no changes and its rules are enabled. The new item's state is saved with SaveState.
        /// SelectedId keeps the focused Id for later refocusing. Listeners are told after a yield.
        /// </summary>
        private async void OnSelectionChanged()
        {
            if (query != null)
            {
                return;
            }
            var grid = GetCurrentGrid();
            if (grid != null)
            {
                var previous = CurrentItem;
                if (previous != null && previous.HasChanges == false && previous.RulesEnabled)
                {
                    previous.CancelState();
                }

                CurrentItem = (BusinessEntity)grid.CurrentItem;
                CurrentItem?.SaveState();

                SelectedId = grid.GetFocusedRowCellValue("Id") as int?;
                if (SelectionChanged != null)
                {
                    await Task.Yield();
                    SelectionChanged(this, CurrentItem);
                }
            }
        }

        /// <summary>
        /// Sets whether the focused column can be edited. Custom url columns stay editable, with
        /// the file button off in read-only mode. Properties with ReadOnly(true) are locked.
        /// Otherwise the focused row's rules lock cells that are read-only or hidden. Without a
        /// row, the type's rules decide. The editor is then opened on the focused cell.
        /// </summary>
        private void RefreshCurrentCell(GridControl grid, object datasource, ColumnBase column)
        {
            if (column != null)
            {
                var p = Sydevan.Asms2.Asms2Property.GetCustomProperty(column.FieldName);
                if (p != null && p.Type.Equals("url"))
                {
                    if (IsReadOnly)
                    {
                        ((ButtonEditSettings)column.EditSettings).AllowDefaultButton = false;
                    }
                    column.AllowEditing = DevExpress.Utils.DefaultBoolean.True;
                    return;
                }
            }

            if (!IsReadOnly && column != null)
            {
                var p = ItemType.GetCachedProperty(column.FieldName, true);
                if (ReadOnlyAttribute.Yes.Match(p.GetCustomAttr<ReadOnlyAttribute>()))
                {
                    column.ReadOnly = true;
                    column.AllowEditing = DevExpress.Utils.DefaultBoolean.False;
                    return;
                }
            }
            if (!IsReadOnly && datasource != null && column != null)
            {
                column.ReadOnly = Context.IsReadOnly(datasource, column.FieldName) || !Context.IsVisible(datasource, column.FieldName);
                column.AllowEditing = column.ReadOnly ? DevExpress.Utils.DefaultBoolean.False : DevExpress.Utils.DefaultBoolean.True;
            }
            else if (!IsReadOnly && column != null)
            {
                column.ReadOnly = Context.GetRules(ItemType).IsReadOnly(column.FieldName) || !Context.GetRules(ItemType).IsVisible(column.FieldName);
                column.AllowEditing = column.ReadOnly ? DevExpress.Utils.DefaultBoolean.False : DevExpress.Utils.DefaultBoolean.True;
            }
            grid.View.ShowEditor();
        }

        /// <summary>
        /// The grid of the selected tab, or null before the first refresh or when no tab is
        /// selected. Most callers use the result without checking for null.
        /// </summary>
        public GridControl GetCurrentGrid()
        {
            if (documentGroup != null)
            {
                if (documentGroup.SelectedItem is DevExpress.Xpf.Docking.DocumentPanel panel)
                {
                    return (GridControl)panel.Content;
                }
            }
            return null;
        }

        /// <summary>
        /// On a tab switch, focuses SelectedId in the new grid and makes the group and search
        /// buttons match that grid's panels. It then updates the row count and raises selection
        /// handling.
        /// </summary>
        private void DocumentGroup_SelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.Item is DevExpress.Xpf.Docking.DocumentPanel panel)
            {
                var grid = panel.Content as GridControl;
                if (grid != null)
                {
                    int rowHandle = grid.FindRowByValue("Id", SelectedId);
                    grid.SelectedItem = null;
                    grid.View.FocusedRowHandle = rowHandle;
                    grid.SelectItem(rowHandle);
                    grid.View.ScrollIntoView(rowHandle);
                    if (searchAndGroupButtonsAdded)
                    {
                        if (grid.View is TableView view)
                        {
                            var groupsButton = statusBar.Items.FirstOrDefault(x => ((BarItem)x).Name == "btn_Groups" && x.GetType() == typeof(BarButtonItem)) as BarButtonItem;
                            if (view.ShowGroupPanel)
                            {
                                groupsButton.Tag = true;
                                groupsButton.Content = Languages.GetLocalizedString("hideGroups", "");
                            }
                            else
                            {
                                groupsButton.Tag = false;
                                groupsButton.Content = Languages.GetLocalizedString("showGroups", "");
                            }

                            var searchButton = statusBar.Items.FirstOrDefault(x => ((BarItem)x).Name == "btn_Search" && x.GetType() == typeof(BarButtonItem)) as BarButtonItem;
                            if (view.ActualShowSearchPanel)
                            {
                                searchButton.Tag = true;
                                searchButton.Content = Languages.GetLocalizedString("hideSearch", "");
                            }
                            else
                            {
                                searchButton.Tag = false;
                                searchButton.Content = Languages.GetLocalizedString("showSearch", "");
                            }
                        }
                    }
                    UpdateStatistics(grid);
                    OnSelectionChanged();
                }
            }
        }

        /// <summary>
        /// VisibleRowCount includes the new-item row when one is shown, so one is taken off.
        /// Example: 11 visible rows with a new-item row shows "10 rows".
        /// </summary>
        private void UpdateStatistics(GridControl grid)
        {
            if (rowCountLabel != null)
            {
                int count = grid.VisibleRowCount;
                if (grid.View is TableView tv && tv.NewItemRowPosition != NewItemRowPosition.None)
                {
                    count--;
                }

                if (grid.SelectedItems == null)
                {
                    rowCountLabel.Content = $"{count} {Languages.GetLocalizedString("rows", "")}, {Languages.GetLocalizedString("noSelection", "")}";
                }
                else
                {
                    rowCountLabel.Content = $"{count} {Languages.GetLocalizedString("rows", "")}, {grid.SelectedItems.Count} {Languages.GetLocalizedString("selected", "")}";
                }
            }
        }

        /// <summary>
        /// Reads the selected tab's grid, so it needs a selected tab.
        /// </summary>
        public bool EditingCell => GetCurrentGrid().View.IsEditing;

        public bool AllowDragDrop { get; set; }
        public bool IsReadOnly { get; set; }
        public string SingleGridCaption { get; set; }
        public int? SingleTypeId { get; set; }
        public event Func<IList, bool> QueryAllowDrop;

        /// <summary>
        /// Keyboard shortcuts, handled on key up and only while a row is current. Enter moves to
        /// the next column, not the next row. In an editable grid, Ctrl+Insert copies rows, Ctrl+Z
        /// undoes them, Ctrl+* or Ctrl+Shift+F8 copies a value down, and Ctrl+/ or Ctrl+Shift+F9
        /// evaluates an expression. In a read-only grid, Ctrl+C copies the cell text. F5 reloads.
        /// </summary>
        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            var grid = GetCurrentGrid();
            if (grid != null && grid.CurrentItem != null)
            {
                bool ctrl = Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftCtrl);
                bool shift = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
                if (e.Key == Key.Enter)
                {
                    e.Handled = true;
                    var nextColumn = grid.Columns.OrderBy(x => x.VisibleIndex).SkipWhile(x => x != grid.CurrentColumn).Skip(1).FirstOrDefault();
                    if (nextColumn != null)
                    {
                        grid.CurrentColumn = nextColumn;
                    }
                }
                if (!IsReadOnly)
                {
                    if (e.Key == Key.Insert && ctrl)
                    {
                        CopySelectedRows();
                    }
                    if (e.Key == Key.Z && ctrl)
                    {
                        UndoSelectedRows();
                    }
                    if (e.Key == Key.Multiply && ctrl || e.Key == Key.F8 && ctrl && shift)
                    {
                        CopyFocusedValue(grid);
                    }
                    if (e.Key == Key.OemQuestion && ctrl || e.Key == Key.F9 && ctrl && shift)
                    {
                        EvalFocusedColumn(grid);
                    }
                }
                else if (e.Key == Key.C && ctrl)
                {
                    Clipboard.SetText(grid.GetFocusedValue()?.ToString() ?? string.Empty);
                }
                if (e.Key == Key.F5)
                {
                    RefreshData();
                }
            }
            base.OnPreviewKeyUp(e);
        }

        public void SetParentObject(object o)
        {
            Parent = o;
        }

        /// <summary>
        /// Hands the dialog to the parent object when one is set. Otherwise it goes to the WPF
        /// parent of the Grid that contains this control, through a method of that name found by
        /// reflection.
        /// </summary>
        public void AddDialogToRightSide(ObjectEdit e)
        {
            if (Parent != null)
            {
                Parent.GetType().GetMethod("AddDialogToRightSide").Invoke(Parent, new object[] { e });
                return;
            }
            var host = (base.Parent as Grid)?.Parent;
            host?.GetType().GetMethod("AddDialogToRightSide").Invoke(host, new object[] { e });
        }

        /// <summary>
        /// Adds an entity created elsewhere. If its type tab exists, it joins that list and, for a
        /// type above 0, the key-0 list. Otherwise it joins the key-0 list and a new tab is built
        /// for its type. Entities that are not unions use key 0. The tab is then activated, its
        /// search is cleared and the entity is selected and focused. allPanels must already hold
        /// key 0.
        /// </summary>
        public async void AddNewEntity(BusinessEntity entity)
        {
            int typeId = 0;
            if (entity is IBusinessEntityUnion union)
            {
                typeId = union.GetTypeId().GetValueOrDefault();
            }
            if (allPanels.ContainsKey(typeId))
            {
                allPanels[typeId].Item1.Add(entity);
                if (typeId > 0)
                {
                    allPanels[0].Item1.Add(entity);
                }
            }
            else
            {
                allPanels[0].Item1.Add(entity);
                var items = (IList)Activator.CreateInstance(typeof(Sydevan.Data.Editing.EditList<>).MakeGenericType(new[] { entity.GetType().GetConstrainedType() }));
                items.Add(entity);
                await AddGrid(CacheFactory.Get<PropertySetTable>(typeId).Translation, items, typeId);
            }
            RefreshVisiblePanels(null);
            allPanels[typeId].Item2.IsActive = true;
            await Task.Yield();
            var grid = WpfHelpers.FindChild<GridControl>(allPanels[typeId].Item2, null);
            if (grid != null)
            {
                if (grid.View.SearchControl != null)
                {
                    grid.View.SearchControl.SearchText = "";
                }
                grid.SelectedItem = entity;
                grid.CurrentItem = entity;
                grid.View.ScrollIntoView(grid.View.FocusedRowHandle);
                grid.Focus();
            }
        }

        /// <summary>
        /// Copies each selected row on a worker thread and adds each copy to the key-0 list and to
        /// its type list. The copies become the selection, with the last copy focused. If a copy
        /// fails, the copies made so far are still added and shown.
        /// </summary>
        private async void CopySelectedRows()
        {
            IsEnabled = false;
            BusinessEntity newItem = null;
            var grid = GetCurrentGrid();
            var waiter = this.grid.BeginLoading("Copying");
            var newItems = new List<BusinessEntity>();
            try
            {
                var rows = grid.SelectedItems.Cast<BusinessEntity>().ToList();
                grid.BeginDataUpdate();
                int currentIndex = 1;
                foreach (var row in rows)
                {
                    waiter.Content = $"Copying {currentIndex++}/{rows.Count}";
                    newItem = await Task.Run(() => row.Copy());
                    newItems.Add(newItem);
                }
            }
            catch (Exception x)
            {
                WpfHelpers.ProcessException(x);
            }
            finally
            {
                foreach (var b in newItems)
                {
                    if (allPanels.ContainsKey(0))
                    {
                        allPanels[0].Item1.Add(b);
                    }

                    if (b is IBusinessEntityUnion union)
                    {
                        var id = union.GetTypeId();
                        if (id != null && allPanels.ContainsKey(id.Value))
                        {
                            allPanels[id.Value].Item1.Add(b);
                        }
                    }
                }
                grid.EndDataUpdate();
                waiter.EndLoading();
                grid.SelectedItems = newItems;
                grid.CurrentItem = newItem;
                grid.View.ScrollIntoView(grid.View.FocusedRowHandle);
                IsEnabled = true;
                if (newItems.Count > 0)
                {
                    WpfHelpers.UISuccessPresenter("Added " + newItems.Count + " rows");
                }
            }
        }

        /// <summary>
        /// Cancels the active edit, then goes through the selected rows. New rows are removed from
        /// the tab's source and from the full list; saved rows are reloaded from the store on a
        /// worker thread.
        /// </summary>
        private async void UndoSelectedRows()
        {
            IsEnabled = false;
            var grid = GetCurrentGrid();
            if (grid.View.IsEditing)
            {
                grid.View.CancelRowEdit();
            }
            var waiter = this.grid.BeginLoading("Undoing");
            try
            {
                var rows = grid.SelectedItems.Cast<BusinessEntity>().ToList();
                grid.BeginDataUpdate();
                int currentIndex = 1;
                foreach (var row in rows)
                {
                    waiter.Content = $"Undoing {currentIndex++}/{rows.Count}";
                    if (row.IsNew)
                    {
                        (grid.ItemsSource as IList).Remove(row);
                        allItemsList.Remove(row);
                    }
                    else
                    {
                        await (Task.Run(() => row.Refresh()));
                    }
                }
            }
            catch (Exception x)
            {
                WpfHelpers.ProcessException(x);
            }
            finally
            {
                grid.EndDataUpdate();
                waiter.EndLoading();
                IsEnabled = true;
            }
        }

        /// <summary>
        /// Fills down. The current cell's value, or the active editor's value when one is open,
        /// goes to the focused row and every visible row below it where the field is visible and
        /// editable. Example: visible rows r1 to r5 with r3 focused sets r3, r4 and r5. Errors on
        /// single rows are ignored.
        /// </summary>
        private async void CopyFocusedValue(GridControl grid)
        {
            if (grid.CurrentColumn.ReadOnly == false)
            {
                var field = grid.CurrentColumn.FieldName;
                var rows = Enumerable.Range(0, grid.VisibleRowCount).Select(x => grid.GetRow(grid.GetRowHandleByVisibleIndex(x))).OfType<BusinessEntity>().SkipWhile(x => x != grid.CurrentItem).Where(x => Context.IsVisible(x, field) && !Context.IsReadOnly(x, field)).ToList();
                var value = grid.CurrentCellValue;
                if (grid.View.IsEditing)
                {
                    value = grid.View.ActiveEditor.EditValue;
                    grid.View.CancelRowEdit();
                }
                IsEnabled = false;
                var waiter = this.grid.BeginLoading("Copying");
                grid.BeginDataUpdate();
                int currentIndex = 1;
                foreach (var row in rows)
                {
                    waiter.Content = $"Copying {currentIndex++}/{rows.Count}";
                    try
                    {
                        await Task.Run(() =>
                        {
                            row.SetValueSilent(field, value);
                        });
                    }
                    catch
                    {
                    }
                }
                grid.EndDataUpdate();
                this.grid.EndLoading();
                IsEnabled = true;
            }
        }

        /// <summary>
        /// Only for plain editable columns with no special editor. It asks for an expression over
        /// all column fields plus CurrentRowIndex, then writes the result into every visible row
        /// where the field is visible and editable. CurrentRowIndex counts from 1, so
        /// "CurrentRowIndex * 10" gives 10, 20, 30. The first failing row stops the run, with the
        /// formula in the message.
        /// </summary>
        private async void EvalFocusedColumn(GridControl grid)
        {
            if (grid.CurrentColumn.ReadOnly == false && grid.CurrentColumn.EditSettings == null)
            {
                var edit = new ButtonEdit() { EditValue = "CurrentRowIndex" };
                var properties = grid.Columns.Select(x => new DataPropertyInfo(x.FieldName, (string)x.Header, x.FieldType, null)).ToList();
                properties.Insert(0, new DataPropertyInfo("CurrentRowIndex", "CurrentRowIndex", typeof(int), null));
                edit.Tag = new DataPropertyInfo("Expression", "Expression", grid.CurrentColumn.FieldType, properties);

                if (!AdvancedExpressionEditor.Edit(edit, true))
                {
                    return;
                }
                IsEnabled = false;
                var field = grid.CurrentColumn.FieldName;

                var rows = Enumerable.Range(0, grid.VisibleRowCount).Select(x => grid.GetRow(grid.GetRowHandleByVisibleIndex(x))).OfType<BusinessEntity>().Where(x => Context.IsVisible(x, field) && !Context.IsReadOnly(x, field)).ToList();
                if (grid.View.IsEditing)
                {
                    grid.View.CancelRowEdit();
                }
                var waiter = this.grid.BeginLoading("Evaluating");
                grid.BeginDataUpdate();
                int currentIndex = 1;
                string formula = (string)edit.EditValue;
                try
                {
                    foreach (var row in rows)
                    {
                        waiter.Content = $"Evaluating {currentIndex}/{rows.Count}";
                        try
                        {
                            await Task.Run(() =>
                            {
                                var dict = properties.ToDictionary(x => x.FieldName, x => row.GetValue<object>(x.FieldName), StringComparer.InvariantCultureIgnoreCase);
                                dict["CurrentRowIndex"] = currentIndex++;
                                var value = Context.Evaluator(formula, dict);
                                row.SetValueSilent(field, value);
                            });
                        }
                        catch (Exception x)
                        {
                            throw new Exception(string.Format("Error processing expression: '{0}'\r\n{1}", formula, x.Message));
                        }
                    }
                }
                catch (Exception x)
                {
                    WpfHelpers.ProcessException(x);
                }
                grid.EndDataUpdate();
                this.grid.EndLoading();
                IsEnabled = true;
            }
        }

        /// <summary>
        /// Creates the label that UpdateStatistics fills; before this call the row count is not
        /// shown.
        /// </summary>
        public void AddRowCountLabel()
        {
            rowCountLabel = AddStatusLabel("...");
        }

        private BarStaticItem AddStatusLabel(string caption)
        {
            EnsureStatusBar();
            var bsi = new BarStaticItem
            {
                Content = caption,
                Alignment = BarItemAlignment.Near
            };
            statusBar.Items.Add(bsi);
            return bsi;
        }

        /// <summary>
        /// Created on first use and placed in the auto-height second row of the root grid. All
        /// status-bar methods go through here.
        /// </summary>
        private void EnsureStatusBar()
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
        }

        public void AddBarSubItem(BarSubItem bsi)
        {
            EnsureStatusBar();
            bsi.Alignment = BarItemAlignment.Far;
            statusBar.Items.Add(bsi);
        }
        public void AddBarButtonItem(BarButtonItem bsi)
        {
            EnsureStatusBar();
            bsi.Alignment = BarItemAlignment.Far;
            statusBar.Items.Add(bsi);
        }

        /// <summary>
        /// Adds a button at the right of the status bar. A glyph that cannot be loaded is ignored
        /// and the button keeps its default display mode.
        /// </summary>
        private BarButtonItem AddButton(string caption, string imageId = null)
        {
            EnsureStatusBar();
            var bbi = new BarButtonItem
            {
                Content = caption,
                Alignment = BarItemAlignment.Far
            };
            if (imageId != null)
            {
                try
                {
                    bbi.Glyph = DXImageHelper.GetImageSource(imageId, DevExpress.Utils.Design.ImageSize.Size16x16);
                    bbi.BarItemDisplayMode = BarItemDisplayMode.ContentAndGlyph;
                }
                catch (Exception) { }
            }
            else
            {
                bbi.BarItemDisplayMode = BarItemDisplayMode.Content;
            }
            statusBar.Items.Add(bbi);
            return bbi;
        }

        /// <summary>
        /// The handler gets the control's DataContext. Its returned message is shown, and
        /// exceptions are shown rather than thrown.
        /// </summary>
        public BarButtonItem AddButton(string caption, Func<object, UserMessage> handler, string imageId = null)
        {
            BarButtonItem bbi = AddButton(caption, imageId);
            bbi.ItemClick += (s, e) =>
            {
                try
                {
                    WpfHelpers.ProcessMessage(handler(DataContext));
                }
                catch (Exception x)
                {
                    WpfHelpers.ProcessException(x);
                }
            };
            return bbi;
        }

        /// <summary>
        /// Same as the synchronous overload, but the message is shown once the handler's task
        /// finishes.
        /// </summary>
        public BarButtonItem AddButton(string caption, Func<object, Task<UserMessage>> handler, string imageId = null)
        {
            BarButtonItem bbi = AddButton(caption, imageId);
            bbi.ItemClick += async (s, e) =>
            {
                try
                {
                    WpfHelpers.ProcessMessage(await handler(DataContext));
                }
                catch (Exception x)
                {
                    WpfHelpers.ProcessException(x);
                }
            };
            return bbi;
        }

        /// <summary>
        /// Receives the dragged rows when a drop is accepted. The drop is marked handled, so
        /// subscribers update the lists themselves.
        /// </summary>
        public event Action<IList> HandleDrop;
    }

}
