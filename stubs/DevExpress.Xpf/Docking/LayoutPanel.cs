// Stand-in for the DevExpress WPF docking panels (LayoutPanel, TabbedGroup), which no registry serves: a
// captioned content item and a group of them, within the docking stand-in's layout tree.
using System.Windows;
using System.Windows.Markup;

namespace DevExpress.Xpf.Docking
{
    public class LayoutPanel : BaseLayoutItem
    {
        public GridLength ItemWidth { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    public class TabbedGroup : LayoutGroup
    {
    }
}
