// Stand-in for the DevExpress WPF editor settings (BaseEditSettings and the text, button, combo box, date
// and colour kinds), which no registry serves: the options a grid column or bar item hands to the editor
// it creates; AssignToEdit copies them onto that editor.
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using DevExpress.Xpf.Editors;

namespace DevExpress.Xpf.Editors.Settings
{
    public class BaseEditSettings : FrameworkContentElement
    {
        public bool AllowNullInput { get; set; } = true;
        public string NullText { get; set; }
        public EditorPlacement NullValueButtonPlacement { get; set; }

        public void AssignToEdit(IBaseEdit edit)
        {
            AssignToEditCore(edit);
        }

        protected virtual void AssignToEditCore(IBaseEdit edit)
        {
            if (edit is BaseEdit editor)
            {
                editor.AllowNullInput = AllowNullInput;
                editor.NullText = NullText;
            }
        }
    }

    public class TextEditSettings : BaseEditSettings
    {
        public string Mask { get; set; }
        public MaskType MaskType { get; set; }
        public bool MaskUseAsDisplayFormat { get; set; }
        public bool AllowSpinOnMouseWheel { get; set; } = true;
        public bool IsTextEditable { get; set; } = true;

        /// <summary>
        /// This stub copies the mask, its type, wheel spinning and text editability, but not
        /// MaskUseAsDisplayFormat, which DevExpress also passes to the editor.
        /// </summary>
        protected override void AssignToEditCore(IBaseEdit edit)
        {
            base.AssignToEditCore(edit);
            if (edit is TextEdit editor)
            {
                editor.Mask = Mask;
                editor.MaskType = MaskType;
                editor.AllowSpinOnMouseWheel = AllowSpinOnMouseWheel;
                editor.IsTextEditable = IsTextEditable;
            }
        }
    }

    public class ButtonEditSettings : TextEditSettings
    {
        public ObservableCollection<ButtonInfoBase> Buttons { get; } = new ObservableCollection<ButtonInfoBase>();
        public bool AllowDefaultButton { get; set; } = true;
        public TextDecorationCollection TextDecorations { get; set; }

        public event RoutedEventHandler DefaultButtonClick;

        protected override void AssignToEditCore(IBaseEdit edit)
        {
            base.AssignToEditCore(edit);
            if (edit is ButtonEdit editor)
            {
                editor.AllowDefaultButton = AllowDefaultButton;
                editor.NullValueButtonPlacement = NullValueButtonPlacement;
                foreach (var button in Buttons)
                {
                    editor.Buttons.Add(button);
                }
                if (DefaultButtonClick != null)
                {
                    editor.DefaultButtonClick += DefaultButtonClick;
                }
            }
        }
    }

    public class PopupBaseEditSettings : ButtonEditSettings
    {
        public bool ImmediatePopup { get; set; }
    }

    /// <summary>
    /// This stub copies none of these lookup options onto the editor, unlike DevExpress, whose
    /// settings pass ItemsSource, DisplayMember and ValueMember to the lookup editor they
    /// configure.
    /// </summary>
    public class LookUpEditSettingsBase : PopupBaseEditSettings
    {
        public IEnumerable ItemsSource { get; set; }
        public string DisplayMember { get; set; }
        public string ValueMember { get; set; }
        public bool AllowRejectUnknownValues { get; set; }
    }

    public class ComboBoxEditSettings : LookUpEditSettingsBase
    {
        public ListItemCollection Items { get; } = new ListItemCollection();
    }

    public class DateEditSettings : TextEditSettings
    {
    }

    public class PopupColorEditSettings : PopupBaseEditSettings
    {
    }
}
