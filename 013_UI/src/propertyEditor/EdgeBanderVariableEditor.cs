/*
 * A button editor for edgebander variables and conditions that opens the condition dialog with a
 * sample object chosen by the row's type. Linked variables get EdgeBanderControl's linked-variable
 * object. Steps, groups, macros and building blocks share the step-tab context. Filters get a
 * layout, part or operation filter context. Each branch returns after its dialog and writes the
 * result only on success, and rows that match no branch are ignored.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using Sydevan.CAM.Converter;
using Sydevan.CAM.CommonImport.Entities;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PostProcMapping;
using Sydevan.XML;
using Sydevan.CAM.CommonImport;
using Sydevan.CAM.Common.Entities.InputOpti;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.OnionSkins;
using Sydevan.CAM.Common.Entities.HeaderFooter;
using Sydevan.CAM.Common.Entities;
using UI.windows.WebBased;
using Sydevan.CAM.Common.Entities.Custom;
using Sydevan.CAM.CommonExport.Entities.Machines.MachSettings;
using netDxf.Entities;
using UI.windows;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.SplitFiles;
using Sydevan.CAM.CommonExport.Entities.EdgeBanders;
using UI.Properties;
using UI.WindowControls;

namespace UI.propertyEditor
{
    public class EdgeBanderVariableEditor:ButtonEdit
    {
        public static readonly DependencyProperty ExtensionsProperty =
            DependencyProperty.Register("Extensions", typeof(String), typeof(EdgeBanderVariableEditor), new PropertyMetadata(string.Empty));
        public String Extensions
        {
            get { return (String)GetValue(ExtensionsProperty); }
            set { SetValue(ExtensionsProperty, value); }
        }
        public EdgeBanderVariableEditor()
        {
            // As in the other button editors, the built-in button is replaced by an image button
            // marked as default, whose click runs openDropDown.
            DefaultButtonClick += openDropDown;
            IsTextEditable = true;
            AllowDefaultButton = false;
            var button = new ButtonInfo();
            button.IsDefaultButton = true;
            button.Content = new System.Windows.Controls.Image()
            {
                Source = DXImageHelper.GetImageSource("Images/Spreadsheet/DefinedNameUseInFormula_16x16.png")
            };
            Buttons.Add(button);
        }

        private void openDropDown(object sender, RoutedEventArgs e)
        {
            var edit = BaseEdit.GetOwnerEdit(sender as DependencyObject);

            var rowInfo = PropertyEditorHelper.GetRowInfo(sender);
            // Both the row object and the owning editor are needed, so the click is ignored if
            // either lookup fails.
            if (rowInfo == null || edit == null) return;

            if (rowInfo is LinkedVariable)
            {
                string result;
                if(MainWindow.changeValueCondition( EdgeBanderControl.GetLinkedVariableObject(),out result, PropertyProvider.DisplayText))
                {
                    edit.EditValue = result;
                }
                return;
            }
            // These four row kinds are all edited against the same step-tab context object, so
            // their formulas see the same fields.
            if (rowInfo is Step || rowInfo is Group || rowInfo is Macro || rowInfo is BuildingBlock)
            {
                string result;
                if (MainWindow.changeValueCondition(EdgeBanderControl.GetContextStepTab(), out result, PropertyProvider.DisplayText))
                {
                    edit.EditValue = result;
                }
                return;
            }
            if (rowInfo is Filter)
            {
                object result;
                // Filter rows are dispatched again on their concrete class. A Filter that is not a
                // layout, part or operation filter throws NotSupportedException naming its type,
                // and no dialog opens.
                switch (rowInfo)
                {
                    case LayoutFilter _:
                        result = EdgeBanderControl.GetContextLayoutFilterTab();
                        break;
                    case PartFilter _:
                        result = EdgeBanderControl.GetContextPartFilterTab();
                        break;
                    case OperationFilter _:
                        result = EdgeBanderControl.GetContextOperationFilterTab();
                        break;
                    default:
                        throw new NotSupportedException("filter of type " + rowInfo.GetType().Name + " is not supported");
                }

                string resultValue;
                // Here result holds the context object, not the formula. The edited formula comes
                // back in resultValue and is written only when the dialog succeeds.
                if (MainWindow.changeValueCondition(result, out resultValue, PropertyProvider.DisplayText))
                {
                    edit.EditValue = resultValue;
                }
                return;
            }
        }
        
    }
}
