// Stand-in for the DevExpress WPF layout control (LayoutControl, LayoutGroup, LayoutItem, GroupBox), which
// no registry serves: stacked groups of labelled items; a group shown as a group box takes its header and
// GroupBoxStyle.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.LayoutControl
{
    public enum LayoutGroupView
    {
        Group,
        GroupBox,
        Tabs
    }

    public enum LayoutItemLabelPosition
    {
        Left,
        Top
    }

    public partial class LayoutGroup : StackPanel
    {
        public static readonly DependencyProperty PaddingProperty = Control.PaddingProperty.AddOwner(typeof(LayoutGroup));

        public object Header { get; set; }
        public Style GroupBoxStyle { get; set; }
        public LayoutGroupView View { get; set; }
        public bool IsCollapsible { get; set; }

        public Thickness Padding
        {
            get { return (Thickness)GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }

        /// <summary>The outermost group that holds this one (itself when it is not inside another).</summary>
        public LayoutGroup Root
        {
            get
            {
                var root = this;
                while (root.Parent is LayoutGroup parent)
                {
                    root = parent;
                }
                return root;
            }
        }
    }

    public class LayoutControl : LayoutGroup
    {
    }

    public class LayoutItem : ContentControl
    {
        public object Label { get; set; }
        public LayoutItemLabelPosition LabelPosition { get; set; }
    }

    public partial class GroupBox : HeaderedContentControl
    {
        public static readonly DependencyProperty TitleVisibilityProperty = DependencyProperty.Register(
            nameof(TitleVisibility), typeof(Visibility), typeof(GroupBox), new PropertyMetadata(Visibility.Visible));

        public Visibility TitleVisibility
        {
            get { return (Visibility)GetValue(TitleVisibilityProperty); }
            set { SetValue(TitleVisibilityProperty, value); }
        }
    }
}
