// Stand-in for the DevExpress WPF docking event arguments for a change of the selected panel, which no
// registry serves.
using System.Windows;

namespace DevExpress.Xpf.Docking.Base
{
    public delegate void SelectedItemChangedEventHandler(object sender, SelectedItemChangedEventArgs e);

    public class SelectedItemChangedEventArgs : RoutedEventArgs
    {
        public SelectedItemChangedEventArgs(BaseLayoutItem item, BaseLayoutItem prevItem)
        {
            Item = item;
            PrevItem = prevItem;
        }

        public BaseLayoutItem Item { get; private set; }
        public BaseLayoutItem PrevItem { get; private set; }
    }
}
