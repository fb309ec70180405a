/*
 * Manages the tool list of an InfoMachine bound as DataContext. Typed add buttons create a tool of
 * the matching class, open ToolConfigurator modally for it with the machine's ExportType, and then
 * append it to the machine's Tools. The grid's edit action opens the same dialog for the selected
 * row. The hinge button is shown only when the bound machine reports SupportsHingeTool. Diameter
 * cells show a "not defined" text for zero and otherwise add the machine's unit name. infoMachine
 * is read from DataContext on every access, so each handler sees the current binding.
 */
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.Common.Entities.Tooling;

using DevExpress.Xpf.Grid;

using System;
using System.Windows;
using System.Windows.Controls;

using UI.Properties;
using UI.WindowControls.CNC.Mach;

namespace UI.WindowControls.CNC
{
    /// <summary>
    /// Interaction logic for ToolSettings.xaml
    /// </summary>
    public partial class ToolSettings : UserControl
    {
        /// <summary>
        /// Evaluated on each access, and it is null when DataContext is missing or is not an
        /// InfoMachine.
        /// </summary>
        private InfoMachine infoMachine => DataContext as InfoMachine;

        public ToolSettings()
        {
            InitializeComponent();
            // Hides the grid's built-in new button, because tools are added through the typed
            // buttons handled by add_Tool_click.
            this.GC_machine_tools.B_New_Button.Visibility = Visibility.Collapsed;
            this.GC_machine_tools.EditClick += new RoutedEventHandler(this.GC_machine_tools_EditClick);
        }

        private void GC_machine_tools_EditClick(object sender, RoutedEventArgs e)
        {
            // Nothing opens when no row is selected or the selected item is not a Tool.
            if (this.GC_machine_tools.GC_Grid.SelectedItem is Tool tool)
            {
                ToolConfigurator wnd = new(tool, this.infoMachine.ExportType);
                wnd.ShowDialog();
            }
        }

        private void add_Tool_click(object sender, RoutedEventArgs e)
        {
            // Compares sender by reference with each of the six add buttons and maps it to a
            // Tool.Types value. Any other sender is ignored.
            if (sender == this.Button_drill_tool)
            {
                this.addNewMachineTool(Sydevan.CAM.Common.Entities.Tooling.Tool.Types.Drill);
                return;
            }
            if (sender == this.Button_saw_tool)
            {
                this.addNewMachineTool(Sydevan.CAM.Common.Entities.Tooling.Tool.Types.Saw);
                return;
            }
            if (sender == this.Button_milling_tool)
            {
                this.addNewMachineTool(Sydevan.CAM.Common.Entities.Tooling.Tool.Types.Milling);
                return;
            }
            if (sender == this.Button_MultiDrill_tool)
            {
                this.addNewMachineTool(Sydevan.CAM.Common.Entities.Tooling.Tool.Types.MultiDrill);
                return;
            }
            if (sender == this.Button_milling_custom_tool)
            {
                this.addNewMachineTool(Sydevan.CAM.Common.Entities.Tooling.Tool.Types.CustomMilling);
                return;
            }
            if (sender == this.Button_Hinge_tool)
            {
                this.addNewMachineTool(Sydevan.CAM.Common.Entities.Tooling.Tool.Types.Hinge);
                return;
            }
        }

        private void addNewMachineTool(Sydevan.CAM.Common.Entities.Tooling.Tool.Types type)
        {
            // tool stays null for a type value with no case below, and the method then returns
            // without opening a dialog.
            Tool tool = null;
            switch (type)
            {
                case Sydevan.CAM.Common.Entities.Tooling.Tool.Types.Drill:
                    {
                        tool = new DrillTool();
                        break;
                    }
                case Sydevan.CAM.Common.Entities.Tooling.Tool.Types.Saw:
                    {
                        tool = new SawTool();
                        break;
                    }
                case Sydevan.CAM.Common.Entities.Tooling.Tool.Types.Milling:
                    {
                        tool = new MillingTool();
                        break;
                    }
                case Sydevan.CAM.Common.Entities.Tooling.Tool.Types.MultiDrill:
                    {
                        tool = new MultiDrillTool();
                        break;
                    }
                case Sydevan.CAM.Common.Entities.Tooling.Tool.Types.CustomMilling:
                    {
                        tool = new CustomMillingTool();
                        break;
                    }
                case Sydevan.CAM.Common.Entities.Tooling.Tool.Types.Hinge:
                    {
                        tool = new HingeTool();
                        break;
                    }
            }

            if (tool is null)
            {
                return;
            }

            var wnd = new ToolConfigurator(tool, this.infoMachine.ExportType);
            // The dialog's return value is not checked, so the next line adds the tool however the
            // window was closed.
            wnd.ShowDialog();
            // When the machine's Tools collection is null, the new tool is simply dropped.
            this.infoMachine.Tools?.Add(tool);
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Collapsed first so the button does not stay visible from an earlier machine when the
            // new context is null or lacks hinge support.
            this.Button_Hinge_tool.Visibility = Visibility.Collapsed;
            
            if(this.infoMachine == null)
                return;

            if (this.infoMachine?.SupportsHingeTool == true)
                this.Button_Hinge_tool.Visibility = Visibility.Visible;
        }

        private void GC_machine_tools_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            if (this.infoMachine == null)
                return;

            // Applies to every column whose field name contains "Diameter", so all such columns
            // get the same formatting.
            if (e.Column.FieldName?.Contains("Diameter") == true)
            {

                // Convert.ToDecimal turns null into 0, so both an empty value and 0 show the "not
                // defined" resource text. A non-numeric value would throw here.
                if (System.Convert.ToDecimal(e.Value) == 0)
                    e.DisplayText = Properties.Resources.UI_ToolSettings_DisplayText_NotDefined;
                else
                {
                    // For NA the grid's default text is kept; any other unit appends its
                    // lowercase name, so 12 in a unit named Mm shows as "12 mm".
                    if (this.infoMachine.Unit != Sydevan.CAM.Common.Entities.Unit.NA)
                        e.DisplayText = $"{e.Value} {infoMachine.Unit.ToString().ToLowerInvariant()}";
                }
            }
        }
    }
}
