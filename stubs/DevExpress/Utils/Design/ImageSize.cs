// Stand-in for the DevExpress image gallery's size and type choices (DevExpress.Utils.Design), which no
// registry serves.
namespace DevExpress.Utils.Design
{
    public enum ImageSize
    {
        Size16x16,
        Size24x24,
        Size32x32
    }

    public enum ImageType
    {
        Colored
    }
}
