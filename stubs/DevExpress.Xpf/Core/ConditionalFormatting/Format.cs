// Stand-in for the DevExpress WPF conditional-format look (Format), which no registry serves: the brushes
// and font a matching row is drawn with.
using System.Windows;
using System.Windows.Media;

namespace DevExpress.Xpf.Core.ConditionalFormatting
{
    public class Format
    {
        public Brush Background { get; set; }
        public Brush Foreground { get; set; }
        public FontStyle? FontStyle { get; set; }
        public FontWeight? FontWeight { get; set; }
    }
}
