/*
 * A read-only combo box for property-grid rows that rebuilds its item list each time it gains
 * focus. It picks the list by the type of the row object that PropertyEditorHelper returns for the
 * sender. The sources are DXF mappings plus matching custom classes, operation or drawing type
 * names, export or nesting types from the registry, reflected XML result property names, filter
 * parameters, or header parameters. After filling the list, most branches copy the selected item
 * into the owning editor's EditValue. The filtered drawing-name list is cached in a static
 * property that every instance shares.
 */
using Sydevan.CAM.ASF.Entities.Operations;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.Common.Entities.HeaderFooter;
using Sydevan.CAM.CommonExport.Entities.Machines.MachSettings;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.Filters;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.Generic;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.Grouping;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.OnionSkins;
using Sydevan.CAM.CommonImport.Entities;
using Sydevan.CAM.Converter;
using Sydevan.CAM.ConvertDXF;
using Sydevan.CAM.ConvertHOP;
using Sydevan.CAM.Expressions;
using Sydevan.CAM.Generic;
using Sydevan.CAM.R41.Entities.Operations;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using UI.Properties;
using XML = Sydevan.XML;

namespace UI.propertyEditor
{
    public class ComboboxSydevanType : ComboBoxEdit
    {
        /// <summary>
        /// Definition DependencyProperties for extensions
        /// </summary>
        public static readonly DependencyProperty ExtensionsProperty = DependencyProperty.Register(
                                "Extensions", typeof(string), typeof(ComboboxSydevanType),
                                new PropertyMetadata(string.Empty));


        /// <summary>
        /// Text for extensions
        /// </summary>
        public string Extensions
        {
            set { this.SetValue(ExtensionsProperty, value); }
            get { return (string)this.GetValue(ExtensionsProperty); }
        }


        /// <summary>
        /// The list is rebuilt whenever the cache is null or empty. The cached value is a deferred
        /// LINQ query, so each enumeration reads Draw.allTypes.Keys again.
        /// </summary>
        private static IOrderedEnumerable<string> ExposedDrawNames
        {
            get
            {
                if (_ExposedDrawNames == null || !_ExposedDrawNames.Any())
                {
                    var ignore = new List<string>() { "BOUNDING_RECTANGLE", "PARTINFO", "GEOPATHPIECE", "IGNORE", "TOOLINFO" };
                    // Except drops the five listed names and also removes duplicate keys. POCKET
                    // is then added before sorting.
                    _ExposedDrawNames = Draw.allTypes.Keys
                            .Except(ignore) //remove passthrough & obsolete
                            .Concat(new List<string>() { "POCKET" }) //Pocket must be recognized
                            .OrderBy(x => x);
                }
                return _ExposedDrawNames;
            }
        }

        private static IOrderedEnumerable<string> _ExposedDrawNames { get; set; }

        public ComboboxSydevanType()
        {

            // The items are filled here rather than in the constructor, so they reflect the row's
            // current state each time the editor gains focus.
            this.GotFocus += openDropDown;
            // Only HeaderInfo rows switch text entry on.
            IsTextEditable = false;
        }

        private void openDropDown(object sender, RoutedEventArgs e)
        {
            // Both the owning editor, which receives the chosen value, and the row object are
            // required; without either, nothing changes.
            BaseEdit b = BaseEdit.GetOwnerEdit((DependencyObject)sender);

            object editor_data = PropertyEditorHelper.GetRowInfo(sender);
            if (b == null || editor_data == null)
                return;

            if (editor_data is Rule_Dxf ruleDxf)
            {
                // The mapping is matched to the rule's object type without regard to case.
                Mapping m = Template_Dxf.MappingDxfSydevan.FirstOrDefault(w => w.objectType.Equals(ruleDxf.objectType, StringComparison.InvariantCultureIgnoreCase));
                if (m != null)
                {
                    List<string> objectTypes = new(m.sydevanType);
                    // Add Custom Layers
                    if (ruleDxf.parent?.customClasses != null) objectTypes.AddRange(ruleDxf.parent.customClasses.Where(x => x.typeName.Equals(ruleDxf.objectType, StringComparison.InvariantCultureIgnoreCase)).Select(x => x.Name));

                    // Entries are upper-cased, and CUSTOM and IGNORE always come last.
                    var list = objectTypes.Select(x => x.ToUpper()).ToList();
                    list.Add("CUSTOM");
                    list.Add("IGNORE");
                    ItemsSource = list;
                }
                else
                {

                    ItemsSource = new List<string>() { "IGNORE", "CUSTOM" }.AsEnumerable();
                }
                // The value is written back only when it differs in more than case. For example,
                // "pocket" against a selected "POCKET" is left as it is.
                if (SelectedIndex > -1 && !SelectedItem.ToString().Equals(b.EditValue.ToString(), StringComparison.InvariantCultureIgnoreCase)) b.EditValue = SelectedItem;
            }
            else if (editor_data is GroupingRule || editor_data is ConversionDefinition)
            {
                // In the preCalc expression context the filtered drawing names are offered;
                // otherwise all operation type keys are offered, sorted.
                ItemsSource = MainWindow.ParentWindow.GetExpressionContext() == ExpressionEditorEnt.ExpressionContext.preCalc ? ExposedDrawNames : OperationBase.AllTypes.Keys.OrderBy(x => x);
                if (SelectedIndex > -1) b.EditValue = SelectedItem;
            }
            else if (editor_data is UnitSettings unit)
            {
                // Nesting units get the nesting list and other units the export list. If any link
                // in the registry chain is null, the previous ItemsSource stays.
                var supportedTypes = unit.isNesting ? MainWindow.Registry?.Alx_Content?.GetSupportedNesting() : MainWindow.Registry?.Alx_Content?.GetSupportedExport();
                if (supportedTypes is not null)
                {
                    ItemsSource = supportedTypes;
                    if (SelectedIndex > -1) b.EditValue = SelectedItem;
                }
            }
            else if (editor_data is PostSettings post)
            {
                var supportedTypes = MainWindow.Registry?.Alx_Content?.GetSupportedExport();
                if (supportedTypes is not null)
                {
                    ItemsSource = supportedTypes;
                    if (SelectedIndex > -1) b.EditValue = SelectedItem;
                }
            }
            else if (editor_data is PreCalc precalc)
            {
                // Offers the public property names of the XML result part-draw class, found by
                // reflection.
                ItemsSource = typeof(XML.SydevanOptimizerProjectResultPartDraw).GetProperties().Select(x => x.Name);
                if (SelectedIndex > -1) b.EditValue = SelectedItem;
            }
            else if (editor_data is PartLevelFilter plf || editor_data is OperationLevelFilter olf || editor_data is LayoutFilter llf)
            {
                ItemsSource = FeedbackOpti.getParams(typeof(XML.SydevanOptimizerProjectResultLayout));
                // Filter rows store the selection as a string, not as the item object.
                if (SelectedIndex > -1) b.EditValue = SelectedItem.ToString();
            }
            else if (editor_data is HeaderInfo headerInfo)
            {
                IsTextEditable = true;
                if (!string.IsNullOrEmpty(headerInfo.Type))
                {
                    // Dots are trimmed from both ends before parsing, so ".X." parses as "X". If
                    // parsing fails, the earlier ItemsSource is kept.
                    if (Enum.TryParse(headerInfo.Type?.Trim('.'), out ExportFileType eft))
                    {

                        // The section decides header versus footer parameters. The nesting flag
                        // comes from the current production post and is false when there is none.
                        // A null result becomes an empty list.
                        ItemsSource = Export.GetHeaderParams(eft, headerInfo.Section == Sections.Header, MainWindow.ParentWindow.WC_ProductionPost.GetCurrent()?.IsNesting ?? false) ?? new List<string>();
                    }

                    if (SelectedIndex > -1) b.EditValue = SelectedItem.ToString();

                }
            }
        }

    }
}
