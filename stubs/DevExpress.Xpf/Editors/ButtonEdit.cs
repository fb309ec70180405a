// Stand-in for the DevExpress WPF ButtonEdit and its buttons (ButtonInfo, GlyphKind), which no registry
// serves: a text editor with a list of buttons beside it; its default button raises DefaultButtonClick.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Markup;

namespace DevExpress.Xpf.Editors
{
    public enum GlyphKind
    {
        None,
        Right,
        Cancel,
        Apply,
        Refresh,
        Edit,
        Ellipsis,
        Navigation
    }

    public class ButtonInfoBase : FrameworkContentElement
    {
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register(
            nameof(Visibility), typeof(Visibility), typeof(ButtonInfoBase), new PropertyMetadata(Visibility.Visible));

        public Visibility Visibility
        {
            get { return (Visibility)GetValue(VisibilityProperty); }
            set { SetValue(VisibilityProperty, value); }
        }
    }

    public partial class ButtonInfo : ButtonInfoBase
    {
        public GlyphKind GlyphKind { get; set; }

        /// <summary>
        /// Nothing in this stub raises Click, whereas DevExpress raises it when the user clicks the
        /// button.
        /// </summary>
        public event RoutedEventHandler Click;
    }

    [ContentProperty(nameof(Buttons))]
    public partial class ButtonEdit : TextEdit
    {
        public static readonly DependencyProperty AllowDefaultButtonProperty = DependencyProperty.Register(
            nameof(AllowDefaultButton), typeof(bool?), typeof(ButtonEdit), new PropertyMetadata(true));

        public ObservableCollection<ButtonInfoBase> Buttons { get; } = new ObservableCollection<ButtonInfoBase>();

        public bool? AllowDefaultButton
        {
            get { return (bool?)GetValue(AllowDefaultButtonProperty); }
            set { SetValue(AllowDefaultButtonProperty, value); }
        }
        public EditorPlacement NullValueButtonPlacement { get; set; }

        /// <summary>
        /// Nothing in this stub raises DefaultButtonClick, whereas DevExpress raises it when the
        /// editor's default button is clicked.
        /// </summary>
        public event RoutedEventHandler DefaultButtonClick;
    }

    public class SpinEdit : TextEdit
    {
    }
}
