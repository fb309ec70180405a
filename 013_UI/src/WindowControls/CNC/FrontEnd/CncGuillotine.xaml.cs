using System.Windows.Controls;
using UI.windows;

namespace UI.WindowControls.CNC.FrontEnd
{
    /// <summary>
    /// Machine editor for PTP and nesting machines (InfoMachineGuillotine): one tab per part of the machine,
    /// each shown only when the machine supports it.
    /// </summary>
    public partial class CncGuillotine : UserControl, ICncMachineBuilder<InfoMachineGuillotine>
    {
        private InfoMachineGuillotine currentMachine => this.DataContext as InfoMachineGuillotine;

        public CncGuillotine()
        {
            InitializeComponent();
            this.PGCS_machine_settings.HideMainObject = true;
        }

        public CncGuillotine(InfoMachineGuillotine info) : this()
        {
            this.DataContext = info;
        }

        /// <summary>
        /// Rebinds every tab to the machine without creating a new control.
        /// </summary>
        public void SetCurrentMachine(InfoMachineGuillotine info)
        {
            this.DataContext = info;
        }

        public string GetExportType()
        {
            return this.currentMachine?.ExportType;
        }
    }
}
