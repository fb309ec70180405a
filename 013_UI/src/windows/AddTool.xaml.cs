/*
 * Shows a tool in a property grid whose Dependent value is the supplied format, and lets the user
 * edit it. For CustomMillingTool instances it also binds the lead-in and lead-out definitions to
 * two grids and shows their tabs. In both grids only the basic columns and Actions stay visible,
 * non-Actions columns get the ExpressionOperation cell template, and new rows are created as
 * LeadDraw objects. Accepting only closes the window, so the caller reads the edited object back
 * through Tool.
 */
using Sydevan.CAM.Common.Entities.Tooling;
using DevExpress.Xpf.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace UI.windows
{
    /// <summary>
    /// Lógica de interacción para AddTool.xaml
    /// </summary>
    public partial class AddTool : ThemedWindow    {        
        /// <summary>
        /// Column names matched against FieldName ignoring case; a match makes the column visible
        /// in both lead grids.
        /// </summary>
        private static List<string> BasicColumns { get; set; } = new List<string>() { "FUNCTNAME", "X", "Y", "Length", "Width", "Z1", "Z2", "Radius", "Dir" };

        /// <summary>
        /// Holds the same instance given to the property grid, so edits made in the grid are
        /// visible here after the window closes.
        /// </summary>
        public Tool Tool { get; set; }

        public AddTool(Tool tool, string format)
        {            
            Tool = tool;
            InitializeComponent();
            PGC_tool.Dependent = format;
            PGC_tool.SelectedObject = tool;
            if (tool is CustomMillingTool)
            {
                var customMillingTool = tool as CustomMillingTool;
                GC_LeadIn.DataContext = customMillingTool.LeadInDefinition;
                GC_LeadIn.GridContent = customMillingTool.LeadInDefinition;
                GC_LeadIn.ButtonText = Properties.Resources.UI_Tool_ButtonText_AddNewPartDraw;
                GC_LeadIn.GC_Grid.Columns.Where(x => x.FieldType != typeof(string)
                    && x.FieldName != "Actions").ToList().ForEach(x => x.Visible = false);
                // Final visibility rule: every column except Actions is hidden and given the
                // expression template, then re-shown if its name is basic. For example, "radius"
                // is hidden and then shown again because it matches "Radius", while a column named
                // "Depth" stays hidden. A column with a null FieldName matches nothing and stays
                // hidden. The Actions column keeps whatever visibility it already had.
                GC_LeadIn.GC_Grid.Columns.ToList().ForEach(x =>
                {
                    if (x.FieldName != "Actions")
                    {
                        x.CellTemplate = (DataTemplate)this.Resources["ExpressionOperation"];
                        x.Visible = false;

                    }

                    if (BasicColumns.Any(name => x.FieldName?.Equals(name, StringComparison.InvariantCultureIgnoreCase) ?? false))
                    {
                        x.Visible = true;
                    }
                });

                GC_LeadOut.DataContext = customMillingTool.LeadOutDefinition;
                GC_LeadOut.GridContent = customMillingTool.LeadOutDefinition;
                GC_LeadOut.ButtonText = Properties.Resources.UI_Tool_ButtonText_AddNewPartDraw;
                GC_LeadOut.GC_Grid.Columns.Where(x => x.FieldType != typeof(string)
                    && x.FieldName != "Actions").ToList().ForEach(x => x.Visible = false);
                GC_LeadOut.GC_Grid.Columns.ToList().ForEach(x =>
                {
                    if (x.FieldName != "Actions")
                    {
                        x.CellTemplate = (DataTemplate)this.Resources["ExpressionOperation"];
                        x.Visible = false;

                    }

                    if (BasicColumns.Any(name => x.FieldName?.Equals(name, StringComparison.InvariantCultureIgnoreCase) ?? false))
                    {
                        x.Visible = true;
                    }
                });

                // Both grids share one handler, so a row added in either grid starts as a
                // LeadDraw.
                GC_LeadOut.TV_content.AddingNewRow += TV_content_AddingNewRow;
                GC_LeadIn.TV_content.AddingNewRow += TV_content_AddingNewRow;

                Tab_customMilling_In.Visibility = Visibility.Visible;
                Tab_customMilling_Out.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Setting NewObject makes the grid insert this LeadDraw instead of building the row item
        /// itself.
        /// </summary>
        private void TV_content_AddingNewRow(object sender, System.ComponentModel.AddingNewEventArgs e)
        {
            e.NewObject = new LeadDraw();
        }

        private void acceptButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
