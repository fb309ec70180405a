/*
 * Edits one saw machine through data binding. The machine is held only as the control's
 * DataContext, so GetCurrent reads it back and SetCurrent swaps it, rebinding the view without
 * recreating the control.
 */
using Serilog;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;

namespace UI.WindowControls.SAW.SM
{
    public partial class SawMachineBuilder : UserControl
    {
        UI.infoFiles.Saw.InfoSawMachine infoSawMachine { get => DataContext as UI.infoFiles.Saw.InfoSawMachine; }

        public SawMachineBuilder(UI.infoFiles.Saw.InfoSawMachine context = null)
        {
            this.InitializeComponent();
            DataContext = context;
        }

        internal UI.infoFiles.Saw.InfoSawMachine GetCurrent()
        {
            return infoSawMachine;
        }

        internal void SetCurrent(UI.infoFiles.Saw.InfoSawMachine context)
        {
            DataContext = context;

        }
    }
}
