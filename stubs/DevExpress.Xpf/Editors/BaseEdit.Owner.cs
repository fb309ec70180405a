// Stand-in for the DevExpress WPF editors (see BaseEdit.cs): when an editor posts its value, and the editor that
// holds a given element (a button of the editor, for example).
using System.Windows;
using System.Windows.Media;

namespace DevExpress.Xpf.Editors
{
    public partial class BaseEdit
    {
        public PostMode EditValuePostMode { get; set; }

        /// <summary>The nearest BaseEdit among the element and its visual or logical parents; null when there is none.</summary>
        public static BaseEdit GetOwnerEdit(DependencyObject element)
        {
            while (element != null && !(element is BaseEdit))
            {
                DependencyObject parent = element is Visual ? VisualTreeHelper.GetParent(element) : null;
                element = parent ?? LogicalTreeHelper.GetParent(element) ?? (element as FrameworkContentElement)?.Parent;
            }
            return element as BaseEdit;
        }
    }
}
