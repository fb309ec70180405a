// Stand-in for the DevExpress WPF BarSubItem (see BarItem.cs): its links are its items.
using System.Collections.ObjectModel;

namespace DevExpress.Xpf.Bars
{
    public partial class BarSubItem
    {
        public ObservableCollection<BarItem> ItemLinks => Items;
    }
}
