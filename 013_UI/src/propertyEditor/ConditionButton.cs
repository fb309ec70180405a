/*
 * A DevExpress button editor for property-grid rows that lets the user build a condition,
 * expression or Liquid template in a dialog instead of typing it. A click finds the owning editor
 * and the row object through PropertyEditorHelper, then picks a branch by the row's runtime type.
 * Each branch builds or fetches a sample object for that row's context and hands it to
 * MainWindow.changeValueCondition, ExpressionEditorJs or AdvancedLiquidEditor. The dialog's text
 * is written back to EditValue only when the dialog reports success, and immediate posting sends
 * it to the bound property at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using Sydevan.CAM.Converter;
using Sydevan.CAM.CommonImport.Entities;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PostProcMapping;
using Sydevan.XML;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.Filters;
using Sydevan.CAM.CommonExport.Interfaces;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation;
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
using UI.Properties;
using UI.WindowControls;

namespace UI.propertyEditor
{
    public class ConditionButton : ButtonEdit
    {
        /// <summary>
        /// Backing store for Extensions, registered with an empty-string default rather than null.
        /// </summary>
        public static readonly DependencyProperty ExtensionsProperty =
            DependencyProperty.Register("Extensions", typeof(String), typeof(ConditionButton), new PropertyMetadata(string.Empty));

        public String Extensions
        {
            get { return (String)GetValue(ExtensionsProperty); }
            set { SetValue(ExtensionsProperty, value); }
        }

        public ConditionButton()
        {
            // The built-in button is turned off, and the image button created below is marked as
            // the default button, so its click runs openDropDown.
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
            EditValueChanged += ConditionButton_EditValueChanged;
            // Immediate posting makes each EditValue change reach the bound source right away
            // instead of when focus leaves the editor.
            EditValuePostMode = PostMode.Immediate;
        }

        private void ConditionButton_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            
        }

        /// <summary>
        /// Dispatches on the row object's type, testing in the order written. Rows of any unlisted
        /// type fall through to the final else and are left unchanged.
        /// </summary>
        private void openDropDown(object sender, RoutedEventArgs e)
        {
            var edit = BaseEdit.GetOwnerEdit(sender as DependencyObject);
            // The editor is focused and switched to immediate posting before any dialog opens, so
            // a value assigned after the dialog is committed to the row at once.
            edit.EditCore.Focus();
            edit.EditValuePostMode = PostMode.Immediate;
            var rowInfo = PropertyEditorHelper.GetRowInfo(sender);
            // Without a row object there is no context to build the dialog from, so the click is
            // ignored.
            if (rowInfo == null) return;
            if (rowInfo is Rule rule)
            {
                var instance = rule.GetObjectInstance();

                // A rule with no object instance cannot be evaluated, so a warning is shown and
                // the current condition is kept.
                if (instance == null)
                {
                    MessageBox.Show(UI.Properties.Resources.UI_Dialog_MessageBox_MissingInfoCondition, UI.Properties.Resources.UI_Dialog_MessageBox_IncompleteData, MessageBoxButton.OK,
                                    MessageBoxImage.Warning);
                    return;
                }

                string result;
                // The row's condition member is read through dynamic at runtime and passed as the
                // starting formula for the dialog.
                if (MainWindow.changeValueCondition(instance, out result, ((dynamic)rowInfo).condition, level: 2))
                {
                    edit.EditValue = result;
                }
            }
            else if (rowInfo is DxfInput dxf)
            {
                // DXF rows use their entity as the expression context and their stored Expression
                // as the starting text. With no entity, a warning is shown instead.
                var x = dxf.EntityObject;

                if (x == null)
                {
                    MessageBox.Show(UI.Properties.Resources.UI_ConditionButton_MissingInformation_Message, UI.Properties.Resources.UI_ConditionButton_MissingInformation_Title, MessageBoxButton.OK,
                                    MessageBoxImage.Warning);
                    return;
                }

                string result;
                if (MainWindow.changeValueCondition(x, out result,dxf.Expression, level: 2))
                {
                    edit.EditValue = result;
                }
            }
            else if (rowInfo is MachineSettings machSett)
            {
                string result;
                // Machine settings have no instance of their own, so a newly created Draw
                // operation serves as the sample object, and the property provider's display text
                // is the initial formula.
                if (MainWindow.changeValueCondition(Activator.CreateInstance(typeof(Sydevan.CAM.R41.Entities.Operations.Draw)), out result, PropertyProvider.DisplayText))
                {
                    edit.EditValue = result;
                }
            }
            else if (rowInfo is Grouping groupingClass)
            {
                var instance = groupingClass.GetFilterObject();

                string result;
                // When a grouping yields no filter object, the dialog is not opened at all.
                if (instance != null && MainWindow.changeValueCondition(instance, out result, PropertyProvider.DisplayText))
                {
                    edit.EditValue = result;
                }
            }
            else if (rowInfo is OperationLevelFilter)
            {
                // Operation-, part- and layout-level filters each get a fresh default instance of
                // the matching optimizer result type as their context.
                var type = typeof(SydevanOptimizerProjectResultPartDraw);
                string result;
                if (type != null && MainWindow.changeValueCondition(Activator.CreateInstance(type), out result, PropertyProvider.DisplayText))
                {
                    edit.EditValue = result;
                }
            }
            else if (rowInfo is PartLevelFilter)
            {
                var type = typeof(SydevanOptimizerProjectResultPart);
                string result;
                if (type != null && MainWindow.changeValueCondition(Activator.CreateInstance(type), out result, PropertyProvider.DisplayText))
                {
                    edit.EditValue = result;
                }
            }
            else if (rowInfo is LayoutFilter)
            {
                var type = typeof(SydevanOptimizerProjectResultLayout);
                string result;
                if (type != null && MainWindow.changeValueCondition(Activator.CreateInstance(type), out result, PropertyProvider.DisplayText))
                {
                    edit.EditValue = result;
                }
            }
            else if (rowInfo is IPocketCalc || rowInfo is HorizontalSplit)
            {
                // Pocket calculations and horizontal splits use the classic condition dialog in
                // every expression context except ASF_TS, which opens the JavaScript editor
                // instead.
                if (MainWindow.ParentWindow.GetExpressionContext() != ExpressionEditorEnt.ExpressionContext.ASF_TS)
                {
                    string result;
                    if (MainWindow.changeValueCondition(ResultOptimizerLayout.toCustomObject<ResultOptimizerOperation>(true), out result, PropertyProvider.DisplayText))
                    {
                        edit.EditValue = result;
                    }
                }
                else
                {
                    // The JavaScript context is built from an operation context, the editor's
                    // current display text and the global constant values; no user script or
                    // script info is supplied.
                    var ctx = Expressions.ContextGenerator.GetContext(new Sydevan.CAM.ASF.ExpressionContext.JavaScriptOperationContextCAM(), edit.DisplayText, null, null, CustomSettings.Settings.ConstantValues);
                    var window = new UI.windows.ExpressionEditorJs(ctx);

                    window.ShowDialog();

                    if (window.Success)
                    {
                        edit.EditValue = window.Result;
                    }
                }
            }
            else if (rowInfo is OnionStepPTP onion)
            {
                var layout = new ResultOptimizerPart();
                layout.getBaseObject();
                string result;
                if (MainWindow.changeValueCondition(layout, out result, PropertyProvider.DisplayText))
                {
                    edit.EditValue = result;
                }
            }
            else if (rowInfo is HeaderInfo hfinfo)
            {


                // Header and footer rows split three ways: ASF_TS uses a TypeScript layout context
                // built from example layout data, ASF_2D throws NotSupportedException, and any
                // other context uses a base optimizer part.
                if (MainWindow.ParentWindow.GetExpressionContext() == ExpressionEditorEnt.ExpressionContext.ASF_TS)
                {
                    var x = new Sydevan.CAM.ASF.ExpressionContext.JavaScriptLayoutTsContextCAM(Expressions.ContextASFExamples.GetLayout());

                    switch (hfinfo.HeaderInfoType)
                    {
                        // After a successful edit the method returns at once. A cancelled dialog
                        // breaks out of the switch and leaves the value unchanged.
                        case HeaderInfoType.Replace:
                            var ctx = Expressions.ContextGenerator.GetContext(x, edit.DisplayText, null, null, CustomSettings.Settings.ConstantValues);
                            var window = new UI.windows.ExpressionEditorJs(ctx);

                            window.ShowDialog();

                            if (window.Success)
                            {
                                edit.EditValue = window.Result;
                                return;
                            }
                            break;

                        case HeaderInfoType.Liquid:

                            var val = hfinfo?.Value;
                            // A Liquid header with no Type throws InvalidDataException before any
                            // editor opens.
                            if (hfinfo.Type == null)
                            {
                                throw new InvalidDataException("Cannot replace value of unknown type");
                            }
                            if (String.IsNullOrEmpty(val))
                            {
                                val = hfinfo.GetDefault(hfinfo.Section);
                            }
                            if (String.IsNullOrEmpty(val))
                            {
                                val = "Enter your custom Header / Footer ...";
                            }

                            // The Liquid editor is given the layout context and the current
                            // EditValue text, which is null when the field is empty.
                            var win = new AdvancedLiquidEditor(x, edit.EditValue?.ToString());

                            win.ShowDialog();

                            if (win.Success)
                            {
                                edit.EditValue = win.ResultString;
                                return;
                            }
                            break;
                    }
                }
                else if (MainWindow.ParentWindow.GetExpressionContext() == ExpressionEditorEnt.ExpressionContext.ASF_2D)
                {
                    throw new NotSupportedException("Expressions on 2D ASF context not yet supported for conditions");
                }
                else
                {
                    // In the classic context, one base part object is the data model for both the
                    // condition dialog and the Liquid editor.
                    var layout = new ResultOptimizerPart();
                    layout.getBaseObject();

                    switch (hfinfo.HeaderInfoType)
                    {
                        case HeaderInfoType.Replace:
                            string result;
                            if (MainWindow.changeValueCondition(layout, out result, PropertyProvider.DisplayText))
                            {
                                edit.EditValue = result;
                                return;
                            }
                            break;

                        case HeaderInfoType.Liquid:

                            var val = hfinfo?.Value;
                            if (hfinfo.Type == null)
                            {
                                throw new InvalidDataException("Cannot replace value of unknown type");
                            }
                            if (String.IsNullOrEmpty(val))
                            {
                                val = hfinfo.GetDefault(hfinfo.Section);
                            }
                            if (String.IsNullOrEmpty(val))
                            {
                                val = "Enter your custom Header / Footer ...";
                            }

                            var win = new AdvancedLiquidEditor(layout, edit.EditValue?.ToString());

                            win.ShowDialog();

                            if (win.Success)
                            {
                                edit.EditValue = win.ResultString;
                                return;
                            }
                            break;
                    }
                }
            }
            else if (rowInfo is Reporting reporting)
            {
                // Reporting depends on the current machine's export type. If there is no machine,
                // no type, or a name that does not parse as ExportFileType, the click does
                // nothing.
                var mType = MainWindow.ParentWindow.WC_Machine.GetCurrentInfoMachine()?.ExportType;
                if (String.IsNullOrEmpty(mType) || !Enum.TryParse<ExportFileType>(mType,out var TypeofExport))
                    return;

                // Only a null template falls back to the export type's default; an empty-string
                // template is kept and edited as it is.
                var val = reporting.ReportTemplate ?? Reporting.GetDefault(TypeofExport);

                // The exporter is chosen from the export type and the machine's nesting flag,
                // which counts as false when no machine info is available.
                var exporter = Sydevan.CAM.Converter.Export.GetExportFile(TypeofExport, MainWindow.ParentWindow.WC_Machine.GetCurrentInfoMachine()?.IsNesting ?? false);

                var part = new ResultOptimizerPart();
                part.getBaseObject();

                // Two mock export results share the same sample part and exporter and differ only
                // in file path. Each path ends with the exporter's extension, so the template can
                // be previewed over several output files.
                var win = new AdvancedLiquidEditor(new List<Expressions.ExportResultCncMock>()
                {
                    new Expressions.ExportResultCncMock()
                    {
                        Path = @"C:\temp\myfirstFile" + exporter.GetFileExtension(),
                        Export = exporter,
                        Header = exporter.GetHeader()?.ToString(),
                        IsNesting = false,
                        input = part
                    },
                    new Expressions.ExportResultCncMock()
                    {
                        Path = @"C:\temp\mySecondFile" + exporter.GetFileExtension(),
                        Export = exporter,
                        Header = exporter.GetHeader()?.ToString(),
                        IsNesting = false,
                        input = part
                    }
                }, 
                    val);

                ((Window)win).ShowDialog();
 
                if (win.Success)
                {
                    edit.EditValue = win.ResultString;
                }
            }
            else if (rowInfo is PostProcessorMapping)
            {
                string test;
                // Post-processor mappings use a new part draw as context, with the display text
                // passed as currentFormula.
                if (MainWindow.changeValueCondition(new SydevanOptimizerProjectResultPartDraw(), out test, currentFormula: PropertyProvider.DisplayText))
                {
                    edit.EditValue = test;
                }
            }
            else if (rowInfo is CustomAttribute cAtt)
            {
                // Custom attributes are edited against a base optimizer operation prepared by
                // getBaseObject.
                var obj = new ResultOptimizerOperation();
                obj.getBaseObject();

                string result;
                if (MainWindow.changeValueCondition(obj, out result, PropertyProvider.DisplayText))
                {
                    edit.EditValue = result;
                }
            }
            else
            {
                return;
            }
        }
    }
}
