// Stand-in for the DevExpress WPF SimpleButton and DropDownButton, which no registry serves: a plain WPF button
// with a glyph; the drop-down button shows its popup content in a popup when clicked.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace DevExpress.Xpf.Core
{
    public class SimpleButton : Button
    {
        public static readonly DependencyProperty GlyphProperty = DependencyProperty.Register(
            nameof(Glyph), typeof(ImageSource), typeof(SimpleButton), new PropertyMetadata(null));

        public ImageSource Glyph
        {
            get { return (ImageSource)GetValue(GlyphProperty); }
            set { SetValue(GlyphProperty, value); }
        }
    }

    public class DropDownButton : SimpleButton
    {
        readonly Popup popup = new Popup { StaysOpen = false };

        public object PopupContent
        {
            get { return popup.Child; }
            set { popup.Child = value as UIElement; }
        }

        protected override void OnClick()
        {
            popup.PlacementTarget = this;
            popup.IsOpen = !popup.IsOpen;
            base.OnClick();
        }
    }
}
