/*
 * Edits a copy of the application's custom settings in a themed window and reports the outcome
 * through public flags. The constructor keeps the passed settings in set, deep-copies them into
 * newSet and binds the property grid, variable grid, constant grid and counter grid to that copy,
 * so edits touch only newSet. Accept validates the copy and closes with success true only when
 * validation passes; Cancel closes with success false. The import buttons merge entries from a
 * JSON file into the copy by name, and the counter test queries a counter source built from the
 * edited configuration.
 */
using System;
using System.CodeDom;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.Converter;
using Sydevan.CAM.Utilities.Processing;
using DevExpress.Utils;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.PropertyGrid;
using Serilog;
using UI;
using UI.Properties;
using UI.Services;
using JsonSerializer = System.Text.Json.JsonSerializer;
using Path = System.IO.Path;
using Sydevan.CAM.Common.Entities.Custom;
using Sydevan.CAM.Licensing;

namespace UI
{
    public partial class changeSettings : ThemedWindow
    {
        public CustomSettings set { get; set; }
        /// <summary>
        /// Deep copy of set; the grids, imports and clear button in this window all change this
        /// object.
        /// </summary>
        public CustomSettings newSet { get; set; }
        /// <summary>
        /// Set true only by Accept_Click after validation passes; the constructor and Cancel set it
        /// false, and closing the window any other way leaves it false.
        /// </summary>
        public bool success { get; set; }
        /// <summary>
        /// true if the system is to be rebooted for changes to work.
        /// </summary>
        public bool reboot { get; set; }

        /// <summary>
        /// true if the layout is to be reset for changes to visual-changes to work
        /// </summary>
        public bool resetLayout { get; set; }
        public RoleBased.User.Role NewRole { get; set; }
        public changeSettings(CustomSettings sett)
        {
            InitializeComponent();
            success = false;
            reboot = false;
            set = sett;

            // model entitet duboko kopiran da bi se uvek sacuvale promene od strane korisnika
            newSet = sett.DeepCloneTyped();

            PGC.SelectedObject = newSet;
            // The variable grid shows the copy's ConstantDefinition collection itself, so edits in
            // the grid change newSet. Grouping is enabled for every column except the one named
            // Actions.
            CG_Vars.GridContent = newSet.ConstantDefinition;
            CG_Vars.ButtonText = Properties.Resources.UI_ChangeSettings_ButtonText_AddNewVariable;
            CG_Vars.ShowExtendedEdit = false;
            CG_Vars.TV_content.ShowGroupPanel = true;
            CG_Vars.TV_content.AllowGrouping = true;
            var variableColumns = CG_Vars.GC_Grid.Columns;
            variableColumns?.ForEach(x =>
            {
                if (x.Name != "Actions")
                {
                    x.AllowGrouping = DefaultBoolean.True;
                }
            });

            // The constant grid is set up only when the loaded application content supports saw;
            // otherwise its tab item is hidden and the grid collapsed, so ConstantValues is not
            // shown.
            if (MainWindow.Registry.Alx_Content.supportsSaw)
            {
                CG_Consts.GridContent = newSet.ConstantValues;
                CG_Consts.ButtonText = Properties.Resources.UI_ChangeSettings_ButtonText_AddNewConstant;
                CG_Consts.ShowExtendedEdit = false;
                CG_Consts.TV_content.ShowGroupPanel = true;
                CG_Consts.TV_content.AllowGrouping = true;
                var constantColumns = CG_Consts.GC_Grid.Columns;
                constantColumns?.ForEach(x =>
                {
                    if (x.Name != "Actions")
                    {
                        x.AllowGrouping = DefaultBoolean.True;
                    }
                });
            }
            else
            {
                TI_Saw.Visibility = Visibility.Hidden;
                CG_Consts.Visibility = Visibility.Collapsed;
            }
            
            // B_GlobalCounterTest_Click later reads this same CounterConfiguration object.
            PCG_GlobalCounter.SelectedObject = (newSet.CounterConfiguration);
        }
        #region Private
        private void Accept_Click(object sender, RoutedEventArgs e)
        {
            var missingSettings = ProcHelper.ValidateUserInput(newSet);
            // Only a null result accepts and closes the window; an empty list is treated as a
            // failure and shows an empty warning.
            if (missingSettings == null)
            {
                success = true;
                this.Close();
            }
            else
            {
                // The missing entries are joined one per line into a single warning, and the
                // window stays open so they can be filled in.
                LocalizationService.
                    ShowWarning(string.Join(Environment.NewLine, missingSettings), "Title_MissingSettings");

            }
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            success = false;
            reboot = false;
            this.Close();
        }
        private void ThemedWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.F1)
            {
                Registry.ShowHelp("CC-general_settings");
            }
        }
        private void PGC_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs the same validation as Accept once the property grid has loaded, but here an
            // empty list counts as nothing missing; the Help and Directory categories are expanded
            // only when at least one entry is reported.
            var missingSettings = ProcHelper.ValidateUserInput(newSet);
            if (missingSettings != null && missingSettings.Any())
            {
                PGC.Expand("<Help>");
                PGC.Expand("<Directory>");
            }
        }
        private void CG_Vars_Loaded(object sender, RoutedEventArgs e)
        {
            // A variable grid that needs a horizontal scrollbar once loaded makes the window
            // maximize to give the columns room; CG_Consts_Loaded does the same for the constant
            // grid.
            if (CG_Vars.TV_content.IsHorizontalScrollBarVisible)
            {
                this.WindowState = WindowState.Maximized;
            };
        }
        private void B_importVars_Click(object sender, RoutedEventArgs e)
        {
            string variableSetFilePath = UiHelper.GetFile("json files (*.json)|*.json|All files (*.*)|*.*",window: this);
            if (!string.IsNullOrEmpty(variableSetFilePath) && File.Exists(variableSetFilePath))
            {
                try
                {
                    // The whole file is read as a CustomSettings object, but only its
                    // ConstantDefinition list is used.
                    CustomSettings customSettings = JsonSerializer.Deserialize<CustomSettings>(File.ReadAllText(variableSetFilePath));
                    if (customSettings.ConstantDefinition == null || !customSettings.ConstantDefinition.Any())
                    {
                        Log.Warning($"No Devexpress variables found when importing from {variableSetFilePath}");
                    }
                    // An imported entry is added only when no existing entry has an equal,
                    // non-null Name, so existing entries win. Example: existing A and B, file
                    // holds B and C; the result is A, B, C with the original B kept.
                    customSettings.ConstantDefinition.Where(x => !newSet.ConstantDefinition.Any(y => y.Name?.Equals(x.Name) == true))
                        .ForEach(constant =>
                        {
                            newSet.ConstantDefinition.Add(constant);

                        });
                    CG_Vars.GridContent = newSet.ConstantDefinition;
                }
                catch (Exception exception)
                {
                    // Read, parse and merge errors are logged, and entries added before the
                    // failure stay in newSet.
                    Log.Error(exception, "Unable to add the variables to the settings");
                }
            }

            Focus();
        }
        private void CG_Consts_Loaded(object sender, RoutedEventArgs e)
        {
            if (CG_Consts.TV_content.IsHorizontalScrollBarVisible)
            {
                this.WindowState = WindowState.Maximized;
            };
        }
        private void B_importConsts_Click(object sender, RoutedEventArgs e)
        {
            string newSetFilePath = UiHelper.GetFile("json files (*.json)|*.json|All files (*.*)|*.*", window: this);
            if (!string.IsNullOrEmpty(newSetFilePath) && File.Exists(newSetFilePath))
            {
                try
                {
                    // The same import as B_importVars_Click, but it merges the file's
                    // ConstantValues into newSet.ConstantValues.
                    CustomSettings customSettings = JsonSerializer.Deserialize<CustomSettings>(File.ReadAllText(newSetFilePath));
                    if (customSettings.ConstantValues == null || !customSettings.ConstantValues.Any())
                    {
                        Log.Warning($"No Javascript variables found when importing from {newSetFilePath}");
                    }
                    customSettings.ConstantValues.Where(x => !newSet.ConstantValues.Any(y => y.Name?.Equals(x.Name) == true))
                        .ForEach(constant =>
                        {
                            newSet.ConstantValues.Add(constant);

                        });
                    CG_Consts.GridContent = newSet.ConstantValues;
                }
                catch (Exception exception)
                {
                    Log.Error(exception, "Unable to add the variables to the settings");
                }
            }

        }
        private void B_clearVars_Click(object sender, RoutedEventArgs e)
        {
            // After a Yes answer only the variable list of the copy is cleared; set and the
            // constant list keep their entries.
            if (MessageBoxResult.Yes == LocalizationService.ShowConfirm("Message_ConfirmDeleteAllVariables","Title_DeleteAll"))
                newSet.ConstantDefinition?.Clear();
        }
        private void B_GlobalCounterTest_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Uses the edited, not yet accepted counter configuration, so the settings can be
                // tried before Accept.
                var number = Sydevan.CAM.Common.GlobalCounter.CounterSourceFactory.CreateCounterSource(newSet.CounterConfiguration).GetNumber();

                Log.Information($"Retrieved number: {number}");
                LocalizationService.ShowInfo("Message_Success",number.ToString());
            }
            catch (Exception ex)
            {
                // Failures from building the source or fetching the number are shown with their
                // message instead of being thrown.
                LocalizationService.ShowError("Error_TestingConfig", ex.Message);
            }
        }
        #endregion

    }
}
