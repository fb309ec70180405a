/*
 * A property-grid ButtonEdit for operation expressions. Its button runs openDropDown, which picks
 * the editor from the main window's expression context alone. The default context edits a new
 * ResultOptimizerOperation through changeValueCondition, and any other context opens the
 * JavaScript expression editor with an operation context. The row object is only checked for null;
 * its type plays no part.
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
   public class ExpressionOperation : ButtonEdit
    {

        /// <summary>
        /// Backing DependencyProperty for Allowed file extensions
        /// </summary>
        public static readonly DependencyProperty ExtensionsProperty =
            DependencyProperty.Register(nameof(Extensions), typeof(string), typeof(ExpressionOperation), new PropertyMetadata(string.Empty));

        /// <summary>
        /// CLR wrapper over ExtensionsProperty for XAML and binding; it defaults to an empty
        /// string.
        /// </summary>
        public string Extensions
        {
            get => (string)GetValue(ExtensionsProperty);
            set => SetValue(ExtensionsProperty, value);
        }

        public ExpressionOperation()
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

            // Without an owning editor or a row the click does nothing, since there is nowhere to
            // write the result.
            if (rowInfo == null || edit == null)
            {
                return;
            }

            if (MainWindow.ParentWindow.GetExpressionContext() == default(ExpressionContext))
            {
                var fakeOperation = new ResultOptimizerOperation();
                fakeOperation.getBaseObject();
                // The current text comes from PropertyProvider.DisplayText, and val is written
                // only when changeValueCondition returns true.
                if (MainWindow.changeValueCondition(fakeOperation, out var val, PropertyProvider.DisplayText))
                {
                    edit.EditValue = val;
                }
            }
            else
            {

                // Every non-default context, ASF_2D included, gets the same operation context,
                // seeded with the editor's DisplayText and the constant values.
                var ExpW = new ExpressionEditorJs(ContextGenerator.GetContext(new JavaScriptOperationContextCAM(), edit.DisplayText, null, null, CustomSettings.Settings.ConstantValues)); 
                ExpW.ShowDialog();
                // Only a successful close writes ExpW.Result; a cancelled dialog leaves the cell
                // as it was.
                if (ExpW.Success)
                {
                    edit.EditValue = ExpW.Result;
                }
            }
        }
    }
}
