/*
 * Hosts the machine list and an editor panel for the selected machine, and carries out the save,
 * delete, load, refresh and shutdown-check actions passed to MachineAction. Changing the selection
 * either hands the machine to the current builder or, if the builder refuses it, replaces the
 * builder with a new one in G_Builder. Loading trims each export type's machines to the count the
 * licence registry allows, then reselects the previous machine, a given name, or the first one.
 * Adding a machine checks the licence count, fills in defaults and shows AddNewExportEntity, then
 * saves and reloads only when the dialog reports valid input.
 */
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.Common.Extensions;
using Sydevan.CAM.CommonExport.Entities.EntitySettings;
using Sydevan.CAM.CommonExport.Entities.Machines;
using Sydevan.CAM.CommonExport.Entities.TrueShape;
using Sydevan.CAM.Converter;
using Serilog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UI.infoFiles;
using UI.Services;
using UI.customControls;
using UI.WindowControls.CNC.FrontEnd;
using UI.windows;
using static UI.MainWindow;


namespace UI.WindowControls
{
	/// <summary>
	/// Interaction logic for MachineTab.xaml
	/// </summary>
	public partial class MachineTab : UserControl
	{
		/// <summary>
		/// Editor for the selected machine; it is null while no editor is shown, so the first
		/// selection always builds one.
		/// </summary>
		ICncMachineBuilder builder;
		internal InfoMachine SelectedMachine { get => OC_Machines.SelectedItem as InfoMachine; }


		/// <summary>
		/// Set by the first Load, so the list's DataContext is switched to the shared machine
		/// collection only once.
		/// </summary>
		bool isInitialized;
		public MachineTab()
		{
			InitializeComponent();
			// Placeholder collection until the first Load action binds the list to
			// InfoMachine.GetAllMachines().
			OC_Machines.DataContext = new ObservableCollection<InfoMachine>();
			OC_Machines.grid.SelectedItemChanged += Grid_SelectedItemChanged;
		}

		private void Grid_SelectedItemChanged(object sender, DevExpress.Xpf.Grid.SelectedItemChangedEventArgs e)
		{
			if (SelectedMachine != null)
			{
				// With no builder the null-conditional yields null and ?? true forces a rebuild;
				// otherwise a rebuild happens only when TrySetValue returns false.
				if (!builder?.TrySetValue(SelectedMachine) ?? true)
				{
					// The old editor is removed before the new one is added, so G_Builder holds at
					// most one builder.
					ResetView();
					builder = CncMachineBuilderExtension.Init(SelectedMachine);
					G_Builder.Children.Add(builder as UIElement);
				}
			}
			else ResetView();
		}

		private void DockLayoutManager_DockItemStartDocking_1(object sender, DevExpress.Xpf.Docking.Base.ItemCancelEventArgs e)
		{
			// Cancelling every docking start keeps the panels where the layout puts them.
			e.Cancel = true;
		}
		internal void NewMachineAction(NewFileRequestCnc request)
		{
			addNewMachine(request);
		}
		internal InfoMachine GetCurrentInfoMachine()
		{
			return OC_Machines.SelectedItem as InfoMachine;
		}


		private void refresh(string name)
		{
			// InfoMachine.Refresh runs before loadMachines so the reload reads the refreshed
			// collection; name is only used when nothing is currently selected.
			InfoMachine.Refresh();
			loadMachines(name);
		}
		private void loadMachines(string toSelect = null)
		{
			ObservableCollection<InfoMachine> result = InfoMachine.GetAllMachines();

			if (result.Count > 0)
			{
				List<IGrouping<string, InfoMachine>> grouping = result?
						.GroupBy(x => x.ExportType)?
						.ToList();

				foreach (var item in grouping)
				{
					if (item.Any())
					{
						// Example: three machines of one export type with two allowed; the warning
						// reports 3 against 2, and Skip(2) removes the third from the shared
						// collection, leaving the first two listed.
						int allowedCNC = MainWindow.Registry.GetAmountCNC(item.Key);
						if (allowedCNC < item.Count())
						{
							LocalizationService.ShowWarning(nameof(Properties.Resources.Message_MissingLicense_NoAccess), nameof(Properties.Resources.Title_MissingLicense), item.Count(), "machine", item.Key, allowedCNC);
						}

						IEnumerable<InfoMachine> over_licensed = item.Skip(allowedCNC);
						over_licensed?
							.ToList()
							.ForEach(m =>
							{
								InfoMachine.GetAllMachines()?.Remove(m);
							});
					}
				}

				// The selection is restored by Path first; a selected machine that is no longer in
				// the collection leaves the selection null rather than falling back to the name.
				IInfoFile current_selected = OC_Machines.SelectedItem;


				if (current_selected is InfoMachine selected)
				{
					OC_Machines.SelectedItem = InfoMachine
						.GetAllMachines()
						.FirstOrDefault(x => x.Path?.Equals(selected.Path) ?? false); // stay on currently selected item
				}
				else if (!String.IsNullOrEmpty(toSelect)) // try select
				{
					OC_Machines.SelectedItem = InfoMachine
						.GetAllMachines()
						.FirstOrDefault(x => x.Name.Equals(toSelect));
				}
				else if (InfoMachine.GetAllMachines()?.Any() ?? false)
				{
					OC_Machines.SelectedItem = result.FirstOrDefault();
				}
			}
			else
			{
				// With no machines at all the selection is cleared and the editor removed.
				OC_Machines.SelectedItem = null;
				ResetView();
			}
		}


		internal void MachineAction(ActionButtons action, object[] data = null)
		{
			switch (action)
			{
				case ActionButtons.Save:
					InfoMachine currentMachine = GetCurrentInfoMachine();
					if (currentMachine != null)
					{
						currentMachine.Save();
						Log.Information("Saved machine " + currentMachine.Name);
						refresh(currentMachine.Name);
					}
					else Log.Error("Failed to save machine");
					break;
				case ActionButtons.Delete:
					deleteMachine();
					break;
				case ActionButtons.New:
					// New machines need a NewFileRequestCnc and must go through NewMachineAction
					// instead.
					throw new NotImplementedException("Use NewMachineAction");
				case ActionButtons.Load:
					if (!isInitialized)
					{
						OC_Machines.DataContext = InfoMachine.GetAllMachines();
						isInitialized = true;
					}
					loadMachines();
					break;
				case ActionButtons.CanShutdown:
					// When data holds exactly one CancelEventArgs, setting Cancel is how a false
					// CanShutdown blocks the shutdown.
					if (!CanShutdown() && data?.Length == 1 && data[0] is CancelEventArgs ce) ce.Cancel = true;
					break;
				case ActionButtons.Refresh:
					refresh(GetCurrentInfoMachine()?.Name);
					break;
				default:
					break;
			}
		}

		private void addNewMachine(NewFileRequestCnc request)
		{
			// The allowed count is looked up for the request type, and the type argument limits
			// the count to TrueShape or guillotine machines of that export type.
			if (request.IsTrueShape)
			{
				if (!AllowedToAddMachine<InfoMachineTrueShape>(request.Type, MainWindow.Registry.GetAmountCNC(request.Type))) return;
				addNewMachineTrueShape(request.Type);
			}
			else
			{
				if (!AllowedToAddMachine<InfoMachineGuillotine>(request.Type, MainWindow.Registry.GetAmountCNC(request.Type))) return;
				addNewMachineGuillotine(request.IsPtp, request.Type);
			}
		}

		private void addNewMachineTrueShape(string type)
		{
			if (!String.IsNullOrEmpty(type))
			{
				var newMachine = new InfoMachineTrueShape(new MachineTrueShape());
				newMachine.machine.Settings.UnitSettings.ExportType = type;
				newMachine.machine.Settings.GeneralSettings.Name = "TRUESHAPE_" + type;
				newMachine.machine.Settings.ExportSettings.BuildFileName = $"`NEST_${{layout.length}}x${{layout.width}}x${{layout.id}}`";
				AddNewExportEntity wnd = new(newMachine);
				wnd.ShowDialog();
				if (wnd.IsValid)
				{
					if (newMachine.Save()) refresh(newMachine.Name);
					else LocalizationService.ShowError(nameof(Properties.Resources.Error_InvalidFileName), nameof(Properties.Resources.Title_BadFileName));
				}
			}
		}

		private void addNewMachineGuillotine(bool? isPTP, string type)
		{

			// Enum.Parse ignores case here and throws when type names no ExportFileType value.
			ExportFileType exportType = Enum.Parse<ExportFileType>(type, true);

			var newMachine = new InfoMachineGuillotine(PathToFile: null, preLoad: false)
								.WithMachine(Export.GetNewTypedMachine<Machine>(isPTP: isPTP ?? false, type: exportType));

			newMachine.machine.settings.unitSettings.ExportType = type;
			// A null isPTP counts as false, so the machine gets the NEST_ name prefix and the
			// sheet-based file name expression.
			newMachine.machine.settings.generalSettings.Name = (isPTP ?? false ? "PTP_" : "NEST_") + type;
			newMachine.machine.GetExportSettings().BuildFileName = isPTP ?? false
				? "Concat('PTP_',[part.PartL],' x ',[part.PartW],' x ',SUBFIELD([part.PartID],0 ,';' ))"
				: "Concat('NEST_',[sheet.SheetL],' x ',[sheet.SheetW],' x ',[layout.LayNo])";


			// machine coords...
			newMachine.machine.settings.unitSettings.MachOrigin = Sydevan.CAM.CommonExport.Entities.Machines.MachSettings.MachineOrigin.LeftUp;

			AddNewExportEntity wnd = new(newMachine);
			wnd.ShowDialog();

			if (wnd.IsValid)
			{
				if (newMachine.Save()) refresh(newMachine.Name);
				else LocalizationService.ShowError(nameof(Properties.Resources.Error_InvalidFileName), nameof(Properties.Resources.Title_BadFileName));
			}
		}

		/// <summary>
		/// Example: with allowed 2 and two machines of this kind and export type, 2 &lt;= 2 shows
		/// the warning and returns false. Machines with a null ExportType are not counted, and if
		/// GetAllMachines returns null the comparison with a null count is false, so adding is
		/// allowed.
		/// </summary>
		private bool AllowedToAddMachine<M>(string type, int allowed) where M : InfoMachine
		{
			List<M> mList = InfoMachine.GetAllMachines()?
			.Where(x => x.ExportType?.Equals(type) ?? false)?.OfType<M>().ToList();

			if (allowed <= mList?.Count())
			{
				LocalizationService.ShowWarning(nameof(Properties.Resources.Message_MissingLicense_MaxReached), nameof(Properties.Resources.Title_MissingLicense), allowed, "machines", "machine");
				return false;
			}
			return true;
		}

		private void deleteMachine()
		{
			InfoMachine machine = GetCurrentInfoMachine();
			if (machine is InfoMachine m)
			{
				if (LocalizationService.ShowOkCancel(nameof(Properties.Resources.Message_ConfirmDelete), nameof(Properties.Resources.Title_Delete), "machine", m.Name) == MessageBoxResult.OK)
				{
					// Deletion is left to the list control's Delete handler, called with null
					// sender and arguments.
					OC_Machines.Delete(null, null);
				}
			}
			else LocalizationService.ShowWarning(nameof(Properties.Resources.Message_NoMachineSelected), nameof(Properties.Resources.Dialog_Title_Warning));
		}

		private bool CanShutdown()
		{
			var machine = GetCurrentInfoMachine();
			// Only the current machine is checked; a dirty machine prompts, and a clean or missing
			// one allows shutdown.
			if (machine?.IsDirty == true)
			{
				switch (LocalizationService.ShowConfirmWithCancel(nameof(Properties.Resources.Message_ForgotToSave), nameof(Properties.Resources.Title_ForgotToSave), "machine"))
				{
					case MessageBoxResult.Yes:
						// Yes allows shutdown only when the save succeeds; a failed save is reported
						// and blocks it.
						if (machine.Save()) return true;
						LocalizationService.ShowError(nameof(Properties.Resources.Error_InvalidFileName), nameof(Properties.Resources.Title_BadFileName));
						return false;
					case MessageBoxResult.No:
						return true;
					case MessageBoxResult.Cancel:
						return false;
				}
			}
			return true;
		}

		private void ResetView()
		{
			// The empty-state panel is shown, and builder becomes null so the next selection
			// builds a new editor.
			G_Builder.Children.Remove(builder as UIElement);
			builder = null;
			EmptyStatePanel.Visibility = Visibility.Visible;
		}

		private void OpenHelp(object sender, RoutedEventArgs e) => UiHelper.GetHelp_Down();

		private void CreateTemplate(object sender, RoutedEventArgs e) => MainWindow.ParentWindow.Button_addNewMachine.ItemLinks.FirstOrDefault().Focus();

		private void OpenDir(object sender, RoutedEventArgs e) => MainWindow.ParentWindow.OpenNewTemplateFolder(null, null);
	}
}
