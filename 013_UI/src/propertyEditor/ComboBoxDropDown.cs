/*
 * A DevExpress combo box used as an in-place property editor. Each time it gets focus it fills its
 * items according to the type of the row object behind the edited cell, and writes any current
 * selection back to the owning editor. Item sources include string property names read by
 * reflection from optimizer result classes, enum names, licensed import and export formats,
 * production posts, tool properties and product ids read from a file. Static state is shared by
 * every instance: a per-kind cache of feedback property names, and two lists that stop one
 * label-free guillotine from being assigned to more than one label migration row. ItemSelected
 * relies on openDropDown having built that list and its items first.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using DevExpress.Xpf.Editors;
using UI.Properties;
using UI.infoFiles;
using UI.infoFiles.LabelMigration;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.Common.Entities.Custom;
using Sydevan.CAM.Common.Entities.HeaderFooter;
using Sydevan.CAM.Common.Entities.Tooling;
using Sydevan.CAM.Common.Interfaces;
using Sydevan.CAM.CommonExport.Entities.EdgeBanders;
using Sydevan.CAM.CommonExport.Entities.Dowels;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.DefaultMap;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.Filters;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PostProcMapping;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.OnionSkins;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.Rotations;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.ToolAssign;
using Sydevan.CAM.CommonExport.Entities.Machines.MachSettings;

using Sydevan.CAM.CommonExport.Interfaces;
using Sydevan.CAM.ConvertXXL;
using Sydevan.CAM.CommonImport.Entities;
using Sydevan.CAM.Converter;

using Sydevan.CAM.Licensing;
using Sydevan.XML;

namespace UI.propertyEditor
{
	public class ComboBoxDropDown : ComboBoxEdit
	{
		/// <summary>
		/// Filled lazily by GetOrAdd in openDropDown. Because it is static, the reflection over
		/// each result type runs once per feedback object kind and is then reused by all instances.
		/// </summary>
		private static ConcurrentDictionary<FeedbackOpti.FeedbackObjects, List<string>> feedbackProperties = new ConcurrentDictionary<FeedbackOpti.FeedbackObjects, List<string>>();

		/// <summary>
		/// Guillotines that support labels but do not have part labels enabled. It is built on the
		/// first focus of a label migration row while the list is empty, and is reused after that.
		/// </summary>
		internal static ObservableCollection<InfoMachineGuillotine> machinesWithoutLabels = new ObservableCollection<InfoMachineGuillotine>();

		/// <summary>
		/// Machines already assigned to a LabelMigrationMapping. They are subtracted from
		/// machinesWithoutLabels, so a guillotine taken by one row is not offered to another.
		/// </summary>
		internal static ObservableCollection<InfoMachineGuillotine> selectedMachinesWithoutLabels = new ObservableCollection<InfoMachineGuillotine>();

		public static readonly DependencyProperty ExtensionsProperty = DependencyProperty.Register("Extensions", typeof(string), typeof(ComboBoxDropDown), new PropertyMetadata(string.Empty));

		public string Extensions
		{
			get
			{
				return (string)GetValue(ExtensionsProperty);
			}
			set
			{
				SetValue(ExtensionsProperty, value);
			}
		}

		/// <summary>
		/// No items are set here; they are loaded on every focus so the list matches the current
		/// row. Text is not editable, so the value can only come from the items.
		/// </summary>
		public ComboBoxDropDown()
		{
			base.GotFocus += openDropDown;
			base.IsTextEditable = false;
			base.SelectedIndexChanged += ItemSelected;
			base.AllowDrop = true;
		}

		private void openDropDown(object sender, RoutedEventArgs e)
		{
			// Both the owning editor and the row object are needed; if either is missing, nothing
			// is loaded and the previous items stay.
			BaseEdit ownerEdit = BaseEdit.GetOwnerEdit((DependencyObject)sender);
			object rowInfo = PropertyEditorHelper.GetRowInfo(sender);
			if (ownerEdit == null || rowInfo == null)
			{
				return;
			}
			Rule rule = rowInfo as Rule;
			if (rule != null)
			{
				IOrderedEnumerable<string> typeNames = rule.GetTypeNames();
				// A null list means the rule has incomplete info, so a warning is shown and the
				// items are left untouched.
				if (typeNames == null)
				{
					MessageBox.Show(Properties.Resources.UI_Dialog_MessageBox_MissingInfoRule, Properties.Resources.UI_Dialog_MessageBox_IncompleteData, MessageBoxButton.OK, MessageBoxImage.Warning);
					return;
				}
				base.ItemsSource = typeNames;
				if (base.SelectedIndex > -1)
				{
					ownerEdit.EditValue = base.SelectedItem;
				}
			}
			else if (rowInfo is Template_XXL)
			{
				base.ItemsSource = Enum.GetNames(typeof(XxlVersion));
			}
			else if (rowInfo is PreCalc)
			{
				base.ItemsSource = Tool.getProperties();
				if (base.SelectedIndex > -1)
				{
					ownerEdit.EditValue = base.SelectedItem;
				}
			}
			else if (rowInfo is MachineSettings)
			{
				// The items are production post objects, not strings. The edit value becomes the
				// post's Path, which is why the final write-back skips MachineSettings rows.
				base.ItemsSource = InfoGeneralProductionPost.AllProductionPosts;
				if (base.SelectedIndex > -1)
				{
					ownerEdit.EditValue = (base.SelectedItem as InfoProductionPost).Path;
				}
			}
			else if (rowInfo is PartLevelFilter || rowInfo is OperationLevelFilter || rowInfo is Sydevan.CAM.CommonExport.Entities.ProductionPosts.Filters.LayoutFilter)
			{
				base.ItemsSource = FeedbackOpti.getParams(typeof(SydevanOptimizerProjectResultPartDraw));
				if (base.SelectedIndex > -1)
				{
					ownerEdit.EditValue = base.SelectedItem.ToString();
				}
			}
			else if (rowInfo is PreCalcFileSettings || rowInfo is ExportSettings || rowInfo is DowelFileSettings)
			{
				// Only string-typed property names of the result part are offered.
				base.ItemsSource = from x in typeof(SydevanOptimizerProjectResultPart).GetProperties()
					where x.PropertyType == typeof(string)
					select x.Name;
				if (base.SelectedIndex > -1)
				{
					ownerEdit.EditValue = base.SelectedItem.ToString();
				}
			}
			else if (rowInfo is ImportProperties)
			{
				// Import formats whose names contain "XML" or "TCN" are dropped and the rest are
				// sorted. A null result from GetSupported becomes an empty list.
				List<string> source = MainWindow.Registry.Alx_Content.GetSupported(licType.import)?.Where((string x) => !x.Contains("XML") && !x.Contains("TCN")).OrderBy((string y) => y).ToList() ?? new List<string>();
				base.ItemsSource = source;
				if (base.SelectedIndex > -1)
				{
					ownerEdit.EditValue = base.SelectedItem.ToString();
				}
			}
			else if (rowInfo is Grouping)
			{
				// Grouping rows get the full, unsorted import list.
				List<string> source2 = MainWindow.Registry.Alx_Content.GetSupported(licType.import) ?? new List<string>();
				base.ItemsSource = source2;
				if (base.SelectedIndex > -1)
				{
					ownerEdit.EditValue = base.SelectedItem.ToString();
				}
			}
			else if (rowInfo is HeaderInfo || rowInfo is DefaultMapping)
			{
				// Nesting and export formats are merged and sorted. If Registry, Alx_Content or
				// the nesting list is null, the whole chain yields null and ItemsSource is set to
				// null.
				List<string> source3 = MainWindow.Registry?.Alx_Content?.GetSupportedNesting()?.Union(MainWindow.Registry?.Alx_Content?.GetSupportedExport()).Distinct().OrderBy((string x) => x)
					.ToList();
				base.ItemsSource = source3;
				if (base.SelectedIndex > -1)
				{
					ownerEdit.EditValue = base.SelectedItem.ToString();
				}
			}
			else if (rowInfo is ToolAssignement)
			{
				base.ItemsSource = Tool.getProperties();
				if (base.SelectedIndex > -1)
				{
					ownerEdit.EditValue = base.SelectedItem.ToString();
				}
			}
			else if (rowInfo is ExtendedMapping)
			{
				// Offers names of string, int, bool and double properties, sorted, dropping any
				// name ending in "Specified" regardless of case. For example, properties X and
				// XSpecified leave only X.
				base.ItemsSource = from x in (from x in typeof(SydevanOptimizerProjectResultPartDraw).GetProperties()
						where x.PropertyType == typeof(string) || x.PropertyType == typeof(int) || x.PropertyType == typeof(bool) || x.PropertyType == typeof(double)
						select x.Name).OrderBy((string y) => y)
					where !x.EndsWith("Specified", StringComparison.InvariantCultureIgnoreCase)
					select x;
				if (base.SelectedIndex > -1)
				{
					ownerEdit.EditValue = base.SelectedItem.ToString();
				}
			}
			else
			{
				IUnitSettings unitSettings = rowInfo as IUnitSettings;
				if (unitSettings != null)
				{
					// The export file is chosen by the unit's file type and by whether the current
					// machine is a nesting machine. With no current machine, nesting counts as
					// false.
					IExportFile exportFile = global::Sydevan.CAM.Converter.Export.GetExportFile((unitSettings != null) ? unitSettings.FileType : ExportFileType.MCH, MainWindow.ParentWindow.WC_Machine.GetCurrentInfoMachine()?.IsNesting ?? false);
					base.ItemsSource = exportFile.GetSupportedVersions();
				}
				else if (rowInfo is CustomSettings)
				{
					CustomSettings customSettings = rowInfo as CustomSettings;
					// Product ids are read only when the path is set and the file exists.
					// Otherwise the items are left unchanged.
					if (!string.IsNullOrEmpty(customSettings?.pathToAlx) && System.IO.File.Exists(customSettings?.pathToAlx))
					{
						base.ItemsSource = ALX_content.GetProductIds(customSettings.pathToAlx);
					}
				}
				else
				{
					TransformationCalculation transformationCalculation = rowInfo as TransformationCalculation;
					if (transformationCalculation != null)
					{
						// Part level lists the feedback enum names and Layout level lists the
						// layout's string properties. Any other level leaves the items unchanged.
						switch (transformationCalculation.Level)
						{
						case Level.Part:
							base.ItemsSource = Enum.GetNames(typeof(PartFeedBackFields));
							break;
						case Level.Layout:
							base.ItemsSource = from x in typeof(SydevanOptimizerProjectResultLayout).GetProperties()
								where x.PropertyType == typeof(string)
								select x.Name;
							break;
						}
					}
					else if (rowInfo is LabelMigrationMapping)
					{
						if (!machinesWithoutLabels.Any())
						{
							ObservableCollection<InfoMachine> allMachines = InfoMachine.GetAllMachines();
							IEnumerable<InfoMachineGuillotine> guillotinesWithoutLabels;
							if (allMachines == null)
							{
								guillotinesWithoutLabels = null;
							}
							else
							{
								IEnumerable<InfoMachineGuillotine> guillotines = allMachines.OfType<InfoMachineGuillotine>();
								guillotinesWithoutLabels = ((guillotines != null) ? guillotines.Where((InfoMachineGuillotine x) => x.SupportsLabels && !(x.LabelSettings?.GetPartLabelSettings()?.Enable ?? false)) : null);
							}
							machinesWithoutLabels = new ObservableCollection<InfoMachineGuillotine>(guillotinesWithoutLabels ?? Enumerable.Empty<InfoMachineGuillotine>());
						}
						// Names of guillotines not yet assigned, in machinesWithoutLabels order.
						// ItemSelected repeats this same Except to map the chosen index back to a
						// machine.
						base.ItemsSource = machinesWithoutLabels.Except(selectedMachinesWithoutLabels).Select((InfoMachineGuillotine x) => x.Name);
					}
					else
					{
						FeedbackOpti feedbackOpti = rowInfo as FeedbackOpti;
						if (feedbackOpti != null)
						{
							// Each kind reflects its result class once and then reads the cached
							// list. An unlisted kind leaves the items as they were.
							switch (feedbackOpti.FeedbackObject)
							{
							case FeedbackOpti.FeedbackObjects.Layout:
								base.ItemsSource = feedbackProperties.GetOrAdd(FeedbackOpti.FeedbackObjects.Layout, (FeedbackOpti.FeedbackObjects x) => (from a in typeof(SydevanOptimizerProjectResultLayout).GetProperties()
									where a.PropertyType == typeof(string)
									select a.Name)?.ToList());
								break;
							case FeedbackOpti.FeedbackObjects.PartDraw:
								base.ItemsSource = feedbackProperties.GetOrAdd(FeedbackOpti.FeedbackObjects.PartDraw, (FeedbackOpti.FeedbackObjects x) => (from a in typeof(SydevanOptimizerProjectResultPartDraw).GetProperties()
									where a.PropertyType == typeof(string)
									select a.Name)?.ToList());
								break;
							case FeedbackOpti.FeedbackObjects.Part:
								base.ItemsSource = feedbackProperties.GetOrAdd(FeedbackOpti.FeedbackObjects.Part, (FeedbackOpti.FeedbackObjects x) => (from a in typeof(SydevanOptimizerProjectResultPart).GetProperties()
									where a.PropertyType == typeof(string)
									select a.Name)?.ToList());
								break;
							case FeedbackOpti.FeedbackObjects.Sheet:
								base.ItemsSource = feedbackProperties.GetOrAdd(FeedbackOpti.FeedbackObjects.Sheet, (FeedbackOpti.FeedbackObjects x) => (from a in typeof(SydevanOptimizerProjectResultSheet).GetProperties()
									where a.PropertyType == typeof(string)
									select a.Name)?.ToList());
								break;
							}
						}
						else if (rowInfo is LeadDraw)
						{
							// The quotes are part of the item strings themselves.
							base.ItemsSource = new List<string> { "'LINE'", "'ARC'" };
						}
					}
				}
			}
			// After any branch except machine settings, a current selection is written back to the owning editor as text.
			if (base.SelectedIndex > -1 && !(rowInfo is MachineSettings))
			{
				ownerEdit.EditValue = base.SelectedItem.ToString();
			}
		}

		/// <summary>
		/// Only label migration rows are handled here; a selection in any other row is written back
		/// only on the next focus. The index is valid only while the item list still matches
		/// machinesWithoutLabels minus selectedMachinesWithoutLabels.
		/// </summary>
		private void ItemSelected(object sender, RoutedEventArgs e)
		{
			BaseEdit ownerEdit = BaseEdit.GetOwnerEdit((DependencyObject)sender);
			object rowInfo = PropertyEditorHelper.GetRowInfo(sender);
			if (rowInfo is LabelMigrationMapping labelMigrationMapping && base.SelectedIndex > -1)
			{
				ownerEdit.EditValue = base.SelectedItem.ToString();
				// Example: with machines A, B, C and B already selected, the items are A and C, so
				// SelectedIndex 1 picks C.
				InfoMachineGuillotine infoMachineGuillotine = machinesWithoutLabels.Except(selectedMachinesWithoutLabels).ToList()[base.SelectedIndex];
				if (labelMigrationMapping.Machine != null)
				{
					// Releases the row's previous machine so that other rows can offer it again.
					selectedMachinesWithoutLabels.Remove(labelMigrationMapping.Machine);
				}
				labelMigrationMapping.Machine = infoMachineGuillotine;
				// Recording the new machine hides it from the lists other rows build on their next
				// focus.
				selectedMachinesWithoutLabels.Add(infoMachineGuillotine);
			}
		}
	}
}
