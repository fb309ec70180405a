/*
 * A property-grid ButtonEdit for sheet-level layout expressions. openDropDown needs both the
 * owning editor and the row. In any non-default expression context it opens the JavaScript editor
 * with a layout context, TS unless the context is ASF_2D. In the default context it edits a layout
 * object built by toCustomObject through changeValueCondition. The cell changes only when the
 * chosen dialog succeeds.
 */
using Sydevan.CAM.ASF.ExpressionContext;
using Sydevan.CAM.Common.Entities.Custom;
using Sydevan.CAM.Common.Entities.InputOpti;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using System.Windows;
using UI.Expressions;
using UI.ExpressionEditorEnt;
using ExpressionContext = UI.ExpressionEditorEnt.ExpressionContext;
using UI.windows;
using Image = System.Windows.Controls.Image;

namespace UI.propertyEditor
{
    /// <summary>
    /// Editor with dropdown button showing the Expression window
    /// </summary>
    public class ExpressionSheet : ButtonEdit
    {
        /// <summary>
        /// Backing DependencyProperty for Allowed file extensions
        /// </summary>
        public static readonly DependencyProperty ExtensionsProperty =
            DependencyProperty.Register(nameof(Extensions), typeof(string), typeof(ExpressionSheet), new PropertyMetadata(string.Empty));

        /// <summary>
        /// CLR wrapper over ExtensionsProperty for XAML and binding; it defaults to an empty
        /// string.
        /// </summary>
        public string Extensions
        {
            get => (string)GetValue(ExtensionsProperty);
            set => SetValue(ExtensionsProperty, value);
        }

        /// <summary>
        /// The built-in button is hidden, and the added icon button is marked IsDefaultButton, so
        /// its clicks reach openDropDown.
        /// </summary>
        public ExpressionSheet()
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

            if (rowInfo == null || edit == null)
            {
                return;
            }

            // The row's type is not examined; only the expression context decides which editor
            // opens.
            if (MainWindow.ParentWindow.GetExpressionContext() != default(ExpressionContext))
            {
                // GetExpressionContext is read a second time to choose 2D or TS. For example,
                // ASF_2D yields JavaScriptLayout2DContextCAM, and every other non-default value
                // yields the TS version.
                var ExpW = new ExpressionEditorJs(ContextGenerator.GetContext(MainWindow.ParentWindow.GetExpressionContext() != ExpressionContext.ASF_2D ? new JavaScriptLayoutTsContextCAM() as JavaScriptContextCAM : new JavaScriptLayout2DContextCAM(), edit.DisplayText, null, null, CustomSettings.Settings.ConstantValues));
                    ExpW.ShowDialog();
                if (ExpW.Success)
                {
                    edit.EditValue = ExpW.Result;
                }
            }
            else
            {
                // The default context uses
                // ResultOptimizerLayout.toCustomObject<ResultOptimizerLayout>(true) as the object
                // for changeValueCondition, with the text from PropertyProvider.DisplayText.
                var fakeLayout = ResultOptimizerLayout.toCustomObject<ResultOptimizerLayout>(true);
                if (MainWindow.changeValueCondition(fakeLayout, out var val, PropertyProvider.DisplayText))
                {
                    edit.EditValue = val;
                }
            }
        }
    }
}
