/*
 * A property-editor combo box that accepts typed text and refills its choices whenever it gets
 * focus. It resolves the owning editor and the row object from the sender, then branches on the
 * row object's type: DXF type keys, property names of a grouping rule's draw type, CNC parameters,
 * machines, optimizer part parameters, draw type keys, or names from a property configuration.
 * Branches are tried in order and only the first matching type runs; each writes the selection
 * back to the owning editor's EditValue.
 */
using Sydevan.CAM.ConvertDXF;
using Sydevan.CAM.DXF;
using Sydevan.CAM.R41.Entities.Operations;
using DevExpress.Xpf.Editors;

using System;
using System.Linq;

using System.Windows;

using Sydevan.CAM.CommonExport.Entities.Machines.MachSettings;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.DefaultMap;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.Filters;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.Grouping;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PostProcMapping;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.OnionSkins;
using Sydevan.CAM.CommonExport.Entities.Saws;
using Sydevan.CAM.Converter;

namespace UI.propertyEditor
{
    public class ComboDxfTypes : ComboBoxEdit
    {
        #region PropertyChangedEvent

        public static readonly DependencyProperty ExtensionsProperty = DependencyProperty.Register(nameof(Extensions), typeof(string), typeof(ComboDxfTypes), new PropertyMetadata(string.Empty));

        public string Extensions
        {
            get => (string) GetValue(ExtensionsProperty);
            set => SetValue(ExtensionsProperty, value);
        }

        #endregion

        public ComboDxfTypes()
        {
            this.GotFocus += openDropDown;
            // Text entry is allowed and is not validated on each keystroke, so a value outside the
            // list can be typed in.
            this.IsTextEditable = true;
            this.ValidateOnTextInput = false;
        }

        private void openDropDown(object sender, RoutedEventArgs e)
        {
            var editor = GetOwnerEdit(sender as DependencyObject);
            var dependentProperty = PropertyEditorHelper.GetRowInfo(sender);

            if (dependentProperty == null) return;
            if (editor == null) return;

            if (dependentProperty is Rule_Dxf)
            {
                ItemsSource = Dxf.AllTypes.Select(x => x.Key).OrderBy(x => x);
                // When the selection differs from EditValue ignoring case, the rule's selection is
                // also reset to null after EditValue takes the new value.
                if (SelectedIndex > -1 && !SelectedItem.ToString().Equals(editor.EditValue?.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    editor.EditValue = SelectedItem;
                    ((Rule_Dxf) dependentProperty).selection = null;
                }
            }
            else if (dependentProperty is GroupingRule gr)
            {
                //zuerst DrawType auslesen

                if (!string.IsNullOrEmpty(gr.drawType))
                {
                    // A failed lookup yields the default pair whose Key is null, which the next
                    // check rejects; then, as with an empty drawType, ItemsSource keeps its
                    // previous list.
                    var drawType = Draw.allTypes.FirstOrDefault(x => x.Key.Equals(gr.drawType, StringComparison.InvariantCultureIgnoreCase));
                    if (drawType.Key != null)
                        this.ItemsSource = drawType.Value.GetProperties().Select(x => x.Name);
                }

                if (SelectedIndex > -1)
                {
                    editor.EditValue = SelectedItem;
                }
            }
            else if (dependentProperty is DefaultMapping dm)
            {
                // The null-conditional OrderBy keeps a null parameter list null, so the check
                // below skips it; IsNesting defaults to false without a current post.
                var list = Export.GetCncParams(dm, MainWindow.ParentWindow.WC_ProductionPost.GetCurrent()?.IsNesting??false)?.OrderBy(x=>x);
                if (list != null)
                {
                    this.ItemsSource = list;
                    if (SelectedIndex > -1)
                    {
                        editor.EditValue = SelectedItem;
                    }
                }
            }
            else if (dependentProperty is PostSettings ||
                     dependentProperty is MachineSettings)
            {
                // PostSettings and MachineSettings rows both pick a machine, and the editor stores
                // that machine's Path.
                this.ItemsSource = InfoMachine.GetAllMachines();
                if (SelectedIndex > -1)
                {
                    editor.EditValue = (SelectedItem as InfoMachine).Path;
                }
            }
            else if (dependentProperty is PartLevelFilter ||
                     dependentProperty is OperationLevelFilter ||
                     dependentProperty is LayoutFilter)
            {
                // All three filter kinds share the parameter list built from the optimizer result
                // part type.
                this.ItemsSource = FeedbackOpti.getParams(typeof(Sydevan.XML.SydevanOptimizerProjectResultPart));
                if (SelectedIndex > -1)
                {
                    editor.EditValue = SelectedItem.ToString();
                }
            }
            else if (dependentProperty is PostProcessorMapping)
            {
                this.ItemsSource = Draw.allTypes.Select(x => x.Key).OrderBy(x => x);
                if (SelectedIndex > -1)
                {
                    editor.EditValue = SelectedItem.ToString();
                }
            }
            else if (dependentProperty is PropertyConfigurationBase pcb)
            {
                // Takes any row object derived from PropertyConfigurationBase that none of the
                // earlier branches matched.
                var list = pcb.GetPropertyNames().ToList();
                if (list != null)
                {
                    this.ItemsSource = list;
                    if (SelectedIndex > -1)
                    {
                        editor.EditValue = SelectedItem;
                    }
                }
            }
        }
    }
}
