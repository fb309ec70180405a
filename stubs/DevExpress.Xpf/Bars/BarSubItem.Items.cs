// Stand-in for the DevExpress WPF BarSubItem (see BarItem.cs): in XAML a sub-item's children are its items.
using System.Windows.Markup;

namespace DevExpress.Xpf.Bars
{
    [ContentProperty("Items")]
    public partial class BarSubItem
    {
    }
}
