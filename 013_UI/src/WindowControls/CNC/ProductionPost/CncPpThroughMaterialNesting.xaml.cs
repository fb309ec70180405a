/*
 * Nesting through-material settings panel that keeps three step-grid columns in step with the
 * nesting options of the bound InfoProductionPost. FilterColumns runs whenever a cell in the
 * settings property grid changes and whenever the step grid's DataContext changes, and it reads
 * the panel's own DataContext each time. The row buttons forward their events to UiHelper.
 */
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.LayoutControl;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UI.customControls;

namespace UI.WindowControls.CNC.ProductionPost
{
    /// <summary>
    /// Interaction logic for CncPpThroughMaterialNesting.xaml
    /// </summary>
    public partial class CncPpThroughMaterialNesting : UserControl
    {
        public CncPpThroughMaterialNesting()
        {
            this.InitializeComponent();
            this.PGC_Splitter_ThroughMaterialOperationNesting.CellValueChanged += this.FilterColumns;
        }

        private void FilterColumns(object sender, RoutedEventArgs e)
        {
            InfoProductionPost info = this.DataContext as InfoProductionPost;
            // If the DataContext is not an InfoProductionPost or has no nesting settings, the
            // columns keep whatever visibility they already had.
            if (info != null && info.ThroughMaterialOperationNesting != null)
            {
                GridColumn onionSkinningColumn = this.CG_steps.GC_Grid.Columns?.GetColumnByFieldName("EnableForOnionSkinning");
                GridColumn stayDownColumn = this.CG_steps.GC_Grid.Columns?.GetColumnByFieldName("EnableForStayDown");
                GridColumn scrapCuttingColumn = this.CG_steps.GC_Grid.Columns?.GetColumnByFieldName("EnableForScrapCutting");
                if (onionSkinningColumn == null || stayDownColumn == null || scrapCuttingColumn == null)
                {
                    // Columns are looked up by literal field name, so if any of the three names no
                    // longer matches a grid column, every later filter pass throws.
                    throw new Exception("Column is probably renamed.");
                }
                else
                {
                    onionSkinningColumn.Visible = info.ThroughMaterialOperationNesting.OnionSkinning.Enabled;
                    stayDownColumn.Visible = info.ThroughMaterialOperationNesting.StayDownNesting.Enabled;
                    // Example: skeleton enabled with UseNewVersion true hides the scrap-cutting
                    // column. Only Enable true with UseNewVersion false shows it.
                    scrapCuttingColumn.Visible = info.ThroughMaterialOperationNesting.skeleton.Enable && !info.ThroughMaterialOperationNesting.skeleton.UseNewVersion;
                }
            }
        }

        private void AddNewRow_Click(object sender, RoutedEventArgs e)
        {
            UiHelper.AddNewRow_Click(sender, e);
        }

        private void DeleteRowInView(object sender, RoutedEventArgs e)
        {
            UiHelper.DeleteRowInView(sender, e);
        }

        private void Duplicate_row_click(object sender, RoutedEventArgs e)
        {
           UiHelper.Duplicate_row_click(sender, e);
        }

        private void Edit_row_Click(object sender, RoutedEventArgs e)
        {
            UiHelper.Edit_row_click(sender, e);
        }

        private void expandLayoutGroupClick(object sender, MouseButtonEventArgs e)
        {
            UiHelper.ToggleLayoutGroup(sender);
        }

        private void CG_steps_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // FilterColumns ignores sender and e, so passing nulls is acceptable.
            FilterColumns(null, null);
        }
    }
}
