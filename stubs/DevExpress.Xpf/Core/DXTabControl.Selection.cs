// Stand-in for the DevExpress WPF tab control (see DXTabControl.cs): its selection-changed event names the old and
// new selected tab.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Core
{
    public class TabControlSelectionChangedEventArgs : RoutedEventArgs
    {
        public TabControlSelectionChangedEventArgs(int oldSelectedIndex, int newSelectedIndex, object oldSelectedItem, object newSelectedItem)
        {
            OldSelectedIndex = oldSelectedIndex;
            NewSelectedIndex = newSelectedIndex;
            OldSelectedItem = oldSelectedItem;
            NewSelectedItem = newSelectedItem;
        }

        public int OldSelectedIndex { get; }
        public int NewSelectedIndex { get; }
        public object OldSelectedItem { get; }
        public object NewSelectedItem { get; }
    }

    public delegate void TabControlSelectionChangedEventHandler(object sender, TabControlSelectionChangedEventArgs e);

    public partial class DXTabControl
    {
        int lastIndex = -1;

        public new event TabControlSelectionChangedEventHandler SelectionChanged;

        /// <summary>Removes the tab at the index.</summary>
        public void RemoveTabItem(int index)
        {
            if (index >= 0 && index < Items.Count)
                Items.RemoveAt(index);
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            object oldItem = e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null;
            SelectionChanged?.Invoke(this, new TabControlSelectionChangedEventArgs(lastIndex, SelectedIndex, oldItem, SelectedItem));
            lastIndex = SelectedIndex;
        }
    }
}
