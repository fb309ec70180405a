// Stand-in for the DevExpress WPF bar items (see BarItem.cs): the double-click event of an item.
namespace DevExpress.Xpf.Bars
{
    public partial class BarItem
    {
        public event ItemClickEventHandler ItemDoubleClick;

        /// <summary>Double-clicks the item as the user would: nothing happens while it is disabled.</summary>
        public void PerformDoubleClick()
        {
            if (IsEnabled)
                ItemDoubleClick?.Invoke(this, new ItemClickEventArgs());
        }
    }
}
