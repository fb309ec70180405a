/*
 * A read-only DevExpress combo box for the property editor whose choices are loaded each time it
 * gets focus. The focus handler finds the owning editor and the row object for the sender, then
 * picks a list by the row object's runtime type: GeoPathPiece property names, mapping or grouping
 * objects, production posts, draw type keys, or names from optimizer result types. After filling
 * ItemsSource it writes the current selection back to the owning editor's EditValue.
 */
using DevExpress.Xpf.Editors;

using System;
using System.Linq;
using System.Windows;

using Sydevan.CAM.CommonExport.Entities.ProductionPosts;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.DefaultMap;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.Filters;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.SplitFiles;
using Sydevan.CAM.CommonImport.Entities;
using Sydevan.CAM.Converter;
using Sydevan.CAM.R41.Entities.Operations;

namespace UI.propertyEditor
{
    public class ComboBoxLine : ComboBoxEdit
    {
        #region PropertyChangedEvent

        public static readonly DependencyProperty ExtensionsProperty = DependencyProperty.Register(nameof(Extensions), typeof(string), typeof(ComboBoxLine), new PropertyMetadata(string.Empty));

        public string Extensions
        {
            get => (string) GetValue(ExtensionsProperty);
            set => SetValue(ExtensionsProperty, value);
        }

        /// <summary>
        /// Names of GeoPathPiece's public properties typed string, int or double, sorted
        /// alphabetically and shared by all instances; the cached value is a deferred LINQ query,
        /// so each enumeration reflects over the type again, and it is rebuilt whenever it is null
        /// or yields no names.
        /// </summary>
        private static IOrderedEnumerable<string> GeoPropertyNames
        {
            get
            {
                if (_GeoPropertyNames == null ||!_GeoPropertyNames.Any())
                {
                    _GeoPropertyNames = typeof(GeoPathPiece).GetProperties()
                        .Where(y=> y.PropertyType == typeof(string) || y.PropertyType == typeof(int) || y.PropertyType == typeof(double))
                        .Select(x => x.Name)
                        .OrderBy(x => x);
                }

                    return _GeoPropertyNames;
            }
        }

        private static IOrderedEnumerable<string> _GeoPropertyNames { get;  set; }

        #endregion

        public ComboBoxLine()
        {
            // Items are loaded on focus rather than here, because which list applies depends on
            // the row object found from the sender at focus time.
            this.GotFocus += openDropDown;
            // Users can only pick from the list, not type free text.
            this.IsTextEditable = false;
        }

        private void openDropDown(object sender, RoutedEventArgs e)
        {
            var editor = GetOwnerEdit(sender as DependencyObject);
            
            var dependentProperty = PropertyEditorHelper.GetRowInfo(sender);

            // Without both an owning editor and a row object there is nothing to fill or write
            // back.
            if (editor == null || dependentProperty == null) return;

            if (dependentProperty is OptimizeMilling)
            {
                this.ItemsSource = GeoPropertyNames;

                // EditValue is only overwritten when the selection differs from it ignoring case,
                // e.g. selection 'Abc' with EditValue 'ABC' leaves EditValue untouched.
                if (SelectedIndex > -1 && !SelectedItem.ToString().Equals(editor.EditValue?.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    editor.EditValue = SelectedItem;
                }
            }
            else if (dependentProperty is DefaultMapping dm)
            {
                // IsNesting falls back to false when no production post is current; a null list
                // leaves the previous ItemsSource in place.
                var list = Export.GetObjects(dm, MainWindow.ParentWindow.WC_ProductionPost.GetCurrent()?.IsNesting ?? false);
                if (list != null)
                {
                    this.ItemsSource = list;
                    if (SelectedIndex > -1)
                    {
                        editor.EditValue = SelectedItem;
                    }
                }
            }
            else if (dependentProperty is Grouping)
            {
                var list = ((Grouping)dependentProperty).getObjects();
                if (list != null)
                {
                    this.ItemsSource = list;
                    if (SelectedIndex > -1)
                    {
                        editor.EditValue = SelectedItem;
                    }
                }
            }
            else if (dependentProperty is PostSettings)
            {
                this.ItemsSource = InfoGeneralProductionPost.AllProductionPosts;
                if (SelectedIndex > -1)
                {
                    // The editor stores the selected post's Path rather than the
                    // InfoProductionPost object.
                    editor.EditValue = (SelectedItem as InfoProductionPost).Path;
                }
            }
            else if (dependentProperty is OperationLevelFilter)
            {
                var list = Draw.allTypes.Select(x => x.Key).OrderBy(x => x).ToList();
                // '*' is added after sorting, so it always comes last, e.g. keys B, A become A, B,
                // *.
                list.Add("*");
                this.ItemsSource = list;
                if (SelectedIndex > -1)
                {
                    editor.EditValue = SelectedItem;
                }
            }
            else if (dependentProperty is PreCalcFileSettings)
            {
                // Offers the names of the string-typed properties of the optimizer layout result
                // type; the HorizontalSplit branch does the same for the part type.
                this.ItemsSource =
                    typeof(Sydevan.XML.SydevanOptimizerProjectResultLayout).GetProperties()
                        .Where(x=>x.PropertyType == typeof(string))
                        .Select(x => x.Name);

                if (SelectedIndex > -1)
                {
                    editor.EditValue = ((string) SelectedItem).ToString();
                }
            }
            else if (dependentProperty is HorizontalSplit)
            {
                this.ItemsSource =
                    typeof(Sydevan.XML.SydevanOptimizerProjectResultPart).GetProperties()
                        .Where(x=>x.PropertyType == typeof(string))
                        .Select(x => x.Name);

                if (SelectedIndex > -1)
                {
                    editor.EditValue = ((string) SelectedItem).ToString();
                }
            }
        }
    }
}
