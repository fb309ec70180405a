// Stand-in for the DevExpress WPF FlowLayoutControl, which no registry serves: an items control whose items flow
// in a wrap panel.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.LayoutControl
{
    public class FlowLayoutControl : ItemsControl
    {
        public FlowLayoutControl()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(WrapPanel)));
        }
    }
}
