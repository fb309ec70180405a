/*
 * A combo box offering a fixed set of operation type names, refilled each time it gets focus, with
 * the selection written back as a string to the owning editor's EditValue.
 */
using Sydevan.CAM.CommonExport.Entities.ProductionPosts;
using Sydevan.CAM.ConvertDXF;
using Sydevan.CAM.DXF;
using Sydevan.CAM.Licensing;
using Sydevan.CAM.R41.Entities.Operations;

using DevExpress.Xpf.Editors;

using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace UI.propertyEditor
{
    public class ComboOptimizerTypes : ComboBoxEdit
    {
        #region PropertyChangedEvent

        public static readonly DependencyProperty ExtensionsProperty = DependencyProperty.Register(nameof(Extensions), typeof(string), typeof(ComboOptimizerTypes), new PropertyMetadata(string.Empty));

        public string Extensions
        {
            get => (string) GetValue(ExtensionsProperty);
            set => SetValue(ExtensionsProperty, value);
        }

        #endregion

        public ComboOptimizerTypes()
        {
            this.GotFocus += openDropDown;
            this.IsTextEditable = true;
            this.ValidateOnTextInput = false;
        }

        private void openDropDown(object sender, RoutedEventArgs e)
        {
            var editor = GetOwnerEdit(sender as DependencyObject);
            var dependentProperty = PropertyEditorHelper.GetRowInfo(sender);

            if (dependentProperty == null) return;
            if (editor == null) return;

            // The eight base types are always offered; the row object's type plays no part once it
            // and the owning editor exist.
            var list = new List<string>() { "CALL", "DRILL", "LINE", "ARC", "CIRCLE", "RECTANGLE", "GROOVE", "TEXT" };
            // LABEL is added only when the registry exists, LabelTypeAllowed returns true, and the
            // current production post is a nesting one.
            if (MainWindow.Registry?.LabelTypeAllowed(string.Empty) ?? false)
                if (MainWindow.ParentWindow.WC_ProductionPost.GetCurrent()?.IsNesting??false)
                    list.Add("LABEL");
            // Sorting places LABEL among the others: ARC, CALL, CIRCLE, DRILL, GROOVE, LABEL,
            // LINE, RECTANGLE, TEXT.
            this.ItemsSource = list.OrderBy(x => x);
            if (SelectedIndex > -1)
            {
                editor.EditValue = SelectedItem.ToString();
            }

        }
    }
}
