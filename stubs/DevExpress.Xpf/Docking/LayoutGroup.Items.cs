// Stand-in for the DevExpress WPF docking layout (see DockLayoutManager.cs): in XAML a group's children are its
// items, and the manager's child is its layout root.
using System.Windows.Markup;

namespace DevExpress.Xpf.Docking
{
    [ContentProperty("Items")]
    public partial class LayoutGroup
    {
    }

    [ContentProperty("LayoutRoot")]
    public partial class DockLayoutManager
    {
    }
}
