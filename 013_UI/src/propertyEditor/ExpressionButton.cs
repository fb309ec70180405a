/*
 * A property-grid ButtonEdit whose icon button opens a value editor chosen by the type of the row
 * being edited and, for several row types, by the main window's current expression context.
 * openDropDown tests the row type in a fixed order. DXF rules edit a cached instance of their
 * object type, and export or nesting settings and part filters get a layout or part context.
 * Operation filters, post-processor mappings and grouping rules get an operation context,
 * template-file rows get a file picker, and onion steps get a part object. Each branch writes to
 * the owning editor's EditValue only when its dialog reports success.
 */
using Sydevan.CAM.ASF.ExpressionContext;
using Sydevan.CAM.Common.Entities.Custom;
using Sydevan.CAM.Common.Entities.InputOpti;
using Sydevan.CAM.CommonExport.Entities.Machines.MachSettings;
using Sydevan.CAM.CommonExport.Entities.Machines.WJ3;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.Filters;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.Grouping;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PostProcMapping;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.OnionSkins;
using Sydevan.CAM.CommonExport.Entities.Saws;
using Sydevan.CAM.CommonExport.Entities.TrueShape.Post;
using Sydevan.CAM.CommonExport.Interfaces;
using Sydevan.CAM.ConvertDXF;
using Sydevan.CAM.DXF;
using Sydevan.CAM.Generic.Common.Entities.Machines;
using Sydevan.CAM.R41.Entities.Operations;
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.LayoutControl;
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using UI.Expressions;
using UI.ExpressionEditorEnt;
using ExpressionContext = UI.ExpressionEditorEnt.ExpressionContext;
using UI.Properties;
using UI.windows;
using UI.windows.WebBased;
using BooleanToVisibilityConverter = DevExpress.Xpf.LayoutControl.BooleanToVisibilityConverter;
using Image = System.Windows.Controls.Image;
using Sydevan.CAM.CommonExport.Entities.Machines;

namespace UI.propertyEditor
{
    /// <summary>
    /// Editor with dropdown button showing the Expression window
    /// </summary>
   public class ExpressionButton : ButtonEdit
    {


        /// <summary>
        /// Backing DependencyProperty for Allowed file extensions
        /// </summary>
        public static readonly DependencyProperty ExtensionsProperty =
            DependencyProperty.Register(nameof(Extensions), typeof(string), typeof(ExpressionButton), new PropertyMetadata(string.Empty));
        /// <summary>
        /// Holds one instance per DXF object type name, made with the parameterless constructor of
        /// the type found in Dxf.AllTypes. It is static, so every ExpressionButton shares it, and
        /// entries are never removed.
        /// </summary>
        private static ConcurrentDictionary<string, object> _DefaultInstancesDXF { get; set; } = new ConcurrentDictionary<string, object>();

        /// <summary>
        /// CLR wrapper over ExtensionsProperty, so the value can be set from XAML or by binding; it
        /// defaults to an empty string.
        /// </summary>
        public string Extensions
        {
            get => (string)GetValue(ExtensionsProperty);
            set => SetValue(ExtensionsProperty, value);
        }

        /// <summary>
        /// The constructor hides the built-in button with AllowDefaultButton false and adds an icon
        /// button marked IsDefaultButton, whose clicks raise DefaultButtonClick.
        /// </summary>
        public ExpressionButton()
        {
            DefaultButtonClick += openDropDown;
            IsTextEditable = true;
            AllowDefaultButton = false;

            // create a new button with the expression icon
            ButtonInfo btn = new ButtonInfo
            {
                IsDefaultButton = true,
                Content = new Image { Source = DXImageHelper.GetImageSource("Images/Spreadsheet/DefinedNameUseInFormula_16x16.png") }
            };
            Buttons.Add(btn);
        }

        /// <summary>
        /// The row type is tested in the order written and the first match wins; a row of any other
        /// type leaves the cell untouched.
        /// </summary>
        private void openDropDown(object sender, RoutedEventArgs e)
        {
            var edit = GetOwnerEdit(sender as DependencyObject);
            object rowInfo = PropertyEditorHelper.GetRowInfo(sender);

            if (rowInfo == null || edit == null)
            {
                return;
            }
            if(rowInfo is Rule_Dxf ruleDxf)
            {
                // GetOrAdd is keyed by ruleDxf.objectType, so all rules with the same object type
                // edit against one stored instance. The Activator call is an argument, so it runs
                // on every click, but only the first result stored for a key is kept.
                var fakeInstance = _DefaultInstancesDXF.GetOrAdd(ruleDxf.objectType, Activator.CreateInstance(Dxf.AllTypes[ruleDxf.objectType]));
                // The current text comes from PropertyProvider.DisplayText; val is written to the
                // cell only when changeValueCondition returns true.
                if (MainWindow.changeValueCondition(fakeInstance, out var val, PropertyProvider.DisplayText))
                {
                    edit.EditValue = val;
                }
            }
            else if (rowInfo is ExportSettings || rowInfo is NestingDefinitions)
            {
                // GetExpressionContext is read again in each condition. With ASF_TS the JavaScript
                // editor opens over a layout context, seeded with the editor's own DisplayText and
                // the constant values.
                if (MainWindow.ParentWindow.GetExpressionContext() == ExpressionContext.ASF_TS)
                {
                    var ExpW = new ExpressionEditorJs(ContextGenerator.GetContext(new JavaScriptLayoutTsContextCAM(), edit.DisplayText, null, null, CustomSettings.Settings.ConstantValues));
                    ExpW.ShowDialog();
                    if (ExpW.Success)
                    {
                        edit.EditValue = ExpW.Result;
                    }
                }
                else if (MainWindow.ParentWindow.GetExpressionContext() == ExpressionContext.ASF_2D)
                {
                    // In the ASF_2D context these row types throw NotSupportedException out of the
                    // click handler instead of opening an editor.
                    throw new NotSupportedException("Expressions on 2D ASF context not yet supported");
                }
                else
                {
                    // Every other context, the default one included, falls back to
                    // changeValueCondition over a ResultOptimizerPart built by toCustomObject with
                    // true.
                    var fakePart = ResultOptimizerLayout.toCustomObject<ResultOptimizerPart>(true);
                    if (MainWindow.changeValueCondition(fakePart, out var val, PropertyProvider.DisplayText))
                    {
                        edit.EditValue = val;
                    }
                }
            }
            else if(rowInfo is PartLevelFilter)
            { 
                // Part filters use the same three-way split as the settings rows above, except
                // that ASF_TS gets a part context instead of a layout context.
                if (MainWindow.ParentWindow.GetExpressionContext() == ExpressionContext.ASF_TS)
                {
                    var ExpW = new ExpressionEditorJs(ContextGenerator.GetContext(new JavaScriptPartContextCAM(), edit.DisplayText, null, null, CustomSettings.Settings.ConstantValues));
                    ExpW.ShowDialog();
                    if (ExpW.Success)
                    {
                        edit.EditValue = ExpW.Result;
                    }
                }
                else if (MainWindow.ParentWindow.GetExpressionContext() == ExpressionContext.ASF_2D)
                {
                    throw new NotSupportedException("Expressions on 2D ASF context not yet supported");
                }
                else
                {
                    var fakePart = ResultOptimizerLayout.toCustomObject<ResultOptimizerPart>(true);

                    if (MainWindow.changeValueCondition(fakePart, out var val, PropertyProvider.DisplayText))
                    {
                        edit.EditValue = val;
                    }
                }

            }
            else if(rowInfo is OperationLevelFilter || rowInfo is PostProcessorMapping)
            {
                // Here only the default context is singled out. default(ExpressionContext) uses
                // changeValueCondition over an operation object, and every other value, ASF_2D
                // included, opens the JavaScript editor with an operation context.
                if (MainWindow.ParentWindow.GetExpressionContext() == default(ExpressionContext))
                {
                    var fakeOperation = ResultOptimizerLayout.toCustomObject<ResultOptimizerOperation>(true);
                    if (MainWindow.changeValueCondition(fakeOperation, out var val, PropertyProvider.DisplayText))
                    {
                        edit.EditValue = val;
                    }

                }
                else
                {

                    var ExpW = new ExpressionEditorJs(ContextGenerator.GetContext(new JavaScriptOperationContextCAM(), edit.DisplayText, null, null, CustomSettings.Settings.ConstantValues));
                    ExpW.ShowDialog();
                    if (ExpW.Success)
                    {
                        edit.EditValue = ExpW.Result;
                    }
                }
            }
            else if(rowInfo is GroupingRule grouping)
            {
                // A grouping rule must name a draw type first; a null or empty drawType shows a
                // message and returns without opening any editor.
                if (string.IsNullOrEmpty(grouping.drawType))
                {
                    DXMessageBox.Show(Properties.Resources.UI_ExpressionButton_SelectType_Message);
                    return;
                }
                else
                {
                    // POCKET is accepted without a lookup. Any other drawType must be a key in
                    // Draw.allTypes; if it is not, a second message is shown and the click ends.
                    if("POCKET".Equals(grouping.drawType ?? string.Empty) == false)
                    {
                        if (Draw.allTypes.ContainsKey(grouping.drawType) == false)
                        {
                            DXMessageBox.Show(Properties.Resources.UI_ExpressionButton_SelectValidType_Message);
                            return;
                        }
                    }
                    // Once the draw type passes, the editor is chosen as for operation filters:
                    // changeValueCondition in the default context, otherwise the JavaScript
                    // operation editor. The draw type itself is not passed on.
                    if (MainWindow.ParentWindow.GetExpressionContext() == default(ExpressionContext))
                    {
                        var fakeOperation = ResultOptimizerLayout.toCustomObject<ResultOptimizerOperation>(true);
                        if (MainWindow.changeValueCondition(fakeOperation, out var val, PropertyProvider.DisplayText))
                        {
                            edit.EditValue = val;
                        }

                    }
                    else
                    {

                        var ExpW = new ExpressionEditorJs(ContextGenerator.GetContext(new JavaScriptOperationContextCAM(), edit.DisplayText, null, null, CustomSettings.Settings.ConstantValues));
                        ExpW.ShowDialog();
                        if (ExpW.Success)
                        {
                            edit.EditValue = ExpW.Result;
                        }
                    }

                }
            }
            else if (rowInfo is InfoTemplateFile)
            {
                // Template-file rows get a Windows Forms file dialog limited to *.mach files that
                // starts in the configured template folder. RestoreDirectory makes the dialog
                // restore the process's current directory once it closes.
                var openFileDialog = new System.Windows.Forms.OpenFileDialog
                {
                    InitialDirectory = CustomSettings.Settings.TemplateFolder,
                    Filter = "machine files (*.mach)|*.mach",
                    RestoreDirectory = true
                };
                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var filepath = openFileDialog.FileName;
                    // The chosen full path is stored as the cell value unchanged.
                    if (filepath != null) { edit.EditValue = filepath.ToString(); }                
                }
            }
            else if(rowInfo is OnionStepPTP)
            {
                // Onion steps always use changeValueCondition over a part object, whatever the
                // expression context.
                if (MainWindow.changeValueCondition(ResultOptimizerLayout.toCustomObject<ResultOptimizerPart>(true), out var val, PropertyProvider.DisplayText))
                {
                    edit.EditValue = val;
                }
                    
            }


        }
    }
}
