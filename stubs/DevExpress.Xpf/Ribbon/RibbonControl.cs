// Stand-in for the DevExpress WPF ribbon (RibbonControl, page categories, pages, page groups, status bar), which
// no registry serves: nested item containers that hold their captions and bar items.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using DevExpress.Xpf.Bars;

namespace DevExpress.Xpf.Ribbon
{
    /// <summary>
    /// Without a template this control draws nothing and only holds its categories, pages and
    /// groups, unlike the DevExpress ribbon, which shows them.
    /// </summary>
    [ContentProperty("Categories")]
    public class RibbonControl : Control
    {
        public ObservableCollection<RibbonPageCategoryBase> Categories { get; } = new ObservableCollection<RibbonPageCategoryBase>();
    }

    [ContentProperty("Pages")]
    public class RibbonPageCategoryBase : FrameworkContentElement
    {
        public ObservableCollection<RibbonPage> Pages { get; } = new ObservableCollection<RibbonPage>();
    }

    public class RibbonDefaultPageCategory : RibbonPageCategoryBase
    {
    }

    [ContentProperty("Groups")]
    public class RibbonPage : FrameworkContentElement
    {
        public object Caption { get; set; }
        public ObservableCollection<RibbonPageGroup> Groups { get; } = new ObservableCollection<RibbonPageGroup>();
    }

    [ContentProperty("Items")]
    public class RibbonPageGroup : FrameworkContentElement
    {
        public object Caption { get; set; }
        public bool IsVisible { get; set; } = true;
        public ObservableCollection<BarItem> Items { get; } = new ObservableCollection<BarItem>();
    }

    public class RibbonStatusBarControl : Control
    {
        public ObservableCollection<BarItem> LeftItems { get; } = new ObservableCollection<BarItem>();
        public ObservableCollection<BarItem> RightItems { get; } = new ObservableCollection<BarItem>();
    }
}
