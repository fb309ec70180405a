// Stand-in for the DevExpress WPF editors (see BaseEdit.cs): the text the editor shows, the inner editing element,
// the property provider that custom editors read the display text from, and text-input validation.
using System.Windows;

namespace DevExpress.Xpf.Editors
{
    public class EditorPropertyProvider
    {
        readonly BaseEdit owner;

        public EditorPropertyProvider(BaseEdit owner)
        {
            this.owner = owner;
        }

        public string DisplayText => owner.DisplayText;
    }

    public partial class BaseEdit
    {
        EditorPropertyProvider propertyProvider;

        /// <summary>The edit value as the editor shows it.</summary>
        public string DisplayText => GetDisplayText(EditValue, true);

        /// <summary>The element that takes the typing: the editor itself here.</summary>
        public FrameworkElement EditCore => this;

        public EditorPropertyProvider PropertyProvider => propertyProvider ?? (propertyProvider = new EditorPropertyProvider(this));

        public bool ValidateOnTextInput { get; set; } = true;
    }

    public partial class ButtonInfo
    {
        public bool IsDefaultButton { get; set; }
        public object Content { get; set; }
    }
}
