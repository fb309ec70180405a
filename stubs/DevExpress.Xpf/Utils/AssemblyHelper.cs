// Stand-in for DevExpress.Utils.AssemblyHelper and the DevExpress image assembly (DevExpress.Images.DXImages), which
// no registry serves: a pack URI for a resource of an assembly.
using System;
using System.Reflection;

namespace DevExpress.Utils
{
    public static class AssemblyHelper
    {
        public static Uri GetResourceUri(Assembly assembly, string path)
        {
            return new Uri($"pack://application:,,,/{assembly.GetName().Name};component/{path}", UriKind.Absolute);
        }
    }
}

namespace DevExpress.Images
{
    /// <summary>Names the image assembly; the images themselves are the maker's and not shipped.</summary>
    public static class DXImages
    {
    }
}
