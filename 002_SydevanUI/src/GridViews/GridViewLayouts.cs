/*
 * Provides a dialog for editing grid color rules and the JSON-persisted grid layout settings.
 * ShowDialog alone creates GridColorsForm. It feeds the form the current grid's field names for
 * the Apply to combo, a name-to-type map for the filter editor, and the caller's GridColor list
 * wrapped in a BindingList. GridViewLayouts is read through the ConfigurationSetting cache and
 * written through a database context, both using the newest shared row for a key.
 */
using Sydevan.Asms2;
using Sydevan.Asms2.Localization;
using Sydevan.Asms2.Settings;
using Sydevan.Data.Business;
using Sydevan.Data.Cache;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Metadata;
using Sydevan.UI.Modal;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.LayoutControl;
using Newtonsoft.Json;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;

namespace Sydevan.UI.GridViews
{
	public class ColorPicker: BusinessEntity
	{
		[PropertyMetadata(Editor = PropertyEditor.HexColorPicker)]
		public string Color { get; set; }
	}

	public class GridColor
	{
		public bool IsGlobal { get; set; }
		public string Filter { get; set; }
		public string Column { get; set; }
		public Color Color { get; set; }
	}

	public class GridColorsForm : Dialog
	{
		/// <summary>
		/// Private: only ShowDialog creates the form, and it sets the combo items, the rows and the
		/// Properties that the filter button needs.
		/// </summary>
		private GridColorsForm()
		{
			this.Title = "Grid colors";
			this.SizeToContent = SizeToContent.Manual;
			this.Width = 600;
			this.Height = 400;
			this.WindowStartupLocation = WindowStartupLocation.CenterScreen;

			AddDeleteButton();
			AddButton("OK", x => true);
			AddButton("Cancel", x => false);

			colorsGrid = new DevExpress.Xpf.Grid.GridControl();
			grid.Children.Add(colorsGrid);

			colorsGrid.Columns.Add(new DevExpress.Xpf.Grid.GridColumn()
			{
				Width = 20
				,
				Header = ""
				,
				FixedWidth = true
				,
				ReadOnly = true
				,
				AllowEditing = DevExpress.Utils.DefaultBoolean.True
			});
			colorsGrid.Columns.Add(new DevExpress.Xpf.Grid.GridColumn()
			{
				Header = "Is Global"
				,
				FieldName = "IsGlobal"
				,
				Width = 50
				,
				AllowSorting = DevExpress.Utils.DefaultBoolean.True
			});
			// Kept as a field so ShowDialog can fill it with field names; null input returns a
			// rule to the whole row.
			columns = new DevExpress.Xpf.Editors.Settings.ComboBoxEditSettings()
			{
				AllowNullInput = true
				,
				NullText = "(whole row)"
				,
				NullValueButtonPlacement = DevExpress.Xpf.Editors.EditorPlacement.Popup
			};
			colorsGrid.Columns.Add(new DevExpress.Xpf.Grid.GridColumn()
			{
				Header = "Apply to"
				,
				FieldName = "Column"
				,
				Width = 75
				,
				EditSettings = columns
				,
				AllowSorting = DevExpress.Utils.DefaultBoolean.True
			});
			colorsGrid.Columns.Add(new DevExpress.Xpf.Grid.GridColumn()
			{
				Header = "Color"
				,
				FieldName = "Color"
				,
				Width = 75
				,
				EditSettings = new DevExpress.Xpf.Editors.Settings.PopupColorEditSettings()
				,
				AllowSorting = DevExpress.Utils.DefaultBoolean.True
			});
			var filterCell = new DevExpress.Xpf.Editors.Settings.ButtonEditSettings();
			// Hands the field-name-to-type map to the expression editor through the ButtonEdit's
			// Tag before opening it on that editor.
			filterCell.DefaultButtonClick += (s, e) =>
			{
				var edit = (DevExpress.Xpf.Editors.ButtonEdit)s;
				edit.Tag = Properties;
				AdvancedExpressionEditor.Edit(edit, true, true);
			};
			colorsGrid.Columns.Add(new DevExpress.Xpf.Grid.GridColumn()
			{
				Header = "Filter"
				,
				FieldName = "Filter"
				,
				EditSettings = filterCell
				,
				AllowSorting = DevExpress.Utils.DefaultBoolean.True
			});

			view = new DevExpress.Xpf.Grid.TableView();
			view.ShowDataNavigator = true;
			// Limits the navigator to a single button that deletes the focused row.
			view.DataNavigatorButtons = DevExpress.Xpf.Grid.NavigatorButtonType.DeleteFocusedRow;
			view.AutoWidth = true;
			view.ShowGroupPanel = false;
			colorsGrid.View = view;
			view.NewItemRowPosition = DevExpress.Xpf.Grid.NewItemRowPosition.Bottom;
			colorsGrid.SelectionMode = DevExpress.Xpf.Grid.MultiSelectMode.Row;
			var dragDropManager = new DevExpress.Xpf.Grid.GridDragDropManager()
			{
				AllowDrag = true,
				AllowDrop = true
			};
			// Marks the event handled and allows a drop only when every dragged row is a
			// GridColor.
			dragDropManager.DragOver += (s, e) =>
			{
				e.Handled = true;
				e.AllowDrop = e.DraggedRows.Cast<object>().All(x => x is GridColor);
			};
			DevExpress.Mvvm.UI.Interactivity.Interaction.GetBehaviors(colorsGrid).Add(dragDropManager);
		}

		private DevExpress.Xpf.Grid.GridControl colorsGrid;
		private DevExpress.Xpf.Grid.TableView view;

		private DevExpress.Xpf.Editors.Settings.ComboBoxEditSettings columns;

		private void AddDeleteButton()
		{
			var deleteButton = new BarButtonItem
			{
				Alignment = BarItemAlignment.Far,
				BarItemDisplayMode = BarItemDisplayMode.ContentAndGlyph,
				Content = Languages.GetLocalizedString("deleteButton", ""),
				Glyph = DXImageHelper.GetImageSource("Delete", DevExpress.Utils.Design.ImageSize.Size16x16, DevExpress.Utils.Design.ImageType.Colored)
			};
			deleteButton.ItemClick += (s, e) =>
			{
				view.DeleteRow(view.FocusedRowHandle);
			};
			AddButton(deleteButton);
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			// Skips deletion while a cell editor is open, so the Delete key still removes text
			// inside that cell; base handling runs in both cases.
			if (e.Key == Key.Delete && !view.IsEditing)
				view.DeleteRow(view.FocusedRowHandle);

			base.OnPreviewKeyDown(e);
		}

		public Dictionary<string, Type> Properties { get; private set; }

		/// <summary>
		/// Returns false without showing the form when there is no current grid. Because the
		/// BindingList wraps colors itself, grid edits change the caller's list whichever button
		/// closes the dialog.
		/// </summary>
		public static bool ShowDialog(MultiGridEditor grid, List<GridColor> colors)
		{
			var source = grid.GetCurrentGrid();
			if (source != null)
			{
				var properties = new Dictionary<string, Type>();
				foreach (var p in source.Columns)
				{
					// Dictionary.Add throws if two columns share a field name or if a field name
					// is null.
					properties.Add(p.FieldName, p.FieldType);
				}

				var frm = new GridColorsForm();
				frm.columns.ItemsSource = source.Columns.Select(x => x.FieldName);
				frm.colorsGrid.ItemsSource = new BindingList<GridColor>(colors);
				frm.Properties = properties;

				return frm.ShowDialog() == true;
			}

			return false;
		}
	}

	/// <summary>
	/// Browsable(false) hides the raw Layout string from property editors, and ToString returns
	/// Name so lists of layouts show their names.
	/// </summary>
	public class GridViewLayout
	{
		public string Name { get; set; }
		[Browsable(false)]
		public string Layout { get; set; }

		public bool ShowSearch { get; set; }

		public bool ShowFilter { get; set; }

		public List<GridRowFormatting> Formatting { get; set; }

		public string FilterString { get; set; }

		public GridViewLayout()
		{
			Formatting = new List<GridRowFormatting>();
		}

		public override string ToString()
		{
			return Name;
		}
	}

	public class GridRowFormatting
	{
		public string Condition { get; set; }
		public string Color { get; set; }
		public string Column { get; set; }
	}

	public class GridViewLayouts
	{
		/// <summary>
		/// Picks setting rows with a blank user id whose name equals key, ignoring case, and keeps
		/// the one with the highest Id; with rows 5 and 9 matching, row 9's JSON is used. No match
		/// or blank JSON yields a fresh default instance.
		/// </summary>
		public static GridViewLayouts Get(string key)
		{
			string settings = CacheFactory.Get<ConfigurationSetting>()
				.Where(x => string.IsNullOrWhiteSpace(x.UserId) && x.SettingName.Equals(key, StringComparison.InvariantCultureIgnoreCase))
				.OrderByDescending(x => x.Id)
				.Select(x => x.Settings)
				.FirstOrDefault();

			if (!string.IsNullOrWhiteSpace(settings))
			{
				return JsonConvert.DeserializeObject<GridViewLayouts>(settings);
			}

			return new GridViewLayouts();
		}

		/// <summary>
		/// Updates the newest matching shared row or adds one. The key test here is ==, evaluated
		/// by the query provider, so its case rules come from the database rather than the
		/// case-insensitive match in Get.
		/// </summary>
		public void Save(string key)
		{
			using (var ctx = Asms2DbContext.CreateContext())
			{
				var item = ctx.Set<ConfigurationSetting>()
					.Where(x => (x.UserId ?? "").Trim().Length == 0 && x.SettingName == key)
					.OrderByDescending(x => x.Id)
					.FirstOrDefault();

				if (item == null)
				{
					item = ctx.AddNew<ConfigurationSetting>();
					item.SettingName = key;
				}
				else
				{
					// Marks every property of the existing row as changed so the whole row is
					// written.
					ctx.Entry(item).State = System.Data.Entity.EntityState.Modified;
				}

				item.SettingType = "UI";
				item.SettingFormat = "JSON";
				item.Settings = JsonConvert.SerializeObject(this);

				ctx.SaveChanges();

				// Runs after SaveChanges so a newly added row is invalidated under its stored Id.
				CacheFactory.Invalidate<ConfigurationSetting>(item.Id);
			}
		}

		/// <summary>
		/// Gives a fresh instance, as returned by Get when nothing is stored, no null members.
		/// </summary>
		public GridViewLayouts()
		{
			DefaultLayout = new GridViewLayout() { Name = "Default" };
			Layouts = new List<GridViewLayout>();
			Formatting = new List<GridRowFormatting>();
			this.AutoRefreshDelay = TimeSpan.Zero;
		}
		public TimeSpan AutoRefreshDelay { get; set; }
		public GridViewLayout DefaultLayout { get; set; }
		public List<GridViewLayout> Layouts { get; set; }

		public string DefaultFilter { get; set; }

		/// <summary>
		/// Lazily yields DefaultLayout first, then Layouts in list order; two saved layouts give
		/// three items.
		/// </summary>
		public IEnumerable<GridViewLayout> GetAllLayouts()
		{
			yield return DefaultLayout;
			foreach (var l in Layouts)
				yield return l;
		}

		public List<GridRowFormatting> Formatting { get; set; }
	}
}
