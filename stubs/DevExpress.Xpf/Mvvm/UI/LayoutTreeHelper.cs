// Stand-in for DevExpress.Mvvm.UI.LayoutTreeHelper, which no registry serves: the visual descendants of an element.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace DevExpress.Mvvm.UI
{
    public static class LayoutTreeHelper
    {
        public static IEnumerable<DependencyObject> GetVisualChildren(DependencyObject parent)
        {
            if (parent == null || !(parent is Visual))
                yield break;
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                yield return child;
                foreach (var descendant in GetVisualChildren(child))
                    yield return descendant;
            }
        }
    }
}
