/*
 * Opens a modal grid editor over one table and returns the selected id when the dialog ends with a
 * true result. Edit derives the title from the filter or the table name. It then configures a
 * MultiGridEditor whose rows come from a thread-context query. The toolbar callbacks call refresh,
 * delete and save on that editor.
 */
using Sydevan.Asms2;
using Sydevan.Asms2.Localization;
using Sydevan.Data;
using Sydevan.Data.Cache;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Sydevan.UI.Modal
{
	public class GridEditDialog : Dialog
	{
		private MultiGridEditor editor;

		/// <summary>
		/// Callbacks give the button's result: Apply gives true only after a successful save,
		/// Cancel gives false, and Refresh, Delete and failed saves give null.
		/// </summary>
		protected GridEditDialog()
		{
			AddButton(Languages.GetLocalizedString("refresh", ""), (Dialog x) =>
			{
				editor.RefreshData();
				return (bool?)null;
			}).Glyph = DXImageHelper.GetImageSource("Refresh", DevExpress.Utils.Design.ImageSize.Size16x16, DevExpress.Utils.Design.ImageType.Colored);
			AddButton("Delete", Delete).Glyph = DXImageHelper.GetImageSource("Delete", DevExpress.Utils.Design.ImageSize.Size16x16, DevExpress.Utils.Design.ImageType.Colored);
			AddButton("Apply", Apply).Glyph = DXImageHelper.GetImageSource("Apply", DevExpress.Utils.Design.ImageSize.Size16x16, DevExpress.Utils.Design.ImageType.Colored);
			AddButton("Cancel", Cancel).Glyph = DXImageHelper.GetImageSource("Cancel", DevExpress.Utils.Design.ImageSize.Size16x16, DevExpress.Utils.Design.ImageType.Colored);
		}

		bool? Cancel(Dialog arg)
		{
			return false;
		}

		async Task<bool?> Delete(Dialog arg)
		{
			await editor.Delete();
			return null;
		}

		async Task<bool?> Apply(Dialog arg)
		{
			if (await editor.Save(false))
				return true;
			else
				return null;
		}

		public static int? Edit(string tableName, string filter, int? selectedId, params string[] exceptPproperties)
		{
			string title = $"Edit {tableName}";
			// A filter such as LookupTableId = 12 has its = after position 0, so the text after
			// the first = is trimmed and parsed to 12; non-numeric text makes int.Parse throw.
			if ((filter ?? "").IndexOf('=') > 0)
			{
				if (filter.Contains("LookupTableId", StringComparison.InvariantCultureIgnoreCase))
				{
					var table = CacheFactory.Get<LookupTable>(int.Parse(filter.Substring(filter.IndexOf("=") + 1).Trim()));
					title = $"Edit Lookup Table {table.Name}";
				}
				else if (tableName.Equals("Product", StringComparison.InvariantCultureIgnoreCase) ||
					tableName.Equals("Location", StringComparison.InvariantCultureIgnoreCase))
				{
					var table = CacheFactory.Get<PropertySetTable>(int.Parse(filter.Substring(filter.IndexOf("=") + 1).Trim()));
					title = $"Edit {table.Translation}";
				}
			}
			else
			{
				// Reached when the filter is null or has no = after its first character; the title
				// names a matching property set if one exists.
				var table = CacheFactory.Get<PropertySetTable>()
					.FirstOrDefault(x => x.Type == PropertySetTable.EntityTypes.PROPERTYSET && tableName.Equals(x.Name, StringComparison.InvariantCultureIgnoreCase));

				if (table != null)
				{
					title = $"Edit Property Set {table.Translation}";
				}
			}

			var frm = new GridEditDialog();
			frm.Title = title;

			frm.editor = new MultiGridEditor();
			frm.editor.ExceptProperties.UnionWith(exceptPproperties);
			frm.editor.SelectedId = selectedId;
			frm.editor.Filter = filter;
			// The query is built from the thread's context each time the editor calls the factory.
			frm.editor.Factory = () => Asms2DbContext.GetThreadContext().SetNoInclude(tableName);
			frm.SizeToContent = SizeToContent.Manual;
			frm.contentRow.MaxHeight = SystemParameters.PrimaryScreenHeight;
			frm.Width = 800;
			frm.Height = 600;

			frm.grid.Children.Add(frm.editor);
			if (frm.ShowDialog() == true)
				return frm.editor.SelectedId;
			else
				return null;
		}
	}
}
