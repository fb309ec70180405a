/*
 * A property-grid cell editor where the user can type a file path or pick one in a file dialog
 * opened by an attached icon button. The click handler finds the row's object through
 * PropertyEditorHelper.GetRowInfo, chooses a filter and a starting folder, and writes the result
 * into the owning editor's EditValue. MutualGenSettings rows get a fixed PNG filter. Other rows
 * read their filter and folder from FileSelectorEditorAttribute on the edited property.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Sydevan.CAM.CommonExport.Entities.EntitySettings;
using Sydevan.CAM.Common.Attributes;
using Sydevan.CAM.CommonExport.Entities;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.PropertyGrid;
using Point = System.Windows.Point;

namespace UI.propertyEditor
{
    public class OpenFileButton : ButtonEdit
    {
        // Экстеншэны из атрибута
        public static readonly DependencyProperty ExtensionsProperty =
            DependencyProperty.Register(nameof(Extensions), typeof(string), typeof(OpenFileButton),
                new PropertyMetadata(string.Empty));
        public string Extensions
        {
            get => (string)GetValue(ExtensionsProperty);
            set => SetValue(ExtensionsProperty, value);
        }

        public OpenFileButton()
        {
            base.DefaultButtonClick += openDropDown;
            IsTextEditable = true;
            // The built-in default button is turned off and the icon button added below replaces
            // it; because that button is marked as default, its click still raises
            // DefaultButtonClick.
            AllowDefaultButton = false;
            Buttons.Add( new ButtonInfo
            {
                IsDefaultButton = true,
                Content = new Image
                {
                    Source = DXImageHelper.GetImageSource("Images/Actions/Open2_16x16.png")
                }
            });
            EditValuePostMode = DevExpress.Xpf.Editors.PostMode.Immediate;
        }

        private void openDropDown(object sender, RoutedEventArgs e)
        {
            var editor = BaseEdit.GetOwnerEdit(sender as DependencyObject);
            var obj = PropertyEditorHelper.GetRowInfo(sender);
            if (obj == null)
                return;

            if (obj is MutualGenSettings mutualGenSettings)
            {
                var filepath = mutualGenSettings.pathToImage;
                // Starts in the folder of the current image, so C:\img\a.png gives C:\img, or in
                // My Pictures when no path is set.
                editor.EditValue =  UiHelper.GetFile("images|*.png|All files|*.*", 
                    string.IsNullOrEmpty(filepath) ? Environment.GetFolderPath(Environment.SpecialFolder.MyPictures) : Path.GetDirectoryName(filepath));
            }
            else
            {

                if (editor == null)
                    return;

                // The property name is the grid row's FullPath; when the DataContext is not
                // RowData, an empty name is used.
                var property = obj?.GetType()?.GetProperty((DataContext as RowData)?.FullPath ?? string.Empty);

                // Parenthesized text is stripped from the filter, so "Images (*.png)|*.png"
                // becomes "Images |*.png".
                editor.EditValue
                    = UiHelper.GetFile(Regex.Replace(FileSelectorEditorAttribute.GetFilter(property), @"\(.*?\)", ""),
                        FileSelectorEditorAttribute.GetInitialDirectory(property));
            }

            // сфокусируемся иначе не считает измененное значение
            Window.GetWindow(this)?.Focus();
        }

      



    }
}
