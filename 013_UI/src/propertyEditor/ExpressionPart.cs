/*
 * A property-grid ButtonEdit for part-level expressions. openDropDown splits first on the main
 * window's expression context, then on the row's type inside ASF_TS and the remaining contexts.
 * ASF_TS opens the JavaScript editor with a cut-part, part or layout context, and ASF_2D always
 * uses a part context. Any other context edits a ResultOptimizerPart, through the JavaScript
 * editor for advanced export settings and changeValueCondition otherwise. The result reaches the
 * owning editor's EditValue only on success.
 */
using Sydevan.CAM.ASF.ExpressionContext;
using Sydevan.CAM.Common.Entities.Custom;
using Sydevan.CAM.Common.Entities.InputOpti;
using Sydevan.CAM.CommonExport.Entities.EdgeBanders;
using Sydevan.CAM.CommonExport.Entities.Machines;
using Sydevan.CAM.CommonExport.Entities.TrueShape.Post;
using Sydevan.CAM.CommonExport.Interfaces;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.LayoutControl;
using System.Windows;
using System.Windows.Controls;
using UI.Expressions;
using UI.ExpressionEditorEnt;
using ExpressionContext = UI.ExpressionEditorEnt.ExpressionContext;
using UI.windows;
using BooleanToVisibilityConverter = DevExpress.Xpf.LayoutControl.BooleanToVisibilityConverter;
using Image = System.Windows.Controls.Image;

namespace UI.propertyEditor
{
    /// <summary>
    /// Editor with dropdown button showing the Expression window
    /// </summary>
   
    public class ExpressionPart : ButtonEdit
    {

        /// <summary>
        /// Backing DependencyProperty for Allowed file extensions
        /// </summary>
        public static readonly DependencyProperty ExtensionsProperty =
            DependencyProperty.Register(nameof(Extensions), typeof(string), typeof(ExpressionPart), new PropertyMetadata(string.Empty));

        /// <summary>
        /// CLR wrapper over ExtensionsProperty for XAML and binding; it defaults to an empty
        /// string.
        /// </summary>
        public string Extensions
        {
            get => (string)GetValue(ExtensionsProperty);
            set => SetValue(ExtensionsProperty, value);
        }

        public ExpressionPart()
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

        private void openDropDown(object sender, RoutedEventArgs e)
        {
            var edit = GetOwnerEdit(sender as DependencyObject);
            object rowInfo = PropertyEditorHelper.GetRowInfo(sender);

            // Both the owning editor and the row must resolve; otherwise the click is ignored.
            if (rowInfo == null || edit == null)
            {
                return;
            }
            if (MainWindow.ParentWindow.GetExpressionContext() == ExpressionContext.ASF_TS)
            {
                ExpressionEditorJs ExpW = null;
                // Onion nesting steps and general label settings get a cut-part context. Inside
                // this branch the context is ASF_TS, so the ternary yields
                // JavaScriptCutPartTsContextCAM.
                if (rowInfo is OnionStepNestingTS || rowInfo is IGeneralLabelSettings) {
                    ExpW = new ExpressionEditorJs(ContextGenerator.GetContext(MainWindow.ParentWindow.GetExpressionContext() != ExpressionContext.ASF_2D ? new JavaScriptCutPartTsContextCAM() as JavaScriptContextCAM : new JavaScriptCutPart2DContextCAM(), edit.DisplayText, null, null, CustomSettings.Settings.ConstantValues));
                }
                else if (rowInfo is SubPartLabelSettings)
                {
                    // Sub-part label settings get a plain part context.
                    ExpW = new ExpressionEditorJs(ContextGenerator.GetContext(new JavaScriptPartContextCAM() as JavaScriptContextCAM, edit.DisplayText, null, null, CustomSettings.Settings.ConstantValues));
                }
                else { 
                    // Every other row gets a layout context; as above, the ASF_2D test is false
                    // here, so the TS layout context is used.
                    ExpW = new ExpressionEditorJs(ContextGenerator.GetContext(MainWindow.ParentWindow.GetExpressionContext() != ExpressionContext.ASF_2D ? new JavaScriptLayoutTsContextCAM() as JavaScriptContextCAM : new JavaScriptLayout2DContextCAM() as JavaScriptContextCAM, edit.DisplayText, null, null, CustomSettings.Settings.ConstantValues));                }
                    // ExpW is assigned in each of the three arms, so it is set before the dialog
                    // opens.
                    ExpW.ShowDialog();
                if (ExpW.Success)
                {
                    edit.EditValue = ExpW.Result;
                }
            }
            else if (MainWindow.ParentWindow.GetExpressionContext() == ExpressionContext.ASF_2D)
            {

                // In ASF_2D the row type is not examined, and the part context is always used.
                var ExpW = new ExpressionEditorJs(ContextGenerator.GetContext(new JavaScriptPartContextCAM(), edit.DisplayText, null, null, CustomSettings.Settings.ConstantValues));
                ExpW.ShowDialog();
                if (ExpW.Success)
                {
                    edit.EditValue = ExpW.Result;
                }
            }
            else
            {
                var fakePart = new ResultOptimizerPart();
                fakePart.getBaseObject();
                // Only ExportSettings rows with IsAdvanced set get the JavaScript editor here;
                // rows of other types, and non-advanced settings, go to changeValueCondition.
                if(rowInfo is ExportSettings edgeSettings && edgeSettings.IsAdvanced)
                {
                    // The ResultOptimizerPart itself is the context, seeded with DisplayText and
                    // an empty string; unlike the other calls in this file, no constant values are
                    // passed.
                    var ExpW = new ExpressionEditorJs(ContextGenerator.GetContext(fakePart, edit.DisplayText,string.Empty,null));
                    ExpW.ShowDialog();
                    if (ExpW.Success)
                    {
                        edit.EditValue = ExpW.Result;
                    }

                }
                else
                {
                    // The text comes from PropertyProvider.DisplayText, and val is written only
                    // when changeValueCondition returns true.
                    if (MainWindow.changeValueCondition(fakePart, out var val, PropertyProvider.DisplayText))
                    {
                        edit.EditValue = val;
                    }
                }
            }
        }
    }
}
