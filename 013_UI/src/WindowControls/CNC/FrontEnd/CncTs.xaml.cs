using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Sydevan.CAM.CommonExport.Entities;
using Sydevan.CAM.CommonExport.Entities.TrueShape;
using UI.customControls;
using UI.windows;

namespace UI.WindowControls.CNC.FrontEnd
{
    /// <summary>
    /// Interaction logic for CncTs.xaml
    /// </summary>
    public partial class CncTs : UserControl, ICncMachineBuilder<InfoMachineTrueShape>
    {

        /// <summary>
        /// Always get the current machine from this property.
        /// </summary>
        private InfoMachineTrueShape currentMachine => this.DataContext as InfoMachineTrueShape;
        /// <summary>
        /// Setting HideMainObject after InitializeComponent is required because the splitter only
        /// exists once the XAML is loaded.
        /// </summary>
        public CncTs()
        {
            InitializeComponent();
            this.PGCS_machine_settings.HideMainObject = true;
        }

        public CncTs(InfoMachineTrueShape info):this()
        {
            this.DataContext = info;
        }
        /// <summary>
        /// Changes the context of this UI to the machine
        /// The machine should have been loaded before
        /// </summary>
        /// <param name="info"></param>
        public void SetCurrentMachine(InfoMachineTrueShape info)
        {
            // Replacing the DataContext rebinds every tab to the new machine without creating a
            // new control.
            this.DataContext = info;
        }
        /// <summary>
        /// Returns CurrentMachine.ExportType, for handlers
        /// </summary>
        /// <returns></returns>
        public string GetExportType()
        {
            // Null when no true-shape machine is set.
            return this.currentMachine?.ExportType;
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
