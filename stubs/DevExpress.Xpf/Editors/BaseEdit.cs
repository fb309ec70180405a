// Stand-in for the DevExpress WPF editor base (BaseEdit, IBaseEdit) and its enums, which no registry
// serves: a WPF text box that holds an EditValue beside its text, shows a NullText while the value is
// empty, and raises EditValueChanging, EditValueChanged and Validate when the value changes.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DevExpress.Xpf.Editors.Validation;

namespace DevExpress.Xpf.Editors
{
    public enum EditMode
    {
        Standalone,
        InplaceActive,
        InplaceInactive
    }

    public enum MaskType
    {
        None,
        Numeric,
        RegEx
    }

    public enum EditorPlacement
    {
        None,
        EditBox,
        Popup
    }

    public enum InvalidValueBehavior
    {
        WaitForValidValue,
        AllowLeaveEditor
    }

    public interface IBaseEdit
    {
        object EditValue { get; set; }
    }

    public delegate void EditValueChangingEventHandler(object sender, EditValueChangingEventArgs e);

    public class EditValueChangingEventArgs : RoutedEventArgs
    {
        public EditValueChangingEventArgs(object oldValue, object newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
        public bool IsCancel { get; set; }
    }

    public partial class BaseEdit : TextBox, IBaseEdit
    {
        /// <summary>
        /// Unlike the DevExpress BaseEdit, which is not a TextBox, this stub keeps EditValue beside
        /// the inherited Text. Its coerce callback lets an EditValueChanging handler veto a change
        /// before the changed callback runs.
        /// </summary>
        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(
            nameof(EditValue), typeof(object), typeof(BaseEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((BaseEdit)d).OnEditValueChanged(e.OldValue, e.NewValue), (d, v) => ((BaseEdit)d).CoerceEditValue(v)));

        public static new readonly DependencyProperty IsReadOnlyProperty = TextBoxBase.IsReadOnlyProperty;

        public static readonly DependencyProperty EditModeProperty = DependencyProperty.Register(
            nameof(EditMode), typeof(EditMode), typeof(BaseEdit), new PropertyMetadata(EditMode.Standalone));

        public static readonly DependencyProperty NullTextProperty = DependencyProperty.Register(
            nameof(NullText), typeof(string), typeof(BaseEdit), new PropertyMetadata(null, (d, e) => ((BaseEdit)d).ShowText()));

        bool settingText;

        public object EditValue
        {
            get { return GetValue(EditValueProperty); }
            set { SetValue(EditValueProperty, value); }
        }

        public EditMode EditMode
        {
            get { return (EditMode)GetValue(EditModeProperty); }
            set { SetValue(EditModeProperty, value); }
        }

        public string NullText
        {
            get { return (string)GetValue(NullTextProperty); }
            set { SetValue(NullTextProperty, value); }
        }

        public bool IsTextEditable { get; set; } = true;
        /// <summary>
        /// This stub only stores these flags, except IsTextEditable and DisplayFormatString, which
        /// it uses. In DevExpress they change how the editor behaves.
        /// </summary>
        public bool AllowNullInput { get; set; } = true;
        public bool AllowSpinOnMouseWheel { get; set; } = true;
        public bool ShowEditorButtons { get; set; } = true;
        public bool ShowErrorToolTip { get; set; } = true;
        public string DisplayFormatString { get; set; }
        public InvalidValueBehavior InvalidValueBehavior { get; set; }

        public event EditValueChangingEventHandler EditValueChanging;
        public event EditValueChangedEventHandler EditValueChanged;
        public event ValidationEventHandler Validate;

        object CoerceEditValue(object value)
        {
            var old = EditValue;
            if (EditValueChanging == null || Equals(old, value))
            {
                return value;
            }
            var e = new EditValueChangingEventArgs(old, value);
            EditValueChanging(this, e);
            return e.IsCancel ? old : value;
        }

        protected virtual void OnEditValueChanged(object oldValue, object newValue)
        {
            ShowText();
            Validate?.Invoke(this, new ValidationEventArgs(newValue));
            EditValueChanged?.Invoke(this, new EditValueChangedEventArgs(oldValue, newValue));
        }

        /// <summary>The text shown for the value; an empty value shows the NullText.</summary>
        protected virtual string GetDisplayText(object editValue, bool applyFormatting)
        {
            if (editValue == null || editValue is string s && s.Length == 0)
            {
                return NullText ?? string.Empty;
            }
            return applyFormatting && !string.IsNullOrEmpty(DisplayFormatString) ? string.Format(DisplayFormatString, editValue) : Convert.ToString(editValue);
        }

        void ShowText()
        {
            settingText = true;
            Text = GetDisplayText(EditValue, true);
            settingText = false;
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            // Typed text becomes the value, unless the box only shows the current value.
            if (!settingText && IsTextEditable && Text != GetDisplayText(EditValue, true))
            {
                // Typed text is stored as the raw string, unlike DevExpress editors, which apply
                // their mask first.
                EditValue = Text;
            }
        }
    }
}
