/*
 * Lets the user edit edge bander templates stored as "*.EBJ" files in the template folder, with
 * the combo box CB_EdgeBanders listing the files the registry allows. Picking an edge bander fills
 * every grid and the settings editor from it. Selections then cascade: the group picks which steps
 * are shown, the step picks its macros, and the grouped variable picks its linked variables.
 * Toolbar actions arrive through EdgeBanderAction, and any change to the list goes through
 * Refresh. Static fields hold the current edge bander's filter objects and header names so that
 * the internal static getters can return them without a control instance.
 */
using Sydevan.CAM.CommonExport.Entities.EdgeBanders;
using DevExpress.Mvvm;
using DevExpress.Xpf.Accordion;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Dialogs;
using DevExpress.Xpf.Grid;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UI.Services;
using UI.Properties;
using System.Windows.Data;
using DevExpress.Xpf.Editors;
using Sydevan.CAM.Common.Interfaces;
using Sydevan.CAM.Common.Entities.Custom;
using DevExpress.XtraEditors;
using System.Windows.Media.Animation;
using Sydevan.CAM.Common;
using Sydevan.CAM.CommonExport.Entities.EntitySettings;
using Sydevan.CAM.Common.Entities.InputOpti;
using System.Windows.Controls.Primitives;
using Path = System.IO.Path;
using UI.windows;

namespace UI.WindowControls
{
    /// <summary>
    /// Interaction logic for EdgeBanderControl.xaml
    /// </summary>
    public partial class EdgeBanderControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Placed in the macros grid's button bar by the constructor; while checked, selecting a
        /// step adds a macro for each header mapping key that the step lacks.
        /// </summary>
        private CheckBox TB_autoComplete = new CheckBox()
        {
            IsThreeState= false,
            IsChecked= false,
            Content = UI.Properties.Resources.UI_EdgeBanderControl_CheckBox_AutocompleteHeaders,
            Padding = new Thickness(11,0,0,0)
        };

        /// <summary>
        /// Static, so it is shared by every instance of the control; set only when the combo
        /// selection changes, and read by TC_machine_SelectionChanged to rebuild the contexts.
        /// </summary>
        private static EdgeBanderInfo currentEdgebander;
        
        /// <summary>
        /// Both stay null until an edge bander has been selected; TC_machine_SelectionChanged
        /// recomputes them from the selected edge bander.
        /// </summary>
        private static object GroupedVariablesContext;
        private static object StepContext;
        
        /// <summary>
        /// Built once when the type is initialised and independent of the selected edge bander, so
        /// every instance returns the same three filter objects.
        /// </summary>
        private static object layoutFilterContext = ResultOptimizerLayout.toCustomObject<ResultOptimizerLayout>(true);
        private static object partFilterContext = ResultOptimizerLayout.toCustomObject<ResultOptimizerPart>(true);
        private static object operationFilterContext = ResultOptimizerLayout.toCustomObject<ResultOptimizerOperation>(true);

        /// <summary>
        /// Header mapping keys of the current edge bander; null until one is selected.
        /// </summary>
        private static List<string> Headers;

        public EdgeBanderControl()
        {
            // Must run first, because the named grids configured below are created here.
            InitializeComponent();
            CG_EB_Settings_Header.TV_content.AllowDragDrop = true;
            CG_EB_Groups.ButtonText = Properties.Resources.UI_EdgeBanderControl_ButtonText_AddNewPartStrategy;
            CG_EB_Groups.ShowExtendedEdit = true;
            CG_EB_Groups.EditClick += CG_EB_Groups_EditClick; ;

            CG_EB_Variables.ButtonText = Properties.Resources.UI_EdgeBanderControl_ButtonText_MapSelectOperation;
            CG_EB_Variables.ShowExtendedEdit = false;

            CG_EB_GroupedVariables.ButtonText = Properties.Resources.UI_EdgeBanderControl_ButtonText_Variable;
            CG_EB_GroupedVariables.ShowExtendedEdit = false;

            CG_EB_GroupedVariables_details.ButtonText = Properties.Resources.UI_EdgeBanderControl_ButtonText_LinkedVariables;
            CG_EB_GroupedVariables_details.ShowExtendedEdit = false;

            CG_EB_Steps.ButtonText = Properties.Resources.UI_EdgeBanderControl_ButtonText_AddNewRow;
            CG_EB_Steps.ShowExtendedEdit = false;

            PGCS_machine_settings.HideMainObject = true;

            CG_EB_Macros.ButtonText = Properties.Resources.UI_EdgeBanderControl_ButtonText_AddNewFieldMapping;
            CG_EB_Macros.ShowExtendedEdit = false;

            CG_Filter_Layout.ButtonText = Properties.Resources.UI_EdgeBanderControl_ButtonText_AddNewFilter;
            CG_Filter_Layout.ShowExtendedEdit = false;
            CG_Filter_Part.ButtonText = Properties.Resources.UI_EdgeBanderControl_ButtonText_AddNewFilter;
            CG_Filter_Part.ShowExtendedEdit = false;
            CG_Filter_Operation.ButtonText = Properties.Resources.UI_EdgeBanderControl_ButtonText_AddNewFilter;
            CG_Filter_Operation.ShowExtendedEdit = false;

            // Wires the selection chain: step to macros, group to steps, grouped variable to
            // linked variables.
            CG_EB_Steps.GC_Grid.SelectedItemChanged += Step_SelectionChanged;
            CG_EB_Steps.ShowExtendedEdit = true;
            CG_EB_Steps.EditClick += CG_EB_Steps_EditClick;

            CG_EB_Groups.GC_Grid.SelectedItemChanged += Group_SelectionChanged;
            CG_EB_GroupedVariables.GC_Grid.SelectedItemChanged += GroupVariable_SelectionChanged;

            CG_EB_Steps.TV_content.AllowDragDrop = true;

            CG_EB_Macros.AddButtons.Children.Add(TB_autoComplete);
        }

        private void CG_EB_Steps_EditClick(object sender, RoutedEventArgs e)
        {
            feedback_EditClick( CG_EB_Steps.GC_Grid.SelectedItem as IPropertyGridVisualizer);
        }

        private void CG_EB_Groups_EditClick(object sender, RoutedEventArgs e)
        {
            feedback_EditClick(CG_EB_Groups.GC_Grid.SelectedItem as IPropertyGridVisualizer);
        }

        /// <summary>
        /// Does nothing when no row is selected or the row is not an IPropertyGridVisualizer. The
        /// filter object is null when no edge bander is selected. ShowDialog blocks until the popup
        /// closes.
        /// </summary>
        private void feedback_EditClick(IPropertyGridVisualizer row)
        {
            if(row!=null) {
                var ob = (CB_EdgeBanders.SelectedItem as EdgeBanderInfo)?.EdgeBander?.GetFilterObject();
                var f = new PopUpEdgebanderStep(row, ob);
                f.ShowDialog();
            }
        }
        /// <summary>
        /// Returns null while the combo has no selection.
        /// </summary>
        private Sydevan.CAM.CommonExport.Entities.EdgeBanders.EdgeBander getCurrentEdgeBander()
        {
            if (CB_EdgeBanders.SelectedIndex < 0)
            {
                return null;
            }

            return (CB_EdgeBanders.SelectedItem as EdgeBanderInfo).EdgeBander;
        }

        /// <summary>
        /// For New, parameters[0] is taken as isSimple and parameters[1] as isAdvanced, both
        /// unboxed as Boolean. Actions without a case are ignored.
        /// </summary>
        public void EdgeBanderAction(ActionButtons actionButtons, params Object[] parameters)
        {
            EdgeBanderInfo currentBanderInfo = (CB_EdgeBanders.SelectedItem as EdgeBanderInfo);

            switch (actionButtons)
            {
                case ActionButtons.Save:
                    Save(currentBanderInfo);
                    break;
                case ActionButtons.Delete:
                    Delete(currentBanderInfo);
                    break;
                case ActionButtons.New:
                    NewEdgebander((Boolean)parameters[0], (Boolean)parameters[1]);
                    // Runs even when creation was refused or cancelled, so the list is reloaded
                    // and reset to its first entry in every case.
                    Refresh();
                    break;
                case ActionButtons.Load:
                    Refresh();
                    // Forces the Visibility binding of LP_EB_BuildingBlocks to read its source
                    // again after the reload.
                    BindingOperations.GetBindingExpressionBase(LP_EB_BuildingBlocks, VisibilityProperty)?.UpdateTarget();
                    break;
                case ActionButtons.Refresh:
                    Refresh();
                    break;
                case ActionButtons.None:
                case ActionButtons.SaveAs:
                case ActionButtons.SaveAll:
                case ActionButtons.SaveAllAs:
                case ActionButtons.Copy:
                case ActionButtons.edit:
                case ActionButtons.CanShutdown:
                case ActionButtons.GenerateComponents:
                default:
                    break;
            }
        }

        private void Delete(EdgeBanderInfo edgeBander)
        {
            // Items without a file path are ignored.
            if (String.IsNullOrEmpty(edgeBander?.Path))
            {
                return;
            }

            var currentBander = getCurrentEdgeBander();
            var result = LocalizationService.ShowOkCancel("Message_ConfirmDeleteEdgeBander", "Title_DeleteEdgeBander", 
                currentBander== null ? "No edgebander selected" : currentBander.Settings.Name);

            if (result == MessageBoxResult.OK)
            {
                // The file is deleted only after OK; Refresh below runs whatever the answer.
                File.Delete(edgeBander?.Path);
            }

            Refresh();
        }

        private void NewEdgebander(bool isSimple, bool isAdvanced)
        {
            // The cap comes from the registry for the requested kind (complex when !isSimple), and
            // the count only includes listed items of that kind. For example, a cap of 3 with 2
            // complex items listed leaves 1, so creation goes on; with 3 listed it is refused. If
            // ItemsSource is null, currentAmount is null, the lifted comparison is false, and the
            // check passes.
            var maxAmount = MainWindow.Registry.GetAmountEdgeBander(!isSimple);
            var currentAmount = CB_EdgeBanders.ItemsSource?.OfType<EdgeBanderInfo>().Count(x => x?.EdgeBander?.Settings?.Export?.IsComplex == !isSimple);
            if (maxAmount - currentAmount <= 0)
            {
                LocalizationService.ShowInfo("Message_NoMoreEdgeBandersAllowed", "Title_OutOfEdgeBanders", 
                    isSimple?"simple":"complex", maxAmount.ToString());
                return;
            }

            string name = null;
            // Asks again until the name is new, or the user gives an empty answer or cancels,
            // which ends the loop. The suggested default counts every saved file: with 2 files
            // saved, a simple edge bander is offered "EdgeBander_simple_2".
            while (String.IsNullOrEmpty(name))
            {
                name = XtraInputBox.Show(UI.Properties.Resources.UI_Dialog_InputBox_EnterName, 
                    UI.Properties.Resources.UI_Dialog_InputBox_UniqueNameEdgebander, $"EdgeBander_{(isSimple?"simple":"Complex")}_{GetSavedEdgebanders().Count():0}");
                if (string.IsNullOrEmpty(name))
                {
                    break;
                }
               
                // Compares against file names without extension, ignoring case, because the
                // template is saved as Name + ".EBJ".
                if(GetSavedEdgebanders().Any(f=>Path.GetFileNameWithoutExtension(f).Equals(name, StringComparison.OrdinalIgnoreCase)))
                {
                    LocalizationService.ShowError("Error_NameAlreadyUsed", "Title_OutOfEdgeBanders");
                    name = null;
                }
            }
            // An empty name here means the user gave up, so nothing is created.
            if (string.IsNullOrEmpty(name))
            {
                return;
            }
            // The new edge bander gets its kind and name, is written to disk under that name, and
            // then the list is reloaded so it shows up.
            var newEdgeBander = new Sydevan.CAM.CommonExport.Entities.EdgeBanders.EdgeBander();
            newEdgeBander.Settings.Export.IsComplex = !isSimple;
            newEdgeBander.Settings.Export.IsAdvanced = isAdvanced;
            newEdgeBander.Settings.Name = name;
            Save(newEdgeBander);
            Refresh();
        }

        private void Save(Sydevan.CAM.CommonExport.Entities.EdgeBanders.EdgeBander edgeBander)
        {
            if (edgeBander == null)
            {
                return;
            }
            // Writes to the template folder as Name + ".EBJ", the same pattern that
            // GetSavedEdgebanders searches.
            edgeBander.Save(Path.Combine(CustomSettings.Settings.TemplateFolder, edgeBander.Settings.Name + ".EBJ"));
        }

        private void Save(EdgeBanderInfo edgeBanderInfo)
        {
            if (edgeBanderInfo==null)
            {
                return;
            }
            // Saving is left to the info object, which holds the path the item was loaded from.
            edgeBanderInfo.Save();
        }

        private void Refresh()
        {
            // Wraps each file, groups the files by IsComplex and keeps no more of each group than
            // the registry allows. For example, 5 simple files with a cap of 3 leave the first 3
            // in GetFiles order. The result is a deferred LINQ query, so each time it is
            // enumerated, new EdgeBanderInfo objects are built.
            CB_EdgeBanders.ItemsSource = 
                GetSavedEdgebanders().Select(x=>new EdgeBanderInfo() { Path=x })
                .GroupBy(x=>x.EdgeBander.Settings.Export.IsComplex)
                .SelectMany(x=> x.Key? 
                    x.Take(MainWindow.Registry.GetAmountEdgeBander(true))
                    : 
                    x.Take(MainWindow.Registry.GetAmountEdgeBander(false)) ) ;
            CB_EdgeBanders.SelectedIndex = 0;
        }

        private string[] GetSavedEdgebanders()
        {
            // Directory.GetFiles throws if the template folder does not exist.
            return Directory.GetFiles(CustomSettings.Settings.TemplateFolder, "*.EBJ");
        }

        private void Step_SelectionChanged(object sender, SelectedItemChangedEventArgs e)
        {
            // When no step is selected, the macros grid is disabled rather than cleared.
            var macros = (CG_EB_Steps.GC_Grid.SelectedItem as Step)?.Macros;
            if(macros!=null)
            {
                CG_EB_Macros.IsEnabled = true;
                var selectedBander = CB_EdgeBanders.SelectedItem as EdgeBanderInfo;
                if (TB_autoComplete.IsChecked ?? false)
                {
                    // Changes the step's own macro list, so the added entries stay with the edge
                    // bander. For example, with keys A, B and C and an existing macro B, macros A
                    // and C are appended.
                    macros.AddRange(
                        selectedBander.EdgeBander
                        .Settings.HeaderMapping.Select(x => x.Key)
                        .Where(x => !macros.Any(m => m.Name?.Equals(x) ?? false))
                        .Select(nm=> new Macro() { Name=nm}));
                }

                CG_EB_Macros.GridContent = macros;
            }
            else
            {
                CG_EB_Macros.IsEnabled = false;
            }
        }
        private void Group_SelectionChanged(object sender, SelectedItemChangedEventArgs e)
        {
            // A null result, when no group is selected, empties the steps grid.
            CG_EB_Steps.GridContent = (CG_EB_Groups.GC_Grid.SelectedItem as Group)?.Steps;
        }

        private void GroupVariable_SelectionChanged(object sender, SelectedItemChangedEventArgs e)
        {
            CG_EB_GroupedVariables_details.GridContent = (CG_EB_GroupedVariables.GC_Grid.SelectedItem as GroupedVariable)?.LinkedVariables;
        }

        private void AC_machines_SelectedItemChanged(object sender, AccordionSelectedItemChangedEventArgs e)
        {
            // Mirrors the accordion choice into the combo, then calls the combo handler directly
            // so the grids are refilled from the chosen item.
            if(AC_EdgeBander.SelectedItem is EdgeBanderInfo)
            {
                CB_EdgeBanders.SelectedItem = AC_EdgeBander.SelectedItem;
                CB_EdgeBanders_SelectionChanged(null, null);
            }
        }

        private void CB_EdgeBanders_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            EdgeBanderInfo currentBanderInfo = (CB_EdgeBanders.SelectedItem as EdgeBanderInfo);
            
            // With no selection the grids keep showing the previous edge bander.
            if (currentBanderInfo != null)
            {
                CG_EB_Groups.GridContent = currentBanderInfo.EdgeBander.Groups;
                CG_EB_Variables.GridContent = currentBanderInfo.EdgeBander.Variables;
                CG_EB_GroupedVariables.GridContent = currentBanderInfo.EdgeBander.GroupedVariables;

                CG_EB_Settings_Header.GridContent = currentBanderInfo.EdgeBander.Settings.HeaderMapping;
                PGCS_machine_settings.input = currentBanderInfo.EdgeBander.Settings;

                CG_Filter_Layout.GridContent = currentBanderInfo.EdgeBander.LayoutFilters;
                CG_Filter_Part.GridContent = currentBanderInfo.EdgeBander.PartFilters;
                CG_Filter_Operation.GridContent = currentBanderInfo.EdgeBander.OperationFilter;

                CG_EB_BuildingBlocks.GridContent = currentBanderInfo.EdgeBander.BuildingBlocks;

                // Must be set before the call below, which builds the static contexts from it.
                currentEdgebander = currentBanderInfo;
                TC_machine_SelectionChanged(null, null);
            }
        }

        /// <summary>
        /// These getters return the static contexts, so callers need no reference to a control
        /// instance.
        /// </summary>
        internal static object GetLinkedVariableObject()
        {
            return GroupedVariablesContext;
        }
        internal static object GetContextStepTab()
        {
            return StepContext;
        }
        internal static object GetContextLayoutFilterTab()
        {
            return layoutFilterContext;
        }
        internal static object GetContextPartFilterTab()
        {
            return partFilterContext;
        }
        internal static object GetContextOperationFilterTab()
        {
            return operationFilterContext;
        }
        internal static List<string> GetAllHeaders()
        {
            return Headers;
        }

        private void TC_machine_SelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
        {
            // With no current edge bander, all three contexts become null. The variables filter
            // object must implement IDictionary<String, Object>, or the cast throws
            // InvalidCastException.
            StepContext = currentEdgebander?.EdgeBander?.GetFilterObject();
            Headers = currentEdgebander?.EdgeBander?.Settings.HeaderMapping.Select(x => x.Key).ToList();
            GroupedVariablesContext = (IDictionary<String, Object>)currentEdgebander?.EdgeBander?.Variables?.GetFilterObject();
        }
    }
}
