// Stand-in for the DevExpress WPF layout control (see LayoutControl.cs): collapsible groups and group boxes, with
// the group box caption settings that styles set.
using System.Windows;
using System.Windows.Media;

namespace DevExpress.Xpf.LayoutControl
{
    public enum GroupBoxMode
    {
        Standard,
        Light
    }

    public partial class LayoutGroup
    {
        /// <summary>
        /// Setting IsCollapsed here only stores the value and hides no items, unlike DevExpress,
        /// where a collapsible group that is collapsed shows just its header.
        /// </summary>
        public static readonly DependencyProperty IsCollapsedProperty = DependencyProperty.Register(
            nameof(IsCollapsed), typeof(bool), typeof(LayoutGroup), new PropertyMetadata(false));

        public bool IsCollapsed
        {
            get { return (bool)GetValue(IsCollapsedProperty); }
            set { SetValue(IsCollapsedProperty, value); }
        }

        public DataTemplate HeaderTemplate { get; set; }
        public GroupBoxMode Mode { get; set; }
    }

    public partial class GroupBox
    {
        /// <summary>
        /// These properties only hold their values, and no template in this stub reads them:
        /// collapsing hides nothing and the caption settings draw nothing, unlike DevExpress, whose
        /// group box collapses its content and shows its caption.
        /// </summary>
        public static readonly DependencyProperty IsCollapsedProperty = DependencyProperty.Register(nameof(IsCollapsed), typeof(bool), typeof(GroupBox));
        public static readonly DependencyProperty IsCollapsibleProperty = DependencyProperty.Register(nameof(IsCollapsible), typeof(bool), typeof(GroupBox));
        public static readonly DependencyProperty ShowCollapseButtonProperty = DependencyProperty.Register(nameof(ShowCollapseButton), typeof(bool), typeof(GroupBox));
        public static readonly DependencyProperty CaptionContentProperty = DependencyProperty.Register(nameof(CaptionContent), typeof(object), typeof(GroupBox));
        public static readonly DependencyProperty CaptionTemplateProperty = DependencyProperty.Register(nameof(CaptionTemplate), typeof(DataTemplate), typeof(GroupBox));
        public static readonly DependencyProperty CaptionImageSourceProperty = DependencyProperty.Register(nameof(CaptionImageSource), typeof(ImageSource), typeof(GroupBox));
        public static readonly DependencyProperty CaptionHorizontalAlignmentProperty = DependencyProperty.Register(nameof(CaptionHorizontalAlignment), typeof(HorizontalAlignment), typeof(GroupBox));
        public static readonly DependencyProperty CaptionVerticalAlignmentProperty = DependencyProperty.Register(nameof(CaptionVerticalAlignment), typeof(VerticalAlignment), typeof(GroupBox));
        public static readonly DependencyProperty HeaderBackgroundProperty = DependencyProperty.Register(nameof(HeaderBackground), typeof(Brush), typeof(GroupBox));

        public bool IsCollapsed { get => (bool)GetValue(IsCollapsedProperty); set => SetValue(IsCollapsedProperty, value); }
        public bool IsCollapsible { get => (bool)GetValue(IsCollapsibleProperty); set => SetValue(IsCollapsibleProperty, value); }
        public bool ShowCollapseButton { get => (bool)GetValue(ShowCollapseButtonProperty); set => SetValue(ShowCollapseButtonProperty, value); }
        public object CaptionContent { get => GetValue(CaptionContentProperty); set => SetValue(CaptionContentProperty, value); }
        public DataTemplate CaptionTemplate { get => (DataTemplate)GetValue(CaptionTemplateProperty); set => SetValue(CaptionTemplateProperty, value); }
        public ImageSource CaptionImageSource { get => (ImageSource)GetValue(CaptionImageSourceProperty); set => SetValue(CaptionImageSourceProperty, value); }
        public HorizontalAlignment CaptionHorizontalAlignment { get => (HorizontalAlignment)GetValue(CaptionHorizontalAlignmentProperty); set => SetValue(CaptionHorizontalAlignmentProperty, value); }
        public VerticalAlignment CaptionVerticalAlignment { get => (VerticalAlignment)GetValue(CaptionVerticalAlignmentProperty); set => SetValue(CaptionVerticalAlignmentProperty, value); }
        public Brush HeaderBackground { get => (Brush)GetValue(HeaderBackgroundProperty); set => SetValue(HeaderBackgroundProperty, value); }
    }
}
