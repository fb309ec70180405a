// Stand-in for the DevExpress WPF tab control (DXTabControl, DXTabItem), which no registry serves: the
// plain WPF tab control.
using System.Windows.Controls;

namespace DevExpress.Xpf.Core
{
    public partial class DXTabControl : TabControl
    {
    }

    public class DXTabItem : TabItem
    {
    }
}
