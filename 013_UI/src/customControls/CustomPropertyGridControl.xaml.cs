/*
 * Code-behind for a property grid that narrows its visible rows with a DevExpress filter
 * expression. When the grid loads or gets a new DataContext, an object marked format-dependent is
 * filtered by the export type of a Machine DataContext. Any other object gets its filter from its
 * own IPropertyGridVisualizer.Filter, with Dependent passed as context. That filter is recomputed
 * on each cell value change.
 */
using Sydevan.CAM.Common.Interfaces;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.OnionSkins;
using Sydevan.CAM.Expressions;
using Sydevan.CAM.Utilities.Attributes;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.PropertyGrid;
using System.Windows;

namespace UI.customControls
{
    public partial class CustomPropertyGridControl
    {
        public static readonly DependencyProperty inputProperty =
            DependencyProperty.Register("Dependent", typeof(object), typeof(CustomPropertyGridControl), new PropertyMetadata(""));

        public object Dependent
        {
            get { return GetValue(inputProperty); }
            set { SetValue(inputProperty, value); }
        }

        public CustomPropertyGridControl()
        {
            InitializeComponent();
        }

        private void PGC_data_Loaded(object sender, RoutedEventArgs e)
        {
            var obj = ((sender as PropertyGridControl))?.SelectedObject;
            if (obj != null)
            {
                // A format-dependent object whose DataContext is not a Machine keeps its current
                // filter.
                if (FormatDependentAttribute.CheckDependent(obj))
                {
                    if (DataContext is Sydevan.CAM.CommonExport.Entities.Machines.Machine m)
                    {
                        (sender as PropertyGridControl).FilterCriteria = CriteriaOperator.Parse(LinkedFormatAttribute.GetFilter(m.settings.unitSettings.ExportType, obj));
                    }
                }
                else
                {
                    PGC_data_OnCellValueChanged(sender, null);
                }
            }
        }
        internal void PGC_data_OnCellValueChanged(object sender, CellValueChangedEventArgs args)
        {
            InvokeFilter(sender);
        }

        internal void InvokeFilter(object sender)
        {
            var PGC = sender as PropertyGridControl;
            if (PGC != null)
            {
                if (PGC.SelectedObject is IPropertyGridVisualizer w)
                {
                    object[] f = null;
                    // Only OnionStepNesting receives extra arguments, the two registry permission
                    // flags; other visualizers get null.
                    if (w is OnionStepNesting s)
                    {
                        f = new object[] { MainWindow.Registry.StaydownAdvancedAllowed(), MainWindow.Registry.CommonLineAllowed() };
                    }
                    PGC.FilterCriteria = CriteriaOperator.Parse(w.Filter(Dependent, f));
                }
            }
        }

        private void PGC_data_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Reuses the load logic so the filter follows the new object; the null event args are
            // not read.
            PGC_data_Loaded(sender, null);
        }
    }
}
