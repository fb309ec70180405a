/*
 * Wraps one import template stored as a .ajson file for the UI. An instance built from a path
 * starts parsing on a background task, and the template getter waits for that task on first read,
 * so every Supports and collection property below goes through that wait. An instance built
 * without arguments holds an ImportTemplateBuilder instead and creates its template only when
 * Validate runs. Edits set IsDirty until Save clears the rules' new flags and writes the file. The
 * static LoadAll rebuilds the shared AllImportTemplates list with one instance per file in the
 * template folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.Common.Entities.Custom;
using Sydevan.Common.helper;
using Sydevan.CAM.CommonImport;
using Sydevan.CAM.CommonImport.Entities;
using Sydevan.CAM.CommonImport.Entities.FixChip;
using Sydevan.CAM.CommonImport.Entities.MachineAreas;
using Sydevan.CAM.Converter;
using Sydevan.CAM.ConvertHOP;
using Sydevan.CAM.Licensing;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using Serilog;
using UI.infoFiles;
using UI.Properties;

namespace UI
{
	public class InfoTemplateFile  : IInfoFile
	{
		/// <summary>
		/// Set only by the path constructor; for builder-based instances it stays null, so the
		/// template getter returns _template without waiting.
		/// </summary>
		protected Task loadImportTemplateTask { get; private set; } = null;

		public string Name { get { return System.IO.Path.GetFileNameWithoutExtension(FileName); } }

		public string ImagePath { get { return "../images/NewIcons/imprt.png"; } }

		public string Type { get { return template?.Header?.type ?? string.Empty; } }

		public string FileName { get { return System.IO.Path.GetFileNameWithoutExtension(fullPath); } }

		public string fullPath { get; set; }

		public string Image { get { return ImagePath; } }

		public string Path { get { return fullPath; } }

		public string Description { get { return Type; } }

		public string Group { get { return Type; } }

		/// <summary>
		/// Reading blocks the caller until the background load ends; if loading threw, Wait
		/// rethrows it wrapped in an AggregateException. With an empty fullPath nothing is awaited
		/// and the current value, possibly null, is returned.
		/// </summary>
		public ITemplate template
		{
			get
			{
				if (_template == null && !string.IsNullOrEmpty(fullPath))
				{
					Log.Information($"Loading template {fullPath} ");
					loadImportTemplateTask?.Wait();
				}
				return _template;
			}
			set { _template = value; }
		}

		private ITemplate _template { get; set; } = null;

		public string Default { get; set; } = null;
		public bool IsDirty { get; set; } = false;
		public List<FormatCondition> formatConditions { get; set; }

		public static ObservableCollection<InfoTemplateFile> AllImportTemplates { get; private set; } = new ObservableCollection<InfoTemplateFile>();

		public InfoTemplateFile(string path, bool def = false)
		{
			fullPath = path;
			// A missing or invalid path throws inside this task, so the error surfaces only when
			// template is first read, not here.
			loadImportTemplateTask = Task.Run(() => loadImportTemplate());
			formatConditions = new List<FormatCondition>();
		}

		/// <summary>
		/// No load task starts here; ProcessTemplateBuilder creates the template later from the
		/// builder's import properties.
		/// </summary>
		public InfoTemplateFile()
		{
			TemplateBuilder = new ImportTemplateBuilder();
		}

		private ImportTemplateBuilder TemplateBuilder { get; set; }

		#region properties
		[Display(AutoGenerateField = false)]
		public bool SupportsVar => template?.SupportsVar() ?? false;

		[Display(AutoGenerateField = false)]
		public bool SupportsVariableFiles => template?.SupportsVariableFiles() ?? false;

		[Display(AutoGenerateField = false)]
		public bool SupportsComponents => template?.SupportsComponents() ?? false;

		public IEnumerable<SydevanVar> Vars => template?.GetAllVars() ?? new ObservableCollection<SydevanVar>();

		[Display(AutoGenerateField = false)]
		public bool SupportsCustomClasses => template?.SupportsCustomClasses() ?? false;

		[Display(AutoGenerateField = false)]
		public ObservableCollection<CustomClass> CustomClasses => (template?.SupportsCustomClasses() == true) ? template.customClasses : null;

		[Display(AutoGenerateField = false)]
		public bool SupportsGrouping => template?.SupportsGrouping() ?? false;

		[Display(AutoGenerateField = false)]
		public object Groupings => (template as Template_Hop)?.Groupings;

		[Display(AutoGenerateField = false)]
		public bool SupportsFixChip => (template is IFixChip) && (MainWindow.Registry?.isAllowed("CC_FIXCHIP", licType.export) ?? false);
		public FixChipSupport FixChipSupport => (template as IFixChip)?.GetFixChipSupport();

		[Display(AutoGenerateField = false)]
		public ObservableCollection<MachineArea> MachineAreas => (template as ISupportsMachineArea)?.GetMachineAreas();

		[Display(AutoGenerateField = false)]
		public bool SupportsMachineArea => template is ISupportsMachineArea;

		/// <summary>
		/// The licence check is keyed on the template's file extension, so templates of the same
		/// type share one autocam permission.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public bool SupportsCompile => (template is ISupportCompiler) && (MainWindow.Registry?.isAllowed(template.GetFileExtension(), licType.autocam) ?? false);
		public CompileSupport CompileContext => (template as ISupportCompiler)?.GetCompileSupport();
		public ObservableCollection<JavaScriptConstant> CompileConstants => (template as ISupportCompiler)?.GetCompileSupport()?.Constants;

		[Display(AutoGenerateField = false)]
		public bool ShowComponents
		{
			get
			{
				if (MainWindow.Registry.isAllowed(template?.GetFileExtension(), licType.numeric))
				{
					return template?.SupportsComponents() ?? false;
				}
				return false;
			}
		}

		public IEnumerable<Rule> Rules => template?.GetAllRules() ?? new ObservableCollection<Rule>();
		#endregion

		/// <summary>
		/// Returns true and sets IsDirty when the rule list is an IList, even if an equal rule
		/// already exists, in which case nothing is added. If GetAllRules yields no IList, the rule
		/// goes into a local list only, and the method returns false without touching IsDirty.
		/// Exceptions are shown to the user and also return false.
		/// </summary>
		public bool addRuleToTemplate(Rule rule)
		{
			bool saveTemplate = true;
			template.InitRules();

			IList savedRules = template.GetAllRules() as IList;

			try
			{
				if (savedRules != null)
				{
					if (savedRules.Cast<Rule>().ToList().FirstOrDefault(p => p.Equals(rule)) == null)
					{
						savedRules.Add(rule);
						saveTemplate = true;
					}
				}
				else
				{
					savedRules = Activator.CreateInstance(typeof(List<>).MakeGenericType(rule.GetType())) as IList;
					savedRules.Add(rule);
					saveTemplate = false;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "error");
				saveTemplate = false;
			}

			if (saveTemplate)
			{
				IsDirty = true;
			}

			return saveTemplate;
		}

		/// <summary>
		/// Writes the template back to fullPath and drops any pending format conditions.
		/// </summary>
		public void saveTemplate()
		{
			IsDirty = false;
			template.Save(fullPath);
			formatConditions?.Clear();
		}

		/// <summary>
		/// Equality uses FileName, which has no folder or extension, so C:\a\x.ajson and
		/// D:\b\x.ajson are equal; GetHashCode uses the same key to match.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is InfoTemplateFile)
				return FileName?.Equals((obj as InfoTemplateFile).FileName) ?? false;
			return false;
		}

		public override int GetHashCode()
		{
			return FileName?.GetHashCode() ?? 0;
		}

		public void changeStatusRules()
		{
			if (template.GetAllRules() != null)
			{
				foreach (Rule rule in template.GetAllRules())
				{
					rule.isNewRule = false;
				}
			}
		}

		#region IInfoFile implementation
		/// <summary>
		/// For builder instances the template is created first. A non-empty Type is then required,
		/// and the name must pass CheckName and CheckPath in the template folder. When either check
		/// fails, fullPath is cleared.
		/// </summary>
		bool IInfoFile.Validate()
		{
			if (_template == null)
				ProcessTemplateBuilder();

			if (!string.IsNullOrEmpty(Type))
			{
				if (Name?.CheckName() == true)
				{
					if (CustomSettings.Settings.TemplateFolder?.CheckPath(Name, ".ajson") == true)
						return true;
				}
				fullPath = string.Empty;
			}
			return false;
		}

		/// <summary>
		/// Rules are marked as no longer new before writing, so after a reload they match the state
		/// loadImportTemplate sets; errors from writing propagate.
		/// </summary>
		public bool Save()
		{
			changeStatusRules();
			saveTemplate();
			return true;
		}

		public object GetContext()
		{
			return TemplateBuilder;
		}

		/// <summary>
		/// An existing file is deleted and true is returned, but the entry stays in
		/// AllImportTemplates. Without a file, the entry is removed from the list and false is
		/// returned.
		/// </summary>
		public bool Delete()
		{
			if (File.Exists(Path))
			{
				File.Delete(Path);
				return true;
			}
			else
			{
				AllImportTemplates.Remove(this);
			}
			return false;
		}

		/// <summary>
		/// Builds fullPath as TemplateFolder/Name.ajson. The error dialog does not stop the method;
		/// Import.GetNewTemplate is still called with the empty file type.
		/// </summary>
		private void ProcessTemplateBuilder()
		{
			fullPath = System.IO.Path.Combine(CustomSettings.Settings.TemplateFolder,
				$"{TemplateBuilder.ImportProperties.Name}.ajson");

			if (string.IsNullOrEmpty(TemplateBuilder.ImportProperties.FileType))
			{
				ThemedMessageBox.Show(
					Resources.UI_Dialog_MessageBox_BadFileType,
					Resources.UI_Dialog_MessageBox_FileTypeNotProvided,
					MessageBoxButton.OK,
					MessageBoxImage.Error);
			}

			_template = Import.GetNewTemplate(TemplateBuilder.ImportProperties.FileType);
			// Geo-path templates get a default milling grouping of TOOL, SIDE, OPTYPE and OPSIDE
			// in that order.
			if (template.SupportsGeoPath())
			{
				OptimizeMilling optimizeMilling = template.GetOptimizeMilling();
				GroupElementList groupElements = new GroupElementList();
				groupElements.Add(new GroupElement("TOOL"));
				groupElements.Add(new GroupElement("SIDE"));
				groupElements.Add(new GroupElement("OPTYPE"));
				groupElements.Add(new GroupElement("OPSIDE"));

				optimizeMilling.parameters = groupElements;
			}
		}

		/// <summary>
		/// Runs on the background task; it resets IsDirty and the rules' new flags so a freshly
		/// loaded file counts as unchanged.
		/// </summary>
		private void loadImportTemplate()
		{
			if (string.IsNullOrEmpty(fullPath) || !File.Exists(fullPath))
			{
				throw new InvalidDataException($"Import template needs a valid path, given path: {fullPath ?? "No path was given"}");
			}

			_template = Import.GetTemplate(fullPath);
			IsDirty = false;
			changeStatusRules();
		}
		#endregion

		#region Static methods

		/// <summary>
		/// The list is cleared first, so on an unlicensed install or a missing folder it stays
		/// empty.
		/// </summary>
		internal static void LoadAll()
		{
			AllImportTemplates.Clear();

			// The comparison is with false, so a null registry (null result) does not stop
			// loading.
			if(MainWindow.Registry?.isAllowed(licType.general) == false)
			{
				return;
			}

			if (!Directory.Exists(CustomSettings.Settings.TemplateFolder??""))
			{
				return;
			}

			var l = Directory.GetFiles(CustomSettings.Settings.TemplateFolder, "*.ajson").ToList();
			try
			{
				// Entries added before a failure stay in the list; the error is logged and
				// rethrown.
				foreach (var f in l)
				{
					AllImportTemplates.Add(new InfoTemplateFile(f, false));
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex, "error on updateJson: " + ex.Message);
				throw;
			}
		}

		/// <summary>
		/// Reload from disk; same effects as LoadAll.
		/// </summary>
		internal static void Refresh()
		{
			LoadAll();
		}
		#endregion
	}
}
