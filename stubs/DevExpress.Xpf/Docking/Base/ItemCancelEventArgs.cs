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

        /// <summary>Asks the handlers whether the item may be docked; false when one of them cancels.</summary>
        public bool StartDocking(BaseLayoutItem item)
        {
            var args = new Base.ItemCancelEventArgs(item);
            DockItemStartDocking?.Invoke(this, args);
            return !args.Cancel;
        }
    }
}
