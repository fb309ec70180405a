/*
 * A property-grid cell editor for a folder path, which the user can type or pick by pressing the
 * attached icon button. The button opens a Windows common file dialog in folder-picker mode. The
 * row object is only checked for presence, and the picked folder is written to the owning editor's
 * EditValue.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using Point = System.Windows.Point;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace UI.propertyEditor
{
    public class OpenFolderButton : ButtonEdit
    {
        // Экстеншэны из атрибута
        public static readonly DependencyProperty ExtensionsProperty =
            DependencyProperty.Register(nameof(Extensions), typeof(string), typeof(OpenFolderButton),
                new PropertyMetadata(string.Empty));
        public string Extensions
        {
            get => (string)GetValue(ExtensionsProperty);
            set => SetValue(ExtensionsProperty, value);
        }

        public OpenFolderButton()
        {
            base.DefaultButtonClick += openDropDown;
            IsTextEditable = true;
            // Hides the built-in default button; the added icon button takes its place as the
            // default and raises DefaultButtonClick.
            AllowDefaultButton = false;

            Buttons.Add( new ButtonInfo
            {
                IsDefaultButton = true,
                Content = new Image
                {
                    Source = DXImageHelper.GetImageSource("Images/Actions/Open2_16x16.png")
                }
            });
        }

        private void openDropDown(object sender, RoutedEventArgs e)
        {
            var editor = BaseEdit.GetOwnerEdit(sender as DependencyObject);

            if (PropertyEditorHelper.GetRowInfo(sender) == null)
                return;

            if (editor == null)
                return;

            var dialog = new CommonOpenFileDialog();
            // The dialog starts at the folder already held in the cell.
            dialog.InitialDirectory = editor.EditValue?.ToString();
            dialog.IsFolderPicker = true;

            // Only an Ok result writes the selection back, so cancelling leaves the current value
            // unchanged.
            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                editor.EditValue = dialog.FileName;
            }

            // сфокусируемся иначе не считает измененное значение
            Window.GetWindow(this)?.Focus();
        }
    }
}
