/*
 * Hosts the saw machine list and a single detail editor, and carries out the toolbar actions for
 * them. Machines live in a static observable collection that every instance of the tab shares.
 * loadMachines refills that collection from storage, caps each export type at its licensed count
 * and reselects an entry by name. Selecting a row in OC_Machines creates the SawMachineBuilder the
 * first time; after that, a selection only swaps the machine the builder is bound to.
 * SawMachineAction is the entry point that sends save, delete, new, load, refresh and shutdown
 * requests to the private helpers.
 */
using Sydevan.CAM.Common;
using Sydevan.CAM.Converter;
using DevExpress.Xpf.Grid;
using Serilog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UI.customControls;
using UI.Services;
using UI.windows;
using UI.WindowControls.SAW.SM;

namespace UI.WindowControls.SAW
{
    /// <summary>
    /// Saw machine tab wrapper.
    /// </summary>
    public partial class SawMachineTab : UserControl
    {
        /// <summary>
        /// Static, so every SawMachineTab shares one list, and clearing it in loadMachines empties
        /// it for all of them.
        /// </summary>
        public static ObservableCollection<infoFiles.Saw.InfoSawMachine> InfoSawMachines { get; set; } =
            new ObservableCollection<infoFiles.Saw.InfoSawMachine>();

        /// <summary>
        /// Created lazily on the first selection and kept afterwards; later selections reuse it
        /// through SetCurrent.
        /// </summary>
        private SawMachineBuilder builder;

        public SawMachineTab()
        {
            InitializeComponent();
            this.OC_Machines.grid.SelectedItemChanged += Grid_SelectedItemChanged;
        }

        private void Grid_SelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
        {
            // Selection changes raised before the control is loaded are ignored, so the builder
            // appears only after a selection change that follows loading.
            if (IsLoaded)
            {
                if ((this.OC_Machines.SelectedItem as infoFiles.Saw.InfoSawMachine) is infoFiles.Saw.InfoSawMachine current)
                {
                    if (builder == null)
                    {
                        this.builder = new SawMachineBuilder(current);
                        this.G_Builder.Children.Add(this.builder);             
                    }
                    else
                        this.builder.SetCurrent(current);
                }
            }
        }

        internal void NewSawMachine(infoFiles.NewFileRequestSaw req)
        {
            addNewMachine(req.Type);
        }

        /// <summary>
        /// Dispatches a toolbar action. For New, data[1] is read as the export type when exactly
        /// two items are passed. For CanShutdown, data must hold a single CancelEventArgs.
        /// </summary>
        internal void SawMachineAction(ActionButtons action, object[] data = null)
        {
            switch (action)
            {
                case ActionButtons.Save:
                    var current = GetCurrentMachine();
                    if (current != null && current.Save())
                    {                       
                        Log.Information("Saved machine " + current.Name);
                        // Reload after a successful save so the list matches stored state,
                        // reselecting the saved machine by name.
                        loadMachines(GetCurrentMachine()?.Name);
                    }
                    else
                        Log.Error("Failed to save machine");
                    break;

                case ActionButtons.SaveAll:
                    saveAll();
                    break;

                case ActionButtons.Delete:
                    deleteMachine();
                    break;

                case ActionButtons.New:
                    if (data != null && data.Length == 2)
                        addNewMachine(data[1] as string);
                    else
                        addNewMachine();
                    break;

                case ActionButtons.Load:
                    // Loads only when the shared list is empty, so returning to an already filled
                    // tab keeps its contents; Refresh forces a reload.
                    if ((InfoSawMachines?.Any()).GetValueOrDefault() == false)
                        loadMachines();
                    break;

                case ActionButtons.CanShutdown:
                    if (!canShutdown())
                    {
                        // Without a single CancelEventArgs there is nothing to cancel, so the
                        // request is dropped.
                        if (data == null || data.Length != 1 || !(data[0] is System.ComponentModel.CancelEventArgs))
                            break;
                        (data[0] as System.ComponentModel.CancelEventArgs).Cancel = true;
                    }
                    break;

                case ActionButtons.Refresh:
                    loadMachines(GetCurrentMachine()?.Name);
                    break;
            }
        }

        internal infoFiles.Saw.InfoSawMachine GetCurrentMachine()
        {
            return OC_Machines?.SelectedItem as infoFiles.Saw.InfoSawMachine;
        }

        private void addNewMachine(string type = null)
        {
            // The limit is per export type: only existing machines whose ExportType equals the
            // requested type count toward it.
            var current = InfoSawMachines?.Where(x => x.ExportType?.Equals(type) ?? false).ToList();
            int licenseMaxAmount = (MainWindow.Registry).GetAmountSaw(type);

            // Example: the license allows 3 machines of a type and 3 already exist, so 3 <= 3 and
            // the warning replaces the dialog.
            if (licenseMaxAmount <= current?.Count)
            {
                LocalizationService.ShowWarning(
                    "Message_MissingLicense_MaxReached",
                    "Title_MissingLicense",
                    licenseMaxAmount, "machines", "machine");
                return;
            }

            // The new machine starts from the default machine for the type. It is saved and listed
            // only if the dialog reports valid input, and a failed save is reported as a bad file
            // name.
            var newMachine = new infoFiles.Saw.InfoSawMachine().WithMachine(Export.GetDefaultSawMachine(type));
            AddNewExportEntity w = new AddNewExportEntity(newMachine);
            w.ShowDialog();
            if (w.IsValid)
            {
                if (newMachine.Save())
                    InfoSawMachines.Add(newMachine);
                else
                    LocalizationService.ShowError(
                    "Error_InvalidFileName",
                    "Title_BadFileName");
            }
        }

        /// <summary>
        /// Rebuilds the shared list from storage. Example: 5 stored machines of type A with a
        /// licensed amount of 3 raise the no-access warning, and only the first 3 are listed. Types
        /// within their limit are listed in full.
        /// </summary>
        private void loadMachines(string toSelect = null)
        {
            // The name is captured before Clear because clearing the list drops the grid
            // selection.
            toSelect = toSelect ?? GetCurrentMachine()?.Name;
            InfoSawMachines.Clear();
            var machines = infoFiles.Saw.InfoSawMachine.getAllMachines();
            if (machines.Count > 0)
            {
                var groups = machines?.GroupBy(x => x.ExportType);
                foreach (var machine in groups)
                {
                    var amount = (MainWindow.Registry).GetAmountSaw(machine.Key);
                    if (amount < machine.Count())
                        LocalizationService.ShowWarning(
                            "Message_MissingLicense_NoAccess",
                            "Title_MissingLicense",
                           machine.Count(),"machine", machine.Key, amount);
                      
                    InfoSawMachines.AddRange(machine.Take(amount));
                }
                // Prefer the requested name, and fall back to the first machine when no name is
                // given or none matches.
                if (!String.IsNullOrEmpty(toSelect))
                    OC_Machines.SelectedItem = InfoSawMachines?.FirstOrDefault(x => x.Name.Equals(toSelect));
                if (OC_Machines.SelectedItem == null)
                    OC_Machines.SelectedItem = InfoSawMachines?.FirstOrDefault();
            }  

        }

        private bool canShutdown()
        {
            var current = GetCurrentMachine();
            return true;
        }

        private bool saveAll()
        {
            try
            {
                InfoSawMachines?.ToList()?.ForEach(x => x.Save());
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error in saw machine saveAll");
                return false;
            }
        }

        /// <summary>
        /// Asks for confirmation, deletes the stored machine, then removes it from the shared list,
        /// which also drops it from the grid.
        /// </summary>
        private void deleteMachine()
        {
            var current = GetCurrentMachine();
            if (current == null)
                return;
            if (LocalizationService.ShowOkCancel(
                "Message_ConfirmDelete",
                "Title_Delete",
                "machine", current.Name) == MessageBoxResult.OK)
            {
                    current.Delete();
                    InfoSawMachines.Remove(current);
            }
        }
        private void OpenHelp(object sender, RoutedEventArgs e)
        {
             UiHelper.GetHelp_Down(null, null);
        }
        private void CreateTemplate(object sender, RoutedEventArgs e)
        {
            SawMachineAction(ActionButtons.New);
        }
        private void OpenDir(object sender, RoutedEventArgs e)
        {
            MainWindow.ParentWindow.OpenNewTemplateFolder(null, null);
        }
    }
}
