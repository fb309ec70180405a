/*
 * Dialog that edits a tool bound through its DataContext, and hides the lead-in and lead-out tabs
 * unless the tool is a CustomMillingTool.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using UI.customControls;
using Sydevan.CAM.Common.Entities.Tooling;

namespace UI.WindowControls.CNC.Mach
{
    /// <summary>
    /// Interaction logic for ToolConfigurator.xaml
    /// </summary>
    public partial class ToolConfigurator : ThemedWindow
    {
        public ToolConfigurator(Tool tool = null,string format = null)
        {
            this.DataContext = tool;
           
            this.InitializeComponent();
            this.PGC_tool.Dependent = format;

            // A null tool also fails this test, so both tabs are hidden when no tool is given.
            if (tool is not CustomMillingTool)
            {
                this.tab_Leadin.Visibility = Visibility.Collapsed;
                this.tab_Leadout.Visibility = Visibility.Collapsed;
            }
        }

        private void acceptButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
