// Stand-in for the DevExpress WPF visual-tree helpers (DevExpress.Xpf.Core.Native), which no registry
// serves: searches of the visual tree and of an element's parents.
using System;
using System.Windows;
using System.Windows.Media;

namespace DevExpress.Xpf.Core.Native
{
    public static class LayoutHelper
    {
        /// <summary>The first element under root (root included) that the predicate accepts.</summary>
        public static FrameworkElement FindElement(FrameworkElement root, Predicate<FrameworkElement> predicate)
        {
            if (root == null)
            {
                return null;
            }
            if (predicate(root))
            {
                return root;
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(root); i++)
            {
                var found = FindElement(VisualTreeHelper.GetChild(root, i) as FrameworkElement, predicate);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>Calls the action on root and every element under it.</summary>
        public static void ForEachElement(FrameworkElement root, Action<FrameworkElement> action)
        {
            FindElement(root, x =>
            {
                action(x);
                return false;
            });
        }

        /// <summary>The element itself or its nearest visual or logical parent of type T.</summary>
        public static T FindElementByTypeInParents<T>(this DependencyObject element) where T : DependencyObject
        {
            while (element != null && !(element is T))
            {
                element = (element is Visual ? VisualTreeHelper.GetParent(element) : null) ?? LogicalTreeHelper.GetParent(element);
            }
            return (T)element;
        }
    }
}
