// Stand-in for the DevExpress WPF SVG renderer, which no registry serves: the SVG images it names are the
// maker's and not shipped, so no image is made.
using System;
using System.Windows.Media;

namespace DevExpress.Xpf.Core.Native
{
    public static class WpfSvgRenderer
    {
        public static ImageSource CreateImageSource(Uri uri, object brush = null, object size = null, object palette = null, object state = null, object context = null, bool usePalette = false)
        {
            return null;
        }
    }
}
