/*
 * Static helpers for the WPF front end. They run the save-as, open-file and folder dialogs, handle
 * the add, delete, duplicate and edit buttons in grid headers, and drive the decoding splash
 * screen. They also fill new production posts with default settings, resolve F1 help topics, and
 * look up display texts and icons for properties through reflection. The save-as methods take the
 * file name the user picks, without its extension, as the item's new name and then save the item.
 * Help lookup starts at the focused element and climbs its parents until a topic is found, and
 * falls back to the window's own topic. Five static concurrent caches hold the reflection lookups;
 * entries are added on first use and never removed. The splash screen must be shown before it is
 * updated and closed when decoding ends.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.Common.Interfaces;
using Sydevan.CAM.CommonExport.Entities;
using Sydevan.CAM.CommonExport.Entities.Dowels;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.Grouping;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.OnionSkins;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.Pockets;
using Sydevan.CAM.CommonExport.Entities.Saws;
using Sydevan.CAM.CommonExport.Entities.TrueShape;
using Sydevan.CAM.CommonExport.Entities.TrueShape.Post;
using Sydevan.CAM.CommonExport.Interfaces;
using Sydevan.CAM.Licensing;
using Sydevan.CAM.Utilities.Attributes;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Dialogs;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.LayoutControl;
using DevExpress.Xpf.PropertyGrid;
using Microsoft.WindowsAPICodePack.Dialogs;
using Serilog;
using UI.windows;
using ProductionPost = Sydevan.CAM.CommonExport.Entities.ProductionPosts.ProductionPost;

namespace UI
{
    public static class UiHelper
    {
        /// <summary>
        /// Returns at once on null, without showing a dialog. Only the file name of the chosen path
        /// is used: the directory picked in the dialog is dropped and the post is always saved
        /// under the template folder. For example, choosing "D:\x\Post A" renames the settings to
        /// "Post A" and saves there.
        /// </summary>
        internal static void SaveAs(InfoProductionPost item)
        {
            if (item == null)
                return;

            using (var sv = new DXSaveFileDialog())
            {
                sv.Filter = InfoProductionPost.GetFilterExtension();
                sv.FilterIndex = 0;
                sv.AddExtension = true;
                sv.FileName = item.ProductionStrategy.Settings.Name;
                // InitialDirectory points at the folder of the item's current file, so the dialog
                // opens next to it.
                sv.InitialDirectory = Path.GetDirectoryName(item.Path);

                if (sv.ShowDialog() == true)
                {
                    item.ProductionStrategy.Settings.Name = Path.GetFileNameWithoutExtension(sv.FileName);

                    item.ProductionStrategy.Save(Sydevan.CAM.Common.Entities.Custom.CustomSettings.Settings.TemplateFolder);
                }
            }
        }

        /// <summary>
        /// Returns false only for a null item. It returns true whether the user confirmed or
        /// cancelled, so callers cannot tell from the result whether anything was saved.
        /// </summary>
        internal static bool SaveAs(InfoMachine item)
        {
            if (item == null)
                return false;

            using (var sv = new DXSaveFileDialog())
            {
                sv.Filter = InfoMachine.GetFilterTemplate();
                sv.FilterIndex = 0;
                sv.AddExtension = true;
                sv.FileName = item.Name;
                sv.InitialDirectory = Path.GetDirectoryName(item.Path);

                // The machine saves to the template folder; the file name picked in the dialog,
                // without extension, becomes the machine name.
                if (sv.ShowDialog() == true)
                {
                    // Only the guillotine and true-shape machines take the new name; any other
                    // InfoMachine subtype is saved again under its old name.
                    if (item is InfoMachineGuillotine guillotine)
                        guillotine.machine.settings.Name = Path.GetFileNameWithoutExtension(sv.FileName);
                    else if (item is InfoMachineTrueShape trueShape)
                        trueShape.machine.Settings.GeneralSettings.Name = Path.GetFileNameWithoutExtension(sv.FileName);
                    item.Save();
                }
            }

            return true;
        }

        /// <summary>
        /// Follows the saw production post pattern further down, and shares the return rule of the
        /// machine overload above: false only for null.
        /// </summary>
        internal static bool SaveAs(infoFiles.Saw.InfoSawMachine item)
        {
            if (item == null)
                return false;

            using (var sv = new DXSaveFileDialog())
            {
                // The saw machine uses the same filter template as other machines, so one set of
                // extensions covers both.
                sv.Filter = InfoMachine.GetFilterTemplate();
                sv.FilterIndex = 0;
                sv.AddExtension = true;
                sv.FileName = item.Machine.GeneralSettings.MutualSawSettings.Name;
                sv.InitialDirectory = Path.GetDirectoryName(item.Path);

                // The saw machine saves to the template folder; the file name picked in the dialog,
                // without extension, becomes the machine name.
                if (sv.ShowDialog() == true)
                {
                    item.Machine.GeneralSettings.MutualSawSettings.Name = Path.GetFileNameWithoutExtension(sv.FileName);
                    item.Machine.Save(Sydevan.CAM.Common.Entities.Custom.CustomSettings.Settings.TemplateFolder);
                }
            }


            return true;
        }

        /// <summary>
        /// Same flow as the production post overload: the saw post takes the chosen file name as
        /// its shared saw settings name and is saved into the template folder.
        /// </summary>
        internal static void SaveAs(infoFiles.Saw.InfoSawProductionPost item)
        {
            if (item == null)
                return;

            using (var sv = new DXSaveFileDialog())
            {
                sv.Filter = InfoProductionPost.GetFilterExtension();
                sv.FilterIndex = 0;
                sv.AddExtension = true;
                sv.FileName = item.ProductionPost.GeneralSettings.MutualSawSettings.Name;
                sv.InitialDirectory = Path.GetDirectoryName(item.Path);

                if (sv.ShowDialog() == true)
                {
                    item.ProductionPost.GeneralSettings.MutualSawSettings.Name = Path.GetFileNameWithoutExtension(sv.FileName);

                    item.ProductionPost.Save(Sydevan.CAM.Common.Entities.Custom.CustomSettings.Settings.TemplateFolder);
                }
            }
        }

        /// <summary>
        /// Unlike the other overloads, this one keeps the full chosen path, directory included, as
        /// the template's location. When the template is null, the dialog opens with no filter. A
        /// cancel or a blank path leaves the item unchanged, but the method still returns true.
        /// </summary>
        internal static bool SaveAs(InfoTemplateFile item)
        {
            if (item == null)
                return false;

            var result = SaveFile(item.template?.GetFilter());

            if (result != null)
                if (string.IsNullOrWhiteSpace(result) == false)
                {
                    item.fullPath = result;
                    item.saveTemplate();
                }

            return true;
        }

        #region HeaderButtons

        /// <summary>
        ///     Add new row.
        /// </summary>
        /// <param name="sender">The sender source.</param>
        /// <param name="e">The event args.</param>
        internal static void AddNewRow_Click(object sender, RoutedEventArgs e)
        {
            // The button's DataContext decides the action. A TableView gets a new grid row and the
            // method returns, an ITreeList gets a new item, and any other context does nothing.
            if (sender != null && sender is SimpleButton && (sender as SimpleButton).DataContext != null)
            {
                if ((sender as SimpleButton).DataContext is TableView)
                {
                    var tb = (sender as SimpleButton).DataContext as TableView;
                    if (tb != null && tb != null)
                        tb.AddNewRow();
                    return;
                }

                if ((sender as SimpleButton).DataContext is ITreeList)
                {
                    (((sender as SimpleButton).DataContext as ITreeList)).AddNewItem();
                }
            }
        }

        /// <summary>
        ///     Deletes the focused row.
        /// </summary>
        /// <param name="sender">The sender source.</param>
        /// <param name="e">The event args.</param>
        internal static void DeleteRowInView(object sender, RoutedEventArgs e)
        {
            // Requires the sender to be a FrameworkElement whose DataContext is a ButtonInfo; the
            // view to act on is that ButtonInfo's own DataContext.
            var p = (sender as FrameworkElement).DataContext as DevExpress.Xpf.Editors.ButtonInfo;

            var s = p.DataContext;
            if (s == null) return;

            // Table views remove the focused row and tree list views remove the focused node. Any
            // other view type is left alone.
            if (s is TableView)
            {
                var view = s as TableView;
                view.DeleteRow(view.FocusedRowHandle);
                return;
            }

            if (s is TreeListView)
            {
                var view = s as TreeListView;
                view.DeleteNode(view.FocusedRowHandle);
                return;
            }
        }

        /// <summary>
        ///     duplicates the focused item and add it at the end of the collection.
        /// </summary>
        /// <param name="sender">The sender source.</param>
        /// <param name="e">The event args.</param>
        internal static void Duplicate_row_click(object sender, RoutedEventArgs e)
        {
            // The clone is added to the end of the bound list, whatever row is focused. Both steps
            // must succeed: the current item must implement ICloneable and ItemsSource must be a
            // non-generic IList.
            var p = (sender as FrameworkElement).DataContext as DevExpress.Xpf.Editors.ButtonInfo;

            var s = p.DataContext;
            // A null view context is ignored silently. A view that is not a TableView, or an item
            // that cannot be cloned or added, raises NotImplementedException naming the type.
            if (s != null)
            {
                var view = s as TableView;
                if (view != null)
                {
                    var cloneable = view.DataControl.CurrentItem as ICloneable;
                    if (cloneable != null)
                    {
                        var myIList = view.DataControl.ItemsSource as System.Collections.IList;

                        if (myIList != null)
                        {
                            myIList.Add(cloneable.Clone());
                            return;
                        }
                    }

                    throw new NotImplementedException("Cloning was not implemented for " +
                                                      (s as TableView).DataControl.CurrentItem.GetType().Name);
                }
                else
                    throw new NotImplementedException("Cloning was not implemented for " + s.GetType().Name);
            }
        }

        /// <summary>
        ///     Edits the focused row (raise the item details pop-up window).
        /// </summary>
        /// <param name="sender">The sender source.</param>
        /// <param name="e">The event args.</param>
        internal static void Edit_row_click(object sender, RoutedEventArgs e, object parentObject = null)
        {
            // The row comes from the DataContext of the ButtonInfo that holds the button; the
            // is-check also screens out a null ButtonInfo.
            if (sender != null && sender is Button && (sender as Button).DataContext != null)
            {
                var buttonInfo = (sender as FrameworkElement).DataContext as DevExpress.Xpf.Editors.ButtonInfo;
                var row = buttonInfo is DevExpress.Xpf.Editors.ButtonInfo ? buttonInfo.DataContext : null;

                if (row != null)
                {
                    // Rows that provide their own property grid open in SimplePropertyEditor; the
                    // row decides whether categories show, and parentObject is passed through
                    // unchanged. Any other row opens the generic ChangeDeepPropertiesItem window.
                    // Both windows are modal.
                    if (row is IPropertyGridVisualizer)
                    {
                        var visualizer = (IPropertyGridVisualizer)row;
                        new SimplePropertyEditor(visualizer, true, visualizer.ShowCategories(), parentObject).ShowDialog();
                        return;
                    }

                    var w = new ChangeDeepPropertiesItem(row);
                    w.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Returns an empty list on cancel, never null, so callers can loop over the result
        /// directly. Multiple selection is on.
        /// </summary>
        internal static List<string> GetFiles(string FileFilter = null)
        {
            var fileNames = new List<string>();
            if (FileFilter != null)
                FileFilter = System.Text.RegularExpressions.Regex.Replace(FileFilter, @"\(.*?\)", "");

            var openFileDialog = new CommonOpenFileDialog();

            if (!string.IsNullOrEmpty(FileFilter))
            {
                var filterPart = FileFilter.Split(new char[] { '|' });
                // Parts are read in pairs: the description sits at the even index and the pattern
                // at the odd one. Four parts give two filters; with three parts the third is
                // dropped.
                for (var i = 0; i < filterPart.Length / 2; i++)
                    openFileDialog.Filters.Add(new CommonFileDialogFilter(filterPart[2 * i], filterPart[2 * i + 1]));
            }

            openFileDialog.Multiselect = true;
            openFileDialog.IsFolderPicker = false;

            if (openFileDialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                fileNames = openFileDialog.FileNames.ToList();
            }

            return fileNames;
        }

        /// <summary>  
        ///     provides an open file dialog box
        /// </summary>  
        /// <param name="FileFilter">dialog box filter</param>  
        /// <returns> the selected file</returns>  
        public static string GetFile(string FileFilter = null, string startDir = null, Window window = null)
        {
            string fileName = null;

            var openFileDialog = new CommonOpenFileDialog();

            if (!string.IsNullOrEmpty(FileFilter))
            {
                var filterPart = FileFilter.Split(new char[] { '|' });
                for (var i = 0; i < filterPart.Length / 2; i++)
                    openFileDialog.Filters.Add(new CommonFileDialogFilter(filterPart[2 * i], filterPart[2 * i + 1]));
            }

            // A null startDir is passed through as it is, leaving the choice of start folder to
            // the dialog.
            openFileDialog.InitialDirectory = startDir;
            openFileDialog.IsFolderPicker = false;

            if (openFileDialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                fileName = openFileDialog.FileName;
            }

            window?.Focus();

            return fileName;
        }

        /// <summary>  
        ///     provides a save file dialog box
        /// </summary>  
        /// <param name="FileFilter">dialog box filter</param>  
        /// <returns> the selected file</returns>  
        public static string SaveFile(string FileFilter = null, Window window = null)
        {
            string fileName = null;

            using (var dlg = new DXSaveFileDialog { Filter = FileFilter })
            {
                if (dlg.ShowDialog() == true)
                    if (string.IsNullOrWhiteSpace(dlg.FileName) == false)
                        fileName = dlg.FileName;
            }

            // The active window is looked up even when a window is passed in; it is used only as
            // the fallback for focus.
            var activeWindow = Application.Current.Windows
                .OfType<Window>()
                .LastOrDefault(w => w.IsActive);

            window = window ?? activeWindow;
            window?.Focus();

            return fileName;
        }

        /// <summary>  
        ///     provides a folder picker dialog box
        /// </summary>  
        /// <param name="window">window to focus afterwards</param>  
        /// <param name="startDir">initial directory</param>  
        /// <returns>the path</returns>  
        public static string GetDirectory(Window window, string startDir = null)
        {
            // Returns the chosen folder's path, or null on cancel. When startDir is null, the
            // dialog starts in "C:\Users".
            string path = null;
            var openFileDialog = new CommonOpenFileDialog();
            openFileDialog.InitialDirectory = startDir ?? "C:\\Users";
            openFileDialog.IsFolderPicker = true;

            if (openFileDialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                // In folder-picker mode FileName holds the selected folder path.
                path = openFileDialog.FileName;
            }

            // Without an explicit window, focus goes back to the last active application window,
            // as in SaveFile.
            if (window == null)
                window = System.Windows.Application.Current.Windows
                    .OfType<Window>()
                    .LastOrDefault(w => w.IsActive);

            window?.Focus();

            return path;
        }

        internal static void loadProgressScreen()
        {
            Log.Debug("Load progress screen");
            // Shows the DecodeProgressBar splash. updateProcessScreen and closeProgressScreen act
            // on this same splash.
            DXSplashScreen.Show<DecodeProgressBar>();
        }

        internal static void closeProgressScreen()
        {
            Log.Debug("Closing progress screen");
            DXSplashScreen.Close();
        }

        /// <summary>
        /// progress is a fraction from 0 to 1. For example, 0.4567 sets the bar to 45.67 of 100 and
        /// the text to "Done 45.67 %" followed by the decoded file's name on a new line.
        /// </summary>
        internal static void updateProcessScreen(string fileName, double progress)
        {
            Log.Debug($"update progress screen to {progress} for filename: {fileName}");
            DXSplashScreen.Progress(progress * 100, 100);
            DXSplashScreen.SetState(
                $"Done {$"{Math.Round(progress * 100, 2)} %"}\nNow decoding: {Path.GetFileName(fileName)}");
        }

        #endregion

        /// <summary>
        /// Writes the defaults for a new post. Each list is replaced, not appended to, so any
        /// existing dowel or pocket settings are lost.
        /// </summary>
        internal static void Init(this ProductionPost post)
        {
            post.GroupingSorting.groupingRules = new GroupingRules(true);

            // One dowel file per edge, each enabled with tolerance 50 and written to its own
            // export column, CNCOut1 to CNCOut4. The rotation differs per edge.
            post.PreCalc.DowelSettings = new List<DowelFileSettings>()
            {
                new DowelFileSettings()
                {
                    Enable = true,
                    Name = "Dowels left",
                    Side = Side.LeftEdge,
                    Tolerance = 50,
                    FileName = "'_Left'",
                    FileNameSetting = DowelFileNameSetting.WithNamingConvention,
                    ExportFileColumn = "CNCOut1",
                    Rotation = RotationAngle.ninety,
                    Stop = DowelStopSetting.Gcode
                },
                new DowelFileSettings()
                {
                    Enable = true,
                    Name = "Dowels Right",
                    Side = Side.RightEdge,
                    Tolerance = 50,
                    FileName = "'_Right'",
                    FileNameSetting = DowelFileNameSetting.WithNamingConvention,
                    ExportFileColumn = "CNCOut2",
                    Rotation = RotationAngle.twoSeventy,
                    Stop = DowelStopSetting.Gcode
                },
                new DowelFileSettings()
                {
                    Enable = true,
                    Name = "Dowels Bottom",
                    Side = Side.BottomEdge,
                    Tolerance = 50,
                    FileName = "'_Bottom'",
                    FileNameSetting = DowelFileNameSetting.WithNamingConvention,
                    ExportFileColumn = "CNCOut3",
                    Rotation = RotationAngle.none,
                    Stop = DowelStopSetting.Gcode
                },
                new DowelFileSettings()
                {
                    Enable = true,
                    Name = "Dowels Top",
                    Side = Side.TopEdge,
                    Tolerance = 50,
                    FileName = "'_Top'",
                    FileNameSetting = DowelFileNameSetting.WithNamingConvention,
                    ExportFileColumn = "CNCOut4",
                    Rotation = RotationAngle.oneEighty,
                    Stop = DowelStopSetting.Gcode
                }
            };

            // Bracketed names are operation fields read by the expression engine; drill repetition
            // applies to operations whose SIDE value matches either listed value.
            post.PreCalc.DrillRepetition.Condition = "[operation.SIDE]==0 Or [operation.SIDE]==5";

            // One default pocket rule, taking tool and depth from each operation's TOOL and Z2
            // fields.
            post.PreCalc.castPockets.PartPockets = new List<PartPocket>()
            {
                new PartPocket()
                {
                    Tool = "[operation.TOOL]", Depth = "[operation.Z2]"
                }
            };

            // Nesting posts and point-to-point posts keep their onion-skin steps in different
            // properties, so only the one matching the post type is set.
            if (post.IsNesting())
                post.PreCalc.ThroughMaterialOperation.steps =
                    new Steps<OnionStepNesting>(enable: true, isRIsNew: true);
            else
                post.PreCalc.ThroughMaterialOperationPtp.steps =
                    new Steps<OnionStepPTP>(true, true);
        }

        /// <summary>
        /// True-shape counterpart of Init. Its pocket expressions use dotted member paths instead
        /// of bracketed fields. A post that is not nesting keeps its existing through-material
        /// settings.
        /// </summary>
        internal static void Init(this ProductionPostTrueShape post)
        {
            post.GroupingSorting.groupingRules = new GroupingRules(false);

            post.PreCalculation.PocketSettings.PartPockets = new List<PartPocket>()
            {
                new PartPocket()
                {
                    Tool = "operation.AsMillingBased.Tool", Depth = "operation.AsMillingBased.Depth"
                }
            };


            if (post.IsNesting())
                post.PreCalculation.ThroughMatOperationNesting.Steps =
                    new Steps<OnionStepNestingTS>(enable: true, isRIsNew: false);
        }

        /// <summary>
        /// Called with no key event, or on F1; any other key is ignored. Without a window, it uses
        /// the main window.
        /// </summary>
        public static void GetHelp_Down(KeyEventArgs e = null, Window window = null)
        {
            if (e == null || e.Key == Key.F1)
            {
                window = window ?? MainWindow.ParentWindow;
                var focusedControl = FocusManager.GetFocusedElement(window);
                // With nothing focused in the window, no help is shown.
                if (focusedControl != null)
                {
                    var relevantObject = GetRelevantHelpObject(focusedControl, window);
                    Log.Information("Get Key " + relevantObject);
                    try
                    {
                        Registry.ShowHelp(relevantObject);
                        // The key is marked handled only when help opened without an exception, so
                        // a failed F1 can still reach other handlers.
                        if (e != null)
                            e.Handled = true;
                    }
                    catch (ArgumentNullException ex)
                    {
                        // ShowHelp raising ArgumentNullException is turned into an error message
                        // box that shows the exception text.
                        ThemedMessageBox.Show(Properties.Resources.UI_Dialog_MessageBox_EmailError, ex.Message,
                            MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Nothing happens when no property value is selected. The value's own topic is tried
        /// first, then the selected object's. With no topic found, ShowHelp gets null.
        /// </summary>
        public static void RunHelp(PropertyGridControl pgc)
        {
            var value = pgc.SelectedPropertyValue;
            if (value != null)
            {
                var topic = GetTopic(value) ?? GetTopic(pgc.SelectedObject);
                if (!string.IsNullOrEmpty(topic))
                    Registry.ShowHelp(topic);
                else
                    Registry.ShowHelp(null);
            }
        }

        /// <summary>
        /// Same order as the property grid version: the selected item's topic first, then the
        /// grid's DataContext, then null.
        /// </summary>
        public static void RunHelp(GridControl control)
        {
            var topic = GetTopic(control.SelectedItem) ?? GetTopic(control.DataContext);
            if (!string.IsNullOrEmpty(topic))
                Registry.ShowHelp(topic);
            else
                Registry.ShowHelp(null);
        }

        private static string GetTopic(object obj)
        {
            return XwikiTagAttribute.GetTag(obj);
        }

        /// <summary>
        /// Topic search, stopping at the first hit: the element's Tag text, then a topic on its
        /// DataContext, then property grid row details, then the same search repeated on its
        /// parent. When no parent is left, the window's topic is used.
        /// </summary>
        private static string GetRelevantHelpObject(object focusedControl, Window window)
        {
            if (focusedControl is FrameworkElement &&
                !string.IsNullOrEmpty((focusedControl as FrameworkElement).Tag?.ToString()))
            {
                return (focusedControl as FrameworkElement).Tag?.ToString();
            }

            // Reflection is used because the focused element arrives as object and may not be a
            // FrameworkElement.
            var dataContextPropertyInfo = focusedControl.GetType().GetProperty(nameof(FrameworkElement.DataContext));
            if (dataContextPropertyInfo != null)
            {
                var dataContext = dataContextPropertyInfo.GetValue(focusedControl);
                if (dataContext != null)
                {
                    var topic = GetTopic(dataContext);
                    if (!string.IsNullOrEmpty(topic))
                        return topic;
                }

                // For a property grid row, three sources are tried in turn: the row's value, the
                // property on the parent object that the row shows, and the parent object itself.
                if (dataContext is DevExpress.Xpf.PropertyGrid.RowData)
                {
                    var rowData = dataContext as DevExpress.Xpf.PropertyGrid.RowData;
                    var topic = GetTopic(rowData.Value);
                    if (!string.IsNullOrEmpty(topic))
                        return topic;

                    // The property is found only when FullPath is a plain member name of the
                    // parent value's type; otherwise GetProperty returns null and this step is
                    // skipped.
                    var x = rowData.Parent?.Value?.GetType()?.GetProperty(rowData.FullPath);
                    if (x != null)
                    {
                        topic = XwikiTagAttribute.GetTag(x);
                        if (!string.IsNullOrEmpty(topic))
                            return topic;
                    }

                    topic = GetTopic(rowData.Parent?.Value);
                    if (!string.IsNullOrEmpty(topic))
                        return topic;
                }
            }

            // Takes the first property called Parent or VisualParent, whichever reflection lists
            // first. Scanning the list also avoids the AmbiguousMatchException that GetProperty
            // throws when a derived type redeclares the name.
            var parentPropertyInfo = focusedControl.GetType().GetProperties().FirstOrDefault(x =>
                x.Name?.Equals(nameof(FrameworkElement.Parent)) == true ||
                x.Name?.Equals("VisualParent") == true);

            if (parentPropertyInfo != null)
            {
                var parent = parentPropertyInfo.GetValue(focusedControl);
                // Recursion climbs one level per call and stops once the parent is null or the
                // element has no such property.
                if (parent != null)
                    return GetRelevantHelpObject(parent, window);
            }

            return GetTopic(window);
        }

        #region

        /// <summary>
        /// Per-property results of getImage, getCategory, getName and getDescription; getMainName
        /// caches per type. The concurrent dictionaries let several threads read and fill them.
        /// GetOrAdd may run a factory more than once in a race, but only one value is kept.
        /// </summary>
        internal static ConcurrentDictionary<PropertyInfo, string> cachedIcons =
            new ConcurrentDictionary<PropertyInfo, string>();

        internal static ConcurrentDictionary<PropertyInfo, string> cachedCategories =
            new ConcurrentDictionary<PropertyInfo, string>();

        private static ConcurrentDictionary<Type, string> cachedMainNames = new ConcurrentDictionary<Type, string>();

        internal static ConcurrentDictionary<PropertyInfo, string> cachedNames =
            new ConcurrentDictionary<PropertyInfo, string>();

        internal static ConcurrentDictionary<PropertyInfo, string> cachedToolTips =
            new ConcurrentDictionary<PropertyInfo, string>();

        /// <summary>
        /// Flips IsCollapsed only when the sender is a Grid bound to a LayoutGroup; any other
        /// sender is ignored.
        /// </summary>
        public static void ToggleLayoutGroup(object sender)
        {
            if (sender is Grid)
            {
                var dc = (sender as Grid).DataContext;
                if (dc is LayoutGroup) (dc as LayoutGroup).IsCollapsed = !(dc as LayoutGroup).IsCollapsed;
            }
        }

        /// <summary>
        ///     Opens the file and focus it.
        /// </summary>
        /// <param name="path"></param>
        internal static void OpenFileInDir(string path)
        {
            // Explorer opens the containing folder with the file selected. The quotes keep paths
            // with spaces intact. A missing file does nothing.
            if (File.Exists(path))
            {
                var argument = "/select, \"" + path + "\"";
                System.Diagnostics.Process.Start("explorer.exe", argument);
            }
        }

        /// <summary>
        /// Display name of a property. When DisplayAttribute has a ResourceType, its Name is used
        /// as a resource key: for example, Name="Tol" with an entry "Tol"="Tolerance" gives
        /// "Tolerance". A missing entry gives "Tol", and no attribute gives the property name. The
        /// text is cached on first call, so a later culture change does not update it.
        /// </summary>
        internal static string getName(this PropertyInfo info)
        {
            return cachedNames.GetOrAdd(info, a =>
            {
                string name = a.Name;
                var attr = a.GetCustomAttribute<DisplayAttribute>();

                if (attr != null)
                {
                    name = attr.Name ?? name;
                    if (attr.ResourceType != null)
                    {
                        var display = new System.ComponentModel.ComponentResourceManager(attr.ResourceType);

                        if (string.IsNullOrEmpty(display.GetString(attr.Name)) == false)
                            return display.GetString(attr.Name);
                    }
                }

                return name;
            });
        }

        /// <summary>
        /// Tooltip text of a property. Description is used only as a resource key and only when
        /// ResourceType is set. A description without a resource, or a key with no entry, falls
        /// back to the display name or the property name.
        /// </summary>
        internal static string getDescription(this PropertyInfo info)
        {
            return cachedToolTips.GetOrAdd(info, a =>
            {
                string name = a.Name;
                var attr = a.GetCustomAttribute<DisplayAttribute>();

                if (attr != null)
                {
                    name = attr.Name ?? name;
                    if (attr.ResourceType != null)
                    {
                        var display = new System.ComponentModel.ComponentResourceManager(attr.ResourceType);

                        if (string.IsNullOrEmpty(attr.Description) == false)
                        {
                            var s = display.GetString(attr.Description);
                            if (string.IsNullOrEmpty(s) == false)
                                return s;
                        }
                    }
                }

                return name;
            });
        }

        /// <summary>
        /// Type-level display name, looked up through resources the same way as getName. It
        /// defaults to "General" when the type has no DisplayAttribute.
        /// </summary>
        internal static string getMainName(this Type type)
        {
            return cachedMainNames.GetOrAdd(type, info =>
            {
                string name = "General";
                var attr = type.GetCustomAttribute<DisplayAttribute>();

                if (attr != null)
                {
                    name = attr.Name ?? name;
                    if (attr.ResourceType != null)
                    {
                        var display = new System.ComponentModel.ComponentResourceManager(attr.ResourceType);

                        if (string.IsNullOrEmpty(display.GetString(attr.Name)) == false)
                            return display.GetString(attr.Name);
                    }
                }

                return name;
            });
        }


        /// <summary>
        /// Category from CategoryAttribute, or "General" when there is none; no resource lookup is
        /// done here.
        /// </summary>
        internal static string getCategory(this PropertyInfo info)
        {
            return cachedCategories.GetOrAdd(info, a =>
            {
                string name = "General";
                var attr = a.GetCustomAttribute<CategoryAttribute>();

                if (attr != null)
                    name = attr.Category ?? name;

                return name;
            });
        }

        internal static string getImage(this PropertyInfo info)
        {
            // The default icon depends on the property type's namespace: any namespace containing
            // "SAW" in any letter case gets the saw image, as in ...Entities.Saws. All others get
            // the CNC image. An IconAttribute with a non-null Path overrides the default.
            return cachedIcons.GetOrAdd(info, a =>
            {
                string image =
                    a.PropertyType?.Namespace?.ToUpper()?.Contains("SAW") == true
                        ? @"/CAMCENTER;component/images/Saw.png"
                        : @"/CAMCENTER;component/images/CNC.png";

                var attr = a.GetCustomAttribute<IconAttribute>();

                if (attr != null)
                    image = attr.Path ?? image;

                return image;
            });
        }

        #endregion
    }
}
