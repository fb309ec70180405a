/*
 * Editor settings for a property-grid column whose button opens an expression editor over the
 * FilterObject set on the column. A click finds the owning editor and its row. If the main
 * window's expression context is the enum's default value, the classic condition dialog is used.
 * Otherwise ExpressionEditorJs opens with UserDefinedScript, UserDefinedScriptInfo and the global
 * constant values added to the context. A successful dialog writes its text to EditValue; a
 * cancelled one leaves it untouched.
 */
using System;
using System.Collections.Generic;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors.Settings;
using Sydevan.CAM.Common.Entities.Custom;
using UI.Expressions;

namespace UI.propertyEditor
{
    public class CustomExpressionButton:ButtonEditSettings
    {
        public static readonly DependencyProperty ExtensionsProperty =
            DependencyProperty.Register("FilterObject", typeof(object), typeof(CustomExpressionButton), new PropertyMetadata(null));

        public object FilterObject
        {
            get { return GetValue(ExtensionsProperty); }
            set { SetValue(ExtensionsProperty, value); }
        }

        public Boolean IsAdvanced { get; set; }
        public String UserDefinedScript { get; set; }
        public IEnumerable<InfoObject> UserDefinedScriptInfo { get; set; }
        public CustomExpressionButton()
        {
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
        }

        private void openDropDown(object sender, RoutedEventArgs e)
        {
            var edit = BaseEdit.GetOwnerEdit(sender as DependencyObject);

            var rowInfo = PropertyEditorHelper.GetRowInfo(sender);
            // Both the row and the owning editor are required; if either is missing, the click is
            // ignored.
            if (rowInfo == null || edit == null) return;

            if (MainWindow.ParentWindow.GetExpressionContext() == default(ExpressionEditorEnt.ExpressionContext))
            {
                string result;
                // The classic dialog starts from the current EditValue text, or null when the
                // field is empty.
                if (MainWindow.changeValueCondition(FilterObject, out result, edit.EditValue?.ToString()))
                {
                    edit.EditValue = result;
                }
            }
            else
            {
                var ctx = ContextGenerator.GetContext(FilterObject, edit.DisplayText, UserDefinedScript, UserDefinedScriptInfo, CustomSettings.Settings.ConstantValues);
                var window = new UI.windows.ExpressionEditorJs(ctx);

                window.ShowDialog();

                if (window.Success)
                {
                    edit.EditValue = window.Result;
                }
            }
        }
    }
}
