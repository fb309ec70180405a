/*
 * Saves, restores and resets the layouts of DevExpress dock managers and grids. A layout is
 * written to XML with SaveLayoutToStream, wrapped in a ConfigurationSetting keyed by the control's
 * Name (or a caller key) and persisted through ConfigurationSettings; restoring reads the stored
 * text back through a MemoryStream. InitializeLayoutManager and IntializeGridOptions attach
 * context-menu items that drive these save, restore and revert paths. Reverting a grid either
 * applies a built-in column arrangement chosen by its item type or name, through ResetGridLayout
 * and IsPathVisible, or loads a stored default setting. The public layout methods catch exceptions
 * and log them instead of throwing.
 */
using ASMS2.BL;
using ASMS2.BO;
using ASMS2.Common;
using ASMS2.DAL;
using static ASMS2.DAL.GridLayout;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Layout.Core;
using Sydevan.Asms2;
using Sydevan.Asms2.ItemLocation;
using Sydevan.Asms2.Localization;
using static Sydevan.Asms2.Product;
using Sydevan.Asms2.Reservations;
using static Sydevan.UI.MultiGridEditor;
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Mapping;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using DevExpress.Data;

namespace Sydevan.UI
{
    public static class UIConfigurationOptions
    {
        /// <summary>
        /// Decides whether a column is shown by default, from the path parsed out of its field
        /// name. The checks run in order and the first that matches decides: names in the hidden
        /// set lose, plain paths are shown, and lookup or referenced-set rules decide the rest.
        /// </summary>
        private static bool IsPathVisible(Asms2Property.Path path, HashSet<string> hidden)
        {
            // The set is built by ResetGridLayout with a case-insensitive comparer, so "id" also
            // hides a column named "Id".
            if (hidden.Contains(path.Name)) return false;
            if (path.Property == null && path.SubProperty == null) return true;
            // For example, "Color_Code" is hidden when either its property or sub-property has a
            // lookup table; without a lookup it falls through to the later checks.
            if (path.Name.EndsWith("_Code") || path.Name.EndsWith("_Label"))
            {
                if (path.Property?.LookupTable != null || path.SubProperty?.LookupTable != null)
                    return false;
            }
            // The property pattern only matches a non-null referenced set whose HasName is false,
            // so only its sub-property columns are visible.
            if (path.Property.ReferencedPropertySet is { HasName: false })
                return path.SubProperty != null; // Show composite type as a single column by default
            // A referenced set that does not allow custom values shows only the column for the
            // property itself, not its sub-property columns.
            if (path.Property.ReferencedPropertySet is { AllowCustomValues: false })
                return path.SubProperty == null; // Remove custom values by default
            // Anything left is visible when it has a lookup table, has no referenced set, or is a
            // sub-property column.
            return path.Property.LookupTable != null || path.Property.ReferencedPropertySet == null || path.SubProperty != null;
        }

        /// <summary>
        /// Reorders every column of the grid and sets its visibility, then turns off grouping and
        /// the panels so the grid starts from a plain table. Sort keys are applied in turn:
        /// position in the ordered list, then columns without a parsed path before those with one,
        /// then the property's SeqNb, then the sub-property's SeqNb. The view is cast to TableView,
        /// so it must be one.
        /// </summary>
        public static void ResetGridLayout(this GridControl grid, IEnumerable<string> hide, IEnumerable<string> ordered)
        {
            // Null arguments are treated as empty lists.
            var hidden = new HashSet<string>(hide ?? Enumerable.Empty<string>(), StringComparer.OrdinalIgnoreCase);
            var order = new List<string>(ordered ?? Enumerable.Empty<string>());
            // After reversing, earlier names get higher indexes, so negating IndexOf puts them
            // first. With ordered [Name, Type] the reversed list is [Type, Name]: Name gets key
            // -1, Type gets 0, and unlisted columns get -(-1) = 1 and sort after all listed ones.
            order.Reverse();
            foreach (var (visible, column, _, index) in grid.Columns
                .Select(x => (Column: x, FieldName: x.FieldName, CustomPath: Asms2Property.GetPath(x.FieldName)))
                .OrderBy(x => -order.IndexOf(x.FieldName))
                .ThenBy(x => x.CustomPath != null ? 1 : 0)
                .ThenBy(x => x.CustomPath.Property?.SeqNb)
                .ThenBy(x => x.CustomPath.SubProperty?.SeqNb)
                .Select((x, i) => (IsPathVisible(x.CustomPath, hidden), x.Column, x.FieldName, i))
                .ToList())
            {
                // The index comes from the sorted position, so hidden columns also take up a slot
                // in the sequence.
                column.VisibleIndex = index;
                column.Visible = visible;
            }
            (grid.View as TableView).ShowGroupPanel = false;
            (grid.View as TableView).HideSearchPanel();
            (grid.View as TableView).ShowAutoFilterRow = false;
            // Removing all groups together with the group panel leaves a flat list.
            grid.GroupCount = 0;
        }
        /// <summary>
        /// With saveOnly true, writes the current dock layout as a setting for the current user
        /// under the manager's Name. With false, reads that user's setting for the same name and
        /// applies it. Exceptions are logged and the layout is left as it was.
        /// </summary>
        private static void ApplyUISettings(DockLayoutManager dockMgr, bool saveOnly)
        {
            // A null manager is ignored.
            if (dockMgr == null) return;
            try
            {
                var name = dockMgr.Name;
                if (saveOnly)
                {
                    var stream = new MemoryStream();
                    dockMgr.SaveLayoutToStream(stream);
                    // The layout was just written, so the position is reset to the start for the
                    // reader to read it back in full.
                    stream.Position = 0;
                    var reader = new StreamReader(stream);
                    List<ConfigurationSetting> configs = new List<ConfigurationSetting>();
                    ConfigurationSetting configurationSetting = new ConfigurationSetting();
                    configurationSetting.UserName = ConfigManager.UserName;
                    // IsUISetting marks the record as a dock layout rather than a grid layout
                    // (compare IsGridSetting in ApplyGridLayout).
                    configurationSetting.IsUISetting = true;
                    configurationSetting.SettingName = name;
                    configurationSetting.Settings = reader.ReadToEnd();
                    configurationSetting.SettingFormat = "XML";

                    configs.Add(configurationSetting);
                    ConfigurationSettings.SaveConfigurationSettings(configs);
                }
                else
                {
                    var layout = ConfigurationSettings.GetLayoutSettings(name, ConfigManager.UserName);
                    // When there is no saved layout or it is blank, the current layout stays.
                    if (!string.IsNullOrWhiteSpace(layout))
                    {
                        var stream = new MemoryStream(Encoding.UTF8.GetBytes(layout));
                        dockMgr.RestoreLayoutFromStream(stream);
                    }
                }
            }
            catch(Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Applies the stored default layout that has the manager's Name; it is not tied to a user.
        /// Null managers and blank defaults leave the layout unchanged.
        /// </summary>
        private static void RevertToOriginalLayout(DockLayoutManager dockMgr)
        {
            if (dockMgr == null)
                return;
            try
            {
                var layout = ConfigurationSettings.GetDefaultConfigurationSettingForLayoutWithName(dockMgr.Name);
                if (!string.IsNullOrWhiteSpace(layout))
                {
                    var stream = new MemoryStream(Encoding.UTF8.GetBytes(layout));
                    dockMgr.RestoreLayoutFromStream(stream);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Adds save, restore and revert entries to the dock manager's context menu, then loads the
        /// starting layout.
        /// </summary>
        public static void InitializeLayoutManager(DockLayoutManager dockManager)
        {
            var menuSaveLayout = new BarButtonItem { Content = Languages.GetLocalizedString("saveUILayout", "") };
            menuSaveLayout.ItemClick += (s, e) =>
            {
                ApplyUISettings(dockManager, true);
            };


            var menuRestoreLayout = new BarButtonItem { Content = Languages.GetLocalizedString("restoreUILayout", "") };
            menuRestoreLayout.ItemClick += (s, e) =>
            {
                ApplyUISettings(dockManager, false);
            };

            var menuRevertOriginalLayout = new BarButtonItem { Content = Languages.GetLocalizedString("revertUIBack", "") };
            menuRevertOriginalLayout.ItemClick += (s, e) =>
            {
                RevertToOriginalLayout(dockManager);
            };

            dockManager.ContextMenuCustomizations.Add(menuSaveLayout);
            dockManager.ContextMenuCustomizations.Add(menuRestoreLayout);
            dockManager.ContextMenuCustomizations.Add(menuRevertOriginalLayout);

            // The default is applied first and the user's layout second, so a saved user layout
            // overrides the default, and the default remains when the user has none.
            RevertToOriginalLayout(dockManager);
            ApplyUISettings(dockManager, false);
        }

        /// <summary>
        /// Restore reads a saved grid layout; User saves it for the current user; All saves it with
        /// no user name set.
        /// </summary>
        public enum ApplyLayoutType
        {
            Restore,
            User,
            All
        }

        /// <summary>
        /// Saves or restores a grid layout according to type. key, when not blank, replaces
        /// grid.Name as the setting name, but grid.Name must still be non-blank.
        /// </summary>
        public static void ApplyGridLayout(GridControl grid, ApplyLayoutType type, string key = null)
        {
            if (grid == null)
                return;

            // The guard below also runs for Restore, so a grid with two columns sharing one Name,
            // or with no Name, is neither saved nor restored.
            try
            {
                // Do not save grid columns if duplicated names are used.
                if (grid.Columns
                    .GroupBy(x => x.Name)
                    .Where(x => x.Count() > 1)
                    .Select(x => x.Select(c => c.FieldName).ToList())
                    .ToList()
                    .Count > 0 || string.IsNullOrWhiteSpace(grid.Name))
                    return;

                var name = string.IsNullOrWhiteSpace(key)
                    ? grid.Name
                    : key;
                if (type != ApplyLayoutType.Restore)
                {
                    var stream = new MemoryStream();
                    grid.SaveLayoutToStream(stream);
                    stream.Position = 0;
                    var reader = new StreamReader(stream);
                    List<ConfigurationSetting> configs = new List<ConfigurationSetting>();
                    ConfigurationSetting configurationSetting = new ConfigurationSetting();
                    // For All, UserName stays unset, which is what separates a global layout from
                    // a per-user one.
                    if (type == ApplyLayoutType.User)
                        configurationSetting.UserName = ConfigManager.UserName;
                    configurationSetting.IsGridSetting = true;
                    configurationSetting.SettingName = name;

                    // Columns with an unbound expression are stored separately, because restoring
                    // needs them to exist before the XML is applied (see below).
                    var unboundColumns = grid.Columns
                        .Where(x => !string.IsNullOrWhiteSpace(x.UnboundExpression))
                        .Select(x => new UnboundColumn
                        {
                            Header = x.Header as string,
                            Name = x.Name,
                            Expression = x.UnboundExpression,
                            Type = (int)x.UnboundType,
                        })
                        .ToList();

                    // The XML is combined with the search-panel, filter-row and total-summary
                    // flags and the unbound columns; views that are not a TableView store false
                    // for the filter and summary flags.
                    configurationSetting.Settings = GridLayout.Stringify(reader.ReadToEnd(),
                        grid.View.ActualShowSearchPanel, (grid.View as TableView)?.ShowAutoFilterRow ?? false, (grid.View as TableView)?.ShowTotalSummary ?? false, unboundColumns);
                    configurationSetting.SettingFormat = "XML";

                    configs.Add(configurationSetting);

                    ConfigurationSettings.SaveConfigurationSettings(configs);
                }
                else
                {
                    // A null result means nothing is stored under this name, which leads to the
                    // original layout below.
                    var gridLayout = ConfigurationSettings.GetGridSettings(name);

                    if (gridLayout != null)
                    {
                        if (gridLayout.UnboundColumns != null)
                        {
                            // The unbound columns must exist before RestoreLayoutFromStream, so
                            // their layout entries can attach to them. If the columns are already
                            // on the grid, they are not added a second time.
                            foreach (var item in gridLayout.UnboundColumns)
                            {
                                if (grid.Columns.Any(c => c.Name == item.Name))
                                    continue;
                                // A recreated column uses its Name as its FieldName, is read-only,
                                // and keeps its expression editable in the expression editor.
                                GridColumn unboundColumn = new GridColumn();
                                unboundColumn.Header = item.Header;
                                unboundColumn.Name = item.Name;
                                unboundColumn.FieldName = item.Name;
                                unboundColumn.UnboundType = (UnboundColumnType)item.Type;
                                unboundColumn.ReadOnly = true;
                                unboundColumn.AllowUnboundExpressionEditor = true;
                                unboundColumn.UnboundExpression = item.Expression;
                                grid.Columns.Add(unboundColumn);
                            }
                        }

                        // The layout is applied only after the unbound columns exist.
                        var stream = new MemoryStream(Encoding.UTF8.GetBytes(gridLayout.Layout));
                        grid.RestoreLayoutFromStream(stream);
                        if (gridLayout.ShowSearch)
                        {
                            grid.View.ShowSearchPanel(true);
                            // Opening the search panel with an empty search string means no old
                            // query filters the rows.
                            grid.View.SearchString = "";
                        }
                        else
                        {
                            grid.View.HideSearchPanel();
                        }
                        if (grid.View is TableView)
                        {
                            (grid.View as TableView).ShowAutoFilterRow = gridLayout.ShowFilter;
                            (grid.View as TableView).ShowTotalSummary = gridLayout.ShowSummaries;
                        }
                    }
                    else
                    {
                        // With no saved layout, the grid falls back to its built-in or stored
                        // default arrangement.
                        RevertToOriginalLayout(grid);
                    }
                }
            }
            catch(Exception ex)
            {
                Logger.Error(ex);
            }
        }
        /// <summary>
        /// Resets a grid to its built-in layout. A reset interceptor in the grid's GridTag takes
        /// over completely; otherwise the first matching branch decides, by item type (ProjectView,
        /// ReservationView, ItemLocationView2) or grid name, and any other grid gets the stored
        /// default for its Name.
        /// </summary>
        public static void RevertToOriginalLayout(GridControl grid)
        {
            if (grid == null)
                return;
            try
            {
                var tag = grid.Tag as GridTag;
                tag?.ResetLayoutInterceptor?.Invoke(grid);
                // Once an interceptor has run, none of the built-in rules are applied.
                if (tag?.ResetLayoutInterceptor is not null)
                    return;

                if (grid.ItemsSource is IEnumerable<ProjectView>)
                {
                    grid.ResetGridLayout(
                        hide: new[] { nameof(ProjectView.Id) },
                        ordered: new[] {
                            nameof(ProjectView.Name),
                            nameof(ProjectView.Type),
                            nameof(ProjectView.ReservationDate),
                            nameof(ProjectView.CreatedAt),
                            nameof(ProjectView.UpdatedAt)
                        });
                }
                else if (grid.ItemsSource is IEnumerable<ReservationView>)
                {
                    // Reservation grids are split by name: this one lists projects for a product
                    // and totals quantities, and the other lists products.
                    if (grid.Name == "GridProduct_Reservations")
                    {
                        // CreatedAt and UpdatedAt are both hidden and listed in the order, so they
                        // get early positions but stay invisible, because the hidden set wins.
                        grid.ResetGridLayout(
                        hide: new[] {
                            nameof(ReservationView.Id),
                            nameof(ReservationView.ProjectId),
                            nameof(ReservationView.ProductType),
                            nameof(ReservationView.ProductTypeId),
                            nameof(ReservationView.CreatedAt),
                            nameof(ReservationView.UpdatedAt),
                            nameof(ReservationView.ProductId),
                            nameof(ReservationView.ProductName)
                        },
                        ordered: new[] {
                            nameof(ReservationView.ProjectName),
                            nameof(ReservationView.ProjectType),
                            nameof(ReservationView.Quantity),
                            nameof(ReservationView.UsedQuantity),
                            nameof(ReservationView.ReservationDate),
                            nameof(ReservationView.CreatedAt),
                            nameof(ReservationView.UpdatedAt),
                            nameof(ReservationView.Comment)
                           }
                        );
                        // Summaries are cleared before the two sums are added, so repeated reverts
                        // do not add them again.
                        grid.TotalSummary.Clear();
                        (grid.View as TableView).ShowTotalSummary = true;
                        grid.TotalSummary.Add(SummaryItemType.Sum, "Quantity");
                        grid.TotalSummary.Add(SummaryItemType.Sum, "UsedQuantity");
                    }
                    else
                    {
                        // This variant hides the project and date columns and puts the product
                        // columns first.
                        grid.ResetGridLayout(
                         hide: new[] {
                            nameof(ReservationView.Id),
                            nameof(ReservationView.ProjectId),
                            nameof(ReservationView.ProductType),
                            nameof(ReservationView.ProductTypeId),
                            nameof(ReservationView.ProjectType),
                            nameof(ReservationView.ReservationDate),
                            nameof(ReservationView.CreatedAt),
                            nameof(ReservationView.UpdatedAt),
                            nameof(ReservationView.Comment)
                         },
                         ordered: new[] {
                            nameof(ReservationView.ProductId),
                            nameof(ReservationView.ProductName),
                            nameof(ReservationView.Quantity),
                            nameof(ReservationView.UsedQuantity),
                        });
                    }
                }
                else if (grid.Name == "GridReservations")
                {
                    // Because this test comes after the ReservationView type test, it only runs
                    // for a grid named "GridReservations" whose ItemsSource is not an IEnumerable
                    // of ReservationView.
                    grid.ResetGridLayout(
                        hide: new[] {
                            nameof(ReservationView.Id),
                            nameof(ReservationView.ProjectId),
                            nameof(ReservationView.ProductType),
                            nameof(ReservationView.ProductTypeId),
                        },
                        ordered: new[] {
                            nameof(ReservationView.ProjectName),
                            nameof(ReservationView.ProductId),
                            nameof(ReservationView.ProductName),
                            nameof(ReservationView.Quantity),
                            nameof(ReservationView.UsedQuantity),
                            nameof(ReservationView.ProjectType),
                            nameof(ReservationView.ReservationDate),
                            nameof(ReservationView.CreatedAt),
                            nameof(ReservationView.UpdatedAt),
                            nameof(ReservationView.Comment)
                        }
                    );
                    // Grouping is applied after ResetGridLayout, which sets GroupCount to 0, so
                    // this grouping by project name is the only one left.
                    grid.GroupBy(nameof(ReservationView.ProjectName), false);
                    grid.ExpandAllGroups();
                }
                else if (grid.ItemsSource is IEnumerable<ItemLocationView2>)
                {
                    // Location rows are ordered by location, then parent, then quantity; the id
                    // columns and the product name are hidden.
                    grid.ResetGridLayout(
                            hide: new[] { nameof(ItemLocationView2.Id), nameof(ItemLocationView2.ProductId), nameof(ItemLocationView2.LocationId), nameof(ItemLocationView2.ProductName) },
                            ordered: new[] { nameof(ItemLocationView2.LocationName), nameof(ItemLocationView2.ParentName),nameof(ItemLocationView2.Quantity) }
                        );
                    // As in the reservation branch, summaries are cleared first so that only one
                    // Quantity sum exists.
                    grid.TotalSummary.Clear();
                    (grid.View as TableView).ShowTotalSummary = true;
                    grid.TotalSummary.Add(SummaryItemType.Sum, "Quantity");
                }
                else
                {
                    // Stored default for the grid's name. Unlike ApplyGridLayout, this path does
                    // not recreate unbound columns or set the summary flag. When no default
                    // exists, the grid is left as it is.
                    var gridLayout = ConfigurationSettings.GetDefaultConfigurationSettingForGridWithName(grid.Name);

                    if (gridLayout != null)
                    {
                        var stream = new MemoryStream(Encoding.UTF8.GetBytes(gridLayout.Layout));
                        grid.RestoreLayoutFromStream(stream);
                        if (gridLayout.ShowSearch)
                        {
                            grid.View.ShowSearchPanel(true);
                            grid.View.SearchString = "";
                        }
                        else
                        {
                            grid.View.HideSearchPanel();
                        }
                        if (grid.View is TableView)
                            (grid.View as TableView).ShowAutoFilterRow = gridLayout.ShowFilter;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
        /// <summary>
        /// Adds the filter-row toggle, then four column-menu entries: save for the current user,
        /// save globally, restore the saved layout, and revert to the original layout.
        /// </summary>
        public static void IntializeGridOptions(GridControl grid)
        {
            AddFilterRowToggle(grid);

            var menuSaveLayout = new BarButtonItem { Content = Languages.GetLocalizedString("saveGridLayout", "") };
            menuSaveLayout.ItemClick += (s, e) =>
            {
                ApplyGridLayout(grid, ApplyLayoutType.User);
            };

            grid.View.ColumnMenuCustomizations.Add(menuSaveLayout);
            // Only this entry passes a non-empty second argument to GetLocalizedString.
            var menuSaveGlobalLayout = new BarButtonItem { Content = Languages.GetLocalizedString("saveGlobalGridLayout", "Save as Global Grid Layout") };
            menuSaveGlobalLayout.ItemClick += (s, e) =>
            {
                ApplyGridLayout(grid, ApplyLayoutType.All);
            };

            grid.View.ColumnMenuCustomizations.Add(menuSaveGlobalLayout);

            var menuRestoreLayout = new BarButtonItem { Content = Languages.GetLocalizedString("restoreGridLayout", "") };
            menuRestoreLayout.ItemClick += (s, e) =>
            {
                ApplyGridLayout(grid, ApplyLayoutType.Restore);
            };

            grid.View.ColumnMenuCustomizations.Add(menuRestoreLayout);
            var menuRevertOriginalLayout = new BarButtonItem { Content = Languages.GetLocalizedString("revertBack", "") };
            menuRevertOriginalLayout.ItemClick += (s, e) =>
            {
                RevertToOriginalLayout(grid);
            };

            grid.View.ColumnMenuCustomizations.Add(menuRevertOriginalLayout);
        }
    }
}
