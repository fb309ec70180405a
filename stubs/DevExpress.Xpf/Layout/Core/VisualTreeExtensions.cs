// Stand-in for the DevExpress WPF visual-tree enumeration helper (DevExpress.Xpf.Layout.Core), which no
// registry serves: an element's direct visual children.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace DevExpress.Xpf.Layout.Core
{
    public static class VisualTreeExtensions
    {
        public static IEnumerable<DependencyObject> VisualChildren(this DependencyObject element)
        {
            if (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
                {
                    yield return VisualTreeHelper.GetChild(element, i);
                }
            }
        }
    }
}
