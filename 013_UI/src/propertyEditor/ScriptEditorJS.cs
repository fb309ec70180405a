/*
 * A property-grid cell editor whose icon button opens a modal ScriptEditorJs window; when that
 * window reports success, its Result becomes the cell's new value. Text can also be typed directly
 * into the cell.
 */
using System.Windows;
using System.Windows.Controls;
using Sydevan.CAM.CommonExport.Entities.EntitySettings;
using Sydevan.CAM.Common.Attributes;
using Sydevan.CAM.CommonExport.Entities;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using Point = System.Windows.Point;
using UI.Expressions;
using UI.windows;

namespace UI.propertyEditor
{
    public class ScriptEditorJS : ButtonEdit
    {

        public ScriptEditorJS()
        {
            base.DefaultButtonClick += openDropDown;
            IsTextEditable = true;
            AllowDefaultButton = false;
            Buttons.Add(new ButtonInfo
            {
                IsDefaultButton = true,
                Content = new Image
                {
                    Source = DXImageHelper.GetImageSource("Images/Spreadsheet/DefinedNameUseInFormula_16x16.png")
                }
            });
        }

        private void openDropDown(object sender, RoutedEventArgs e)
        {
            var editor = GetOwnerEdit(sender as DependencyObject);
            
            // Nothing opens unless the button belongs to a property-grid or table row and sits
            // inside an owning editor.
            if (PropertyEditorHelper.GetRowInfo(sender) == null || editor == null)
                return;
            
            // The window gets a Context built from this editor's displayed text.
            var scriptEditor = new ScriptEditorJs(new Context(PropertyProvider.DisplayText));
            scriptEditor.ShowDialog();
            if (scriptEditor.Success)
            {
                editor.EditValue = scriptEditor.Result;
            }
        }
    }
}
