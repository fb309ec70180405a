// Stand-in for the DevExpress WPF bar items (see BarItem.cs): the double-click event of an item.
namespace DevExpress.Xpf.Bars
{
    public partial class BarItem
    {
        public event ItemClickEventHandler ItemDoubleClick;
    }
}
