// Stand-in for the DevExpress WPF tab control (see DXTabControl.cs): its selection-changed event names the newly
// selected tab.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Core
{
    public class TabControlSelectionChangedEventArgs : RoutedEventArgs
    {
        public TabControlSelectionChangedEventArgs(object newSelectedItem)
        {
            NewSelectedItem = newSelectedItem;
        }

        public object NewSelectedItem { get; }
    }

    public delegate void TabControlSelectionChangedEventHandler(object sender, TabControlSelectionChangedEventArgs e);

    public partial class DXTabControl
    {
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
            SelectionChanged?.Invoke(this, new TabControlSelectionChangedEventArgs(SelectedItem));
        }
    }
}
