// Stand-in for the DevExpress WPF control that holds an editor popup's templated content, which no
// registry serves.
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors.Popups
{
    public class PopupContentControl : ContentControl
    {
    }
}
