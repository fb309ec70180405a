/*
 * Hosts the import template list (OC_ImportTemplates) next to an ImportTemplate editor placed in
 * G_Builder. ImportAction receives the outer toolbar commands and routes them to the private save,
 * delete, create, refresh, shutdown-check and component-generation methods. All of these work on
 * the shared static InfoTemplateFile.AllImportTemplates list. Refresh reloads that list, drops
 * templates whose type is not licensed, and then selects one. A selection change in the grid
 * creates the editor on first use and points it at the chosen template. An empty selection removes
 * the editor and shows the empty-list message again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UI.windows;
using UI.customControls;
using System.Windows.Controls.Primitives;
using Sydevan.CAM.Common.Entities.Custom;
using Sydevan.CAM.Converter;
using Sydevan.CAM.OPTIMIZER.STKX;
using Sydevan.CAM.SDK;
using DevExpress.Xpf.Core;
using Serilog;
using UI.WindowControls.Import;
using Sydevan;
using UI.Services;
using Sydevan.CAM.CommonImport;

namespace UI.WindowControls
{
    public partial class ImportTab : UserControl
    {
        #region Public
        /// <summary>
        /// Subscribes to grid selection changes so the editor always follows the selected template.
        /// </summary>
        public ImportTab()
        {
            InitializeComponent();
            OC_ImportTemplates.grid.SelectedItemChanged += Grid_SelectedItemChanged;
        }

        public void ImportAction(ActionButtons action, object[] parameters = null)
        {
            switch (action)
            {
                case ActionButtons.Save:
                    InfoTemplateFile selectedFile = GetSelectedFile();
                    Save(selectedFile);
                    // Selects the saved template again so the editor keeps showing it.
                    SetCurrent(selectedFile);
                    break;
                case ActionButtons.SaveAs:
                    SaveAs(GetSelectedFile());
                    break;
                case ActionButtons.SaveAll:
                    SaveAll();
                    break;
                case ActionButtons.Delete:
                    DeleteTemplate(GetSelectedFile());
                    break;
                case ActionButtons.New:
                    if (NewFile() is string file)
                    {
                        SetCurrent(file);
                    }
                    break;
                case ActionButtons.Load:
                    // Only the first Load reloads the template list. Later Load calls do nothing,
                    // and the Refresh action is what reloads again.
                    if (!isInitialized)
                    {
                        isInitialized = true;
                        Refresh();
                    }
                    break;
                case ActionButtons.CanShutdown:
                    if (!CanShutdown())
                    {
                        // The veto is reported only when exactly one parameter is passed and it is
                        // a CancelEventArgs. Any other shape ignores the result of CanShutdown.
                        if (parameters != null)
                        {
                            if (parameters.Length == 1)
                            {
                                if (parameters[0] is CancelEventArgs)
                                {
                                    var arg = parameters[0] as CancelEventArgs;
                                    arg.Cancel = true;
                                }
                            }
                        }
                    }
                    break;
                case ActionButtons.Refresh:

                    // Passes the current path so the same template is selected again after the
                    // reload. If that template is gone, SetCurrent falls back to the first one.
                    Refresh(GetSelectedFile()?.fullPath);
                    break;
                case ActionButtons.GenerateComponents:
                    GenerateComponents();
                    break;
                default:
                    break;
            }

        }
        internal InfoTemplateFile GetSelectedFile()
        {
            // Null when nothing is selected or when the selected item is not an InfoTemplateFile.
            return OC_ImportTemplates.SelectedItem as InfoTemplateFile;
        }
        #endregion

        #region EventHandlers

        private void Grid_SelectedItemChanged(object sender, DevExpress.Xpf.Grid.SelectedItemChangedEventArgs e)
        {
            // Selection changes are ignored until the control is loaded.
            if (IsLoaded)
            {
                if ((OC_ImportTemplates.SelectedItem as InfoTemplateFile) is InfoTemplateFile item)
                {
                    // The editor is created only once and reused for later selections through
                    // SetCurrent.
                    if (builder == null)
                    {
                        builder = new ImportTemplate(item);
                        TL_EmptyTemplates.Visibility = Visibility.Collapsed;
                        G_Builder.Children.Add(builder);
                    }
                    builder?.SetCurrent(item);
                }
                else
                {
                    ResetView();
                }
            }
        }

        private void themedWindow_Drop(object sender, System.Windows.DragEventArgs e)
        {
            if (e.Data.GetDataPresent(System.Windows.Forms.DataFormats.FileDrop))
            {
                string[] dropfiles = (string[])e.Data.GetData(System.Windows.Forms.DataFormats.FileDrop);
                if (dropfiles != null && dropfiles.Length > 0)
                {
                    // Only dropped files whose extension matches the editor's template Type,
                    // ignoring case, are imported. Path.GetExtension includes the leading dot, so
                    // Type must be in the same form to match. Without an editor the drop is
                    // ignored.
                    builder?.ImportFiles(dropfiles?.Where(x => Path.GetExtension(x)?.Equals(builder?.GetInfoTemplateFile().Type, StringComparison.InvariantCultureIgnoreCase) == true)?.ToList());
                }
            }
        }

        #endregion


        #region Commands
        private void Save(InfoTemplateFile selectedFile)
        {
            if (selectedFile == null)
            {
                return;
            }
            // changeStatusRules runs before saveTemplate on every save. A null template is
            // ignored.
            selectedFile.changeStatusRules();
            selectedFile.saveTemplate();
        }
        private void SaveAs(InfoTemplateFile item)
        {
            UiHelper.SaveAs(item);
        }
        private void SaveAll()
        {
            // Saves every template in the list, not only the dirty ones. It works on a ToList copy
            // of the list.
            InfoTemplateFile.AllImportTemplates?.ToList().ForEach(x => Save(x));
        }
        private void DeleteTemplate(InfoTemplateFile infoTemplateFile)
        {
            // Only an OK answer in the confirmation, which shows the template name, deletes the
            // file.
            if (LocalizationService.ShowOkCancel("Message_ConfirmDeleteTemplate", "Title_DeleteTemplate", infoTemplateFile?.Name) == MessageBoxResult.OK)
            {
                infoTemplateFile?.Delete();
            }
        }
        private string NewFile()
        {
            // Creating templates needs the BASIC license. Without it the method returns null and
            // ImportAction selects nothing.
            if (!MainWindow.Registry.isAllowed(Sydevan.CAM.Licensing.licType.BASIC))
            {
                return null;
            }
            InfoTemplateFile newInfoTemplateFile = new InfoTemplateFile();
            AddNewExportEntity addNewImportEntity = new AddNewExportEntity(newInfoTemplateFile);
            addNewImportEntity.ShowDialog();
            if (addNewImportEntity.IsValid)
            {
                if (newInfoTemplateFile.Save())
                {
                    Refresh();
                }
                else
                {
                    LocalizationService.ShowError("Error_InvalidFileName", "Title_BadFileName");
                }
                // The path is returned even when saving failed. SetCurrent then finds no matching
                // template and selects the first one instead.
                return newInfoTemplateFile.fullPath;
            }
            return null;
        }

        private void GenerateComponents()
        {
            // A null component folder is checked as an empty string, which does not exist, so the
            // error shows "Empty".
            if (!Directory.Exists(CustomSettings.Settings.comFolder ?? string.Empty))
            {
                LocalizationService.ShowError("Error_InvalidComponentDirectory", "Title_Components", CustomSettings.Settings.comFolder ?? "Empty");
                return;
            }
            InfoTemplateFile infoTemplateFile = GetSelectedFile();
            if (infoTemplateFile == null)
            {
                return;
            }
            string selectedExtension = null;
            // Only an ICompTemplate provides a component extension. Otherwise selectedExtension
            // stays null, the final Where clause matches no file, and the summary reports zero
            // files.
            if (infoTemplateFile.template is ICompTemplate template)
            {
                selectedExtension = template.GetComponentFilter();
            }
            else
            {
                Log.Error("Template " + infoTemplateFile.template.Header.type + " does not support components");
            }
            compontSelection displayComponent = new compontSelection(selectedExtension);
            displayComponent.ShowDialog();
            if (displayComponent.success)
            {
                // The pattern is split on '|' and each trimmed filter runs its own GetFiles
                // search, so "*.a|*.b" searches twice. The results are then filtered again by the
                // template's extension. The query is deferred, so each Count() call and the
                // foreach run the directory search again.
                var componentFiles = displayComponent.pattern.Split('|').SelectMany(filter => Directory.GetFiles(displayComponent.folderPath, filter.Trim(), displayComponent.CheckSubDir ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)).Where(x => Path.GetExtension(x).Equals(selectedExtension, StringComparison.InvariantCultureIgnoreCase));
                int errors = 0;
                double started = 0;
                UiHelper.loadProgressScreen();
                foreach (string item in componentFiles)
                {
                    // The progress fraction is taken before the increment. For 4 files the screen
                    // shows 0, 0.25, 0.5 and 0.75.
                    UiHelper.updateProcessScreen(Path.GetFileName(item), started / componentFiles.Count());
                    started++;
                    try
                    {
                        // Each component is built from the selected template file and saved into
                        // the component folder. The saved file keeps the source name and takes the
                        // extension reported by the result.
                        var import = ImportComponents.GenerateComponent<STKXfile>(item, Path.GetFileNameWithoutExtension(item), GetSelectedFile().fullPath, MainWindow.Registry);
                        import.Save(Path.Combine(CustomSettings.Settings.comFolder, Path.GetFileNameWithoutExtension(item) + "." + import.GetFileExtension()));
                    }
                    catch (Exception e)
                    {
                        // The progress screen is closed before the error dialog and reopened after
                        // it, and the loop then continues with the next file.
                        UiHelper.closeProgressScreen();
                        errors++;
                        Log.Error(e, "There was an error for component file " + Path.GetFileName(item) + " : " + (e.InnerException == null ? e.Message : e.InnerException.Message));
                        LocalizationService.ShowError("Error_ComponentGeneration", "Title_Alert", Path.GetFileName(item), e.InnerException?.Message ?? e.Message);
                        UiHelper.loadProgressScreen();
                    }
                }
                UiHelper.closeProgressScreen();
                // The success count is the total minus the failures, so 10 files with 2 failures
                // report 8 and 2.
                LocalizationService.ShowInfo("Message_ComponentsGenerated", "Title_Info", componentFiles.Count() - errors, errors);
            }
        }

        #endregion

        #region Private
        /// <summary>
        /// Null whenever no template is shown. It is created in Grid_SelectedItemChanged and
        /// removed in ResetView.
        /// </summary>
        internal ImportTemplate builder;
        /// <summary>
        /// Guards the Load action so the first reload happens only once.
        /// </summary>
        bool isInitialized = false;

        /// <summary>
        /// Returns false only when the user cancels. Each unsaved template is asked about in
        /// turn, and Yes saves that one before moving on to the next.
        /// </summary>
        private bool CanShutdown()
        {
            // Any answer other than Yes, No or Cancel returns true at once and skips the remaining
            // unsaved templates.
            var forgotSave = InfoTemplateFile.AllImportTemplates?.Where(x => x.IsDirty)?.ToList();
            if (forgotSave != null && forgotSave.Any())
            {
                foreach (InfoTemplateFile templateFile in forgotSave)
                {
                    switch (LocalizationService.ShowConfirmWithCancel("Message_ForgotToSave", "Title_ForgotToSave", "template"))
                    {
                        case MessageBoxResult.Yes:
                            Save(templateFile);
                            break;
                        case MessageBoxResult.No:
                            break;
                        case MessageBoxResult.Cancel:
                            return false;
                        default:
                            return true;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Reloads the shared list and then removes every template whose Type is not allowed at the
        /// BASIC level. If the Registry is null, every template counts as not allowed. The warning
        /// groups the removed templates by type, each group as the type, a ';' and the members on
        /// separate lines. For example, two templates of type X give "X;" followed by their two
        /// names.
        /// </summary>
        private void Refresh(string templateFile = null)
        {
            InfoTemplateFile.Refresh();
            var illegalTemplates = InfoTemplateFile.AllImportTemplates.Where(x => !(MainWindow.Registry?.isAllowed(x.Type, Sydevan.CAM.Licensing.licType.BASIC) ?? false))?.ToList();
            if (illegalTemplates != null && illegalTemplates.Any())
            {
                string errorInputs = Environment.NewLine + string.Join(Environment.NewLine, illegalTemplates.GroupBy(x => x.Type).Select(g => (g.Key + ";" + string.Join(Environment.NewLine, g))));
                LocalizationService.ShowWarning("Message_IllegalTemplatesRemoved", "Title_IllegalTemplates", errorInputs);
                illegalTemplates?.ForEach(x => InfoTemplateFile.AllImportTemplates.Remove(x));
            }
            // Selects a template only when some remain. Otherwise the editor is removed and the
            // empty-list message is shown.
            if (InfoTemplateFile.AllImportTemplates?.Any() == true)
            {
                SetCurrent(templateFile);
            }
            else
            {
                ResetView();
            }
        }
        private void SetCurrent(string templateFile)
        {
            // Matches the full path with a case-sensitive comparison. A null or unknown path gives
            // null, which the overload below turns into the first template.
            SetCurrent(InfoTemplateFile.AllImportTemplates.FirstOrDefault(x => x.fullPath?.Equals(templateFile) ?? false));
        }
        private void SetCurrent(InfoTemplateFile templateFile)
        {
            // A null argument falls back to the first template. An empty list leaves the selection
            // null, which resets the view through the selection handler.
            OC_ImportTemplates.SelectedItem = templateFile ?? InfoTemplateFile.AllImportTemplates.FirstOrDefault();
        }
        private void ResetView()
        {
            // Removes the editor from the layout and clears the reference, so the next selection
            // creates a new one.
            if (builder != null)
            {
                G_Builder.Children.Remove(builder);
                builder = null;
            }
            TL_EmptyTemplates.Visibility = Visibility.Visible;
        }

        private void OpenHelp(object sender, RoutedEventArgs e)
        {
            UiHelper.GetHelp_Down(null, null);
        }
        private void CreateTemplate(object sender, RoutedEventArgs e)
        {
            // Goes through ImportAction so the new template is also selected.
            ImportAction(ActionButtons.New);
        }
        private void OpenDir(object sender, RoutedEventArgs e)
        {
            MainWindow.ParentWindow.OpenNewTemplateFolder(null, null);
        }
        #endregion
    }
}
