/*
 * A DevExpress ButtonEdit for property grid cells whose single icon button opens the JavaScript
 * expression editor and writes the accepted expression back into the cell. The constructor wires
 * the button click to openDropDown. That handler finds the owning editor and the grid row, and
 * acts only when the row is a PropertyConfigurationBase, whose own context seeds the editor.
 */
using Sydevan.CAM.ASF.ExpressionContext;
using Sydevan.CAM.Common.Entities.Custom;
using Sydevan.CAM.Common.Entities.InputOpti;
using Sydevan.CAM.CommonExport.Entities.EdgeBanders;
using Sydevan.CAM.CommonExport.Entities.Saws;
using Sydevan.CAM.CommonExport.Entities.TrueShape.Post;
using Sydevan.CAM.CommonExport.Interfaces;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.LayoutControl;
using System.Windows;
using UI.Expressions;
using UI.ExpressionEditorEnt;
using UI.windows;
using BooleanToVisibilityConverter = DevExpress.Xpf.LayoutControl.BooleanToVisibilityConverter;
using Image = System.Windows.Controls.Image;

namespace UI.propertyEditor
{
    /// <summary>
    /// Editor with dropdown button showing the Expression window
    /// </summary>
   
    public class ExpressionASF : ButtonEdit
    {      

        /// <summary>
        /// AllowDefaultButton is turned off so the built-in button is not shown, and the icon
        /// button added below is marked IsDefaultButton, so its clicks raise DefaultButtonClick and
        /// reach openDropDown.
        /// </summary>
        public ExpressionASF()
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

            // The editor receives the result and the row supplies the context, so a click that
            // cannot resolve either one does nothing.
            if (rowInfo == null || edit == null)
            {
                return;
            }
            if (rowInfo is PropertyConfigurationBase item)
            {
                // The editor is seeded with PropertyProvider.DisplayText, an empty string, null
                // and the configured constant values.
                var ExpW = new ExpressionEditorJs(ContextGenerator.GetContext(item.GetContext(),PropertyProvider.DisplayText, string.Empty,null,CustomSettings.Settings.ConstantValues));
                ExpW.ShowDialog();
                // ShowDialog blocks until the window closes, and the cell changes only on Success,
                // so cancelling keeps the old value.
                if (ExpW.Success)
                {
                    edit.EditValue = ExpW.Result;
                }
            }
        }
    }
}
