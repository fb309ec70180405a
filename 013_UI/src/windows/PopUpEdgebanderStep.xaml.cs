using DevExpress.Xpf.Core;
using Sydevan.CAM.Common.Interfaces;
using System.Windows;

namespace UI.windows
{
    /// <summary>
    /// Edits one step or group of an edge bander (EdgeBanderControl). The edge bander's filter object is the
    /// step's Dependent, so the step filters its members by it and its expressions are written against it.
    /// </summary>
    public partial class PopUpEdgebanderStep : ThemedWindow
    {
        public object FilterObject { get; }

        public PopUpEdgebanderStep(IPropertyGridVisualizer step, object filterObject)
        {
            InitializeComponent();
            FilterObject = filterObject;
            PGC_step.Dependent = filterObject;
            PGC_step.ShowCategories = step?.ShowCategories() ?? true;
            PGC_step.SelectedObject = step;
            PGC_step.InvokeFilter(PGC_step);
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
