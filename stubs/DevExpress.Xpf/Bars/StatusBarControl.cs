// Stand-in for the DevExpress WPF status bar and bar manager, which no registry serves: a control that
// holds its bar items, and the attached context menu of the bar manager.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Bars
{
    public class StatusBarControl : Control
    {
        public ObservableCollection<BarItem> Items { get; } = new ObservableCollection<BarItem>();
        public double BarItemHorizontalIndent { get; set; }
    }

    public interface IPopupControl
    {
    }

    public class BarItemLink
    {
        public string BarItemName { get; set; }
    }

    /// <summary>A context menu made of links to bar items by name.</summary>
    public class PopupMenu : IPopupControl
    {
        public ObservableCollection<BarItemLink> ItemLinks { get; } = new ObservableCollection<BarItemLink>();
    }

    public static class BarManager
    {
        public static readonly DependencyProperty DXContextMenuProperty = DependencyProperty.RegisterAttached(
            "DXContextMenu", typeof(IPopupControl), typeof(BarManager));

        public static void SetDXContextMenu(UIElement element, IPopupControl value)
        {
            element.SetValue(DXContextMenuProperty, value);
        }
    }
}
