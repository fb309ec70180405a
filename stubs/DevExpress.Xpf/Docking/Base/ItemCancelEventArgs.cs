// Stand-in for the DevExpress WPF docking (see DockLayoutManager.cs): the cancellable start of docking an item.
using System.Windows;

namespace DevExpress.Xpf.Docking.Base
{
    public class ItemCancelEventArgs : RoutedEventArgs
    {
        public ItemCancelEventArgs(BaseLayoutItem item)
        {
            Item = item;
        }

        public BaseLayoutItem Item { get; }
        public bool Cancel { get; set; }
    }

    public delegate void DockItemCancelEventHandler(object sender, ItemCancelEventArgs e);
}

namespace DevExpress.Xpf.Docking
{
    public partial class DockLayoutManager
    {
        public event Base.DockItemCancelEventHandler DockItemStartDocking;
    }
}
