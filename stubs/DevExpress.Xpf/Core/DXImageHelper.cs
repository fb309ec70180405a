// Stand-in for the DevExpress WPF image gallery (DXImageHelper), which no registry serves: the gallery's
// images are the maker's, so no image is found and the glyph stays empty.
using DevExpress.Utils.Design;
using System.Windows.Media;

namespace DevExpress.Xpf.Core
{
    public static class DXImageHelper
    {
        public static ImageSource GetImageSource(string id, ImageSize size = ImageSize.Size16x16, ImageType type = ImageType.Colored)
        {
            return null;
        }
    }
}
