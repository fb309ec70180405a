/*
 * Edits the InfoTemplateFile held as this control's DataContext. The user can import CAD files,
 * whose decoded rules and variables are merged into the template. The user can also import
 * variable files, and add or edit custom classes through a CustomProperty dialog. Imported rules
 * are flagged as new, and a conditional format highlights them in the rules view. Most handlers do
 * nothing until the control is loaded. Changing the DataContext raises NewImportTemplate, and
 * SetCurrent also updates whether the main window's component ribbon group is visible.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.CommonImport;
using Sydevan.CAM.CommonImport.Entities;
using DevExpress.Xpf.Grid;
using Serilog;
using UI.windows;

namespace UI.WindowControls.Import
{
	/// <summary>
	/// Interaction logic for ImportTemplate.xaml
	/// </summary>
	public partial class ImportTemplate
	{
		internal event RoutedEventHandler NewImportTemplate;

		//#################################################################################################################
		internal bool Show_Components
		{
			// Reads false when there is no context.
			get { return ImportTemplateFile?.ShowComponents ?? false; }
		}

		/// <summary>
		/// Is null when the DataContext is unset or is not an InfoTemplateFile, so every reader
		/// below guards with null checks or guard clauses.
		/// </summary>
		internal InfoTemplateFile ImportTemplateFile { get { return DataContext as InfoTemplateFile; } }

		#region // INITIALIZATION

		/// <summary>
		/// The context may be null and supplied later through SetCurrent.
		/// </summary>
		public ImportTemplate(InfoTemplateFile context = null)
		{
			DataContext = context;
			InitializeComponent();


			//Add formatting
			InitFormatting();
		}

		#endregion

		//#################################################################################################################

		#region // TR Rules #############################################################################################

		private void AddNewRow_Click(object sender, RoutedEventArgs e)
		{
			UiHelper.AddNewRow_Click(sender, e);
		}

		void DeleteRowInView(object sender, RoutedEventArgs e)
		{
			UiHelper.DeleteRowInView(sender, e);
		}

		private void ImportFilesClick(object sender, RoutedEventArgs e)
		{
			// Without a context or template the filter is null or empty and no file dialog opens;
			// the chosen files are imported only while the control is loaded.
			var filter = ImportTemplateFile?.template?.GetFilter();

			if (!string.IsNullOrEmpty(filter))
			{
				var files = UiHelper.GetFiles(filter);
				if (IsLoaded)
					ImportFiles(files);
			}
		}

		#endregion

		#region // TR Vars ############################################################################################

		private void ImportVariables_Click(object sender, RoutedEventArgs e)
		{
			var temp = ImportTemplateFile;
			// Bails out unless the control is loaded and the template supports variable files and
			// implements IVariableTemplate.
			if (!IsLoaded || temp == null || temp.template == null || temp.template.SupportsVariableFiles() == false) return;

			if (!(temp.template is IVariableTemplate varTemp)) return;

			// decode files add add unpresent variables
			var file = UiHelper.GetFile(varTemp.GetFilterVariableFile());
			var fileVars = varTemp.DecodeVariableFiles(file);
			// Only variables absent from the template are added. If GetAllVars returns null, the
			// comparison evaluates null == false, which is false, so nothing is added.
			temp.template.AddVars(fileVars.Where(x => temp.template.GetAllVars()?.Contains(x) == false)?.ToList());
		}

		#endregion

		#region // Custom classes #########################################################################################

		/// <summary>
		/// Opens the dialog in add mode when customClass is null, or in edit mode otherwise. On
		/// success the new mapping is added, the edited class is removed, and the template is
		/// assigned back to the context. Returns the new mapping, or the unchanged argument when
		/// the dialog was cancelled.
		/// </summary>
		CustomClass loadCustom(CustomClass customClass = null, string objectType = null)
		{
			var temp = ImportTemplateFile;

			var custom = new CustomProperty(temp, customClass, objectType);

			custom.ShowDialog();

			if (custom.succes)
			{

				var newTemplate = temp.template;
				// The new mapping is added before the old one is removed, so an edited class moves
				// to the end of the list.
				newTemplate.customClasses.Add(custom.newMapping);

				if (customClass != null)
				{
					newTemplate.customClasses.Remove(customClass);
				}

				temp.template = newTemplate;

				return custom.newMapping;
			}

			return customClass;
		}

		void editCustomClick()
		{
			CustomClass cust = null;
			if (IsLoaded)
			{
				// Does nothing when no row is selected.
				if ((cust = (CustomClass)GC_Import_Files_CustomClasses.SelectedItem) != null)
				{
					loadCustom(cust);
				}
			}
		}

		private void AddNewCustomClass_Click(object sender, RoutedEventArgs e)
		{
			loadCustom();

		}

		private void Edit_row_click(object sender, RoutedEventArgs e)
		{
			// A selection that is not a CustomClass gives null, which opens the dialog in add
			// mode.
			loadCustom(GC_Import_Files_CustomClasses.SelectedItem as CustomClass);
		}

		#endregion //#######################################################################

		#region// MISC user functions ########################################################################################


		internal void ImportFiles(List<string> files)
		{
			// A null or empty list returns before the progress screen is shown.
			if (files is null || !files.Any()) return;

			var selectedTemplate = ImportTemplateFile.template;

			// The sets merge duplicates across files using the element types' equality.
			HashSet<dynamic> fileRules = new();
			HashSet<dynamic> sydevanVar = new();

			UiHelper.loadProgressScreen();

			double started = 0;
			foreach (var filename in files)
			{
				/// decode the file and extract the rules and the vars
				/// 

				Log.Debug($"Filename {filename}");
				// Progress is computed before incrementing, so with 4 files it shows 0, 0.25, 0.5
				// and 0.75.
				UiHelper.updateProcessScreen(Path.GetFileName(filename), started / files.Count);
				started++;

				if (decodeCadFile(filename, out List<Rule> decodedRules, out List<SydevanVar> decodedVars))
				{
					/// try to add this to the list of schema items


					decodedRules?.ForEach(x => fileRules.Add(x));
					// This flag drives the row highlight set up in InitFormatting.
					decodedRules?.ForEach(x => x.isNewRule = true);

					decodedVars?.ForEach(x => sydevanVar.Add(x));


				}
				else
				{
					Log.Error($"Error when decoding file {filename}");
				}
			}

			// The screen closes before merging. Rules already in the template are then skipped,
			// and variables are added only if the template supports them.
			UiHelper.closeProgressScreen();

			// Check if the current template supports these rules and add then otherwise
			selectedTemplate.AddRules(fileRules.Where(x => !selectedTemplate.GetAllRules()?.ToList().Contains(x))?.OfType<Rule>());

			// Variables are merged only when the template supports them; those already present are skipped.
			if (selectedTemplate.SupportsVar())
				selectedTemplate.AddVars(sydevanVar.Where(x => selectedTemplate.GetAllVars()?.ToList().Contains(x) != true)?.OfType<SydevanVar>());
		}

		internal InfoTemplateFile GetInfoTemplateFile()
		{
			return ImportTemplateFile;
		}

		/// <summary>
		/// Set current context to this usercontrol
		/// </summary>
		/// <param name="ps"></param>
		public void SetCurrent(InfoTemplateFile ps)
		{
			DataContext = ps;
			CheckComponentButton();
		}

		internal void CheckComponentButton()
		{
			// With no context the group is hidden.
			MainWindow.ParentWindow.ImportCompRibbonPageGroup.IsVisible = ImportTemplateFile?.SupportsComponents ?? false;
		}

		/// <summary>
		/// Returns true whenever the control is loaded and the file exists, even if decoding yields
		/// no rules. On failure fileRules stays null and the variable list stays empty. Variables
		/// are read only for IWopsTemplate templates.
		/// </summary>
		private bool decodeCadFile(string fileName, out List<Rule> fileRules, out List<SydevanVar> sydevanVars)
		{
			sydevanVars = new List<SydevanVar>();
			fileRules = null;

			if (IsLoaded && File.Exists(fileName))
			{
				var infoTemplate = ImportTemplateFile;

				Log.Information($"Getting the vars and the rules for {fileName} for template {infoTemplate?.template.GetType().Name}");

				fileRules = infoTemplate?.template?.GetFileRules(fileName)?.ToList();


				if (infoTemplate.template is IWopsTemplate model)
				{
					sydevanVars = model?.GetFileVars(fileName)?.ToList();
				}

				return true;
			}
			else
			{
				Log.Debug($"Unable to load files becaues of isloaded: {IsLoaded} or invalid file {File.Exists(fileName)}");
			}

			return false;
		}

		/// <summary>
		/// Initialize some parametrization in the treelists
		/// </summary>
		private void InitFormatting()
		{
			// Rows whose isNewRule is true get a bold font and a translucent purple background
			// across the whole row.
			FormatCondition newRuleFormat = new FormatCondition() { Expression = "[isNewRule]", Format = new DevExpress.Xpf.Core.ConditionalFormatting.Format() { Background = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#C294CA")) { Opacity = 0.2 }, FontWeight = FontWeights.Bold }, ApplyToRow = true };

			TV_ImportFiles_Rules.FormatConditions.Add(newRuleFormat);
		}

		#endregion

		//####################################################################################################################################
		private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Fires with null event arguments on every DataContext change, including a change to
			// null.
			NewImportTemplate?.Invoke(this, null);
		}
	}
}
