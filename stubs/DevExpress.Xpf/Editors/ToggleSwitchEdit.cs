// Stand-in for the DevExpress WPF ToggleSwitchEdit and the editors' PostMode, which no registry serves: a check box
// with captions for its two states, and when an editor posts its value.
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
    public enum ToggleSwitchContentPlacement
    {
        Near,
        Far,
        Both,
        Inside
    }

    public enum PostMode
    {
        Delayed,
        Immediate
    }

    public class ToggleSwitchEdit : CheckBox
    {
        public ToggleSwitchContentPlacement ContentPlacement { get; set; }
        public object CheckedStateContent { get; set; }
        public object UncheckedStateContent { get; set; }
    }
}
