/*
 * Editor control for a TrueShape production post held as its DataContext. After each context
 * change, and after each cell change in the through-material property grid, FilterColumns shows or
 * hides the onion-skinning and stay-down step columns to match the enabled options. The edit
 * button opens a modal property editor for the selected step. TrySet returns false and leaves the
 * control untouched for any other post type.
 */
using System;
using DevExpress.Xpf.Editors;
using System.Windows;
using System.Windows.Controls;
using Serilog;
using UI.customControls;
using DevExpress.Xpf.Grid;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.CommonExport.Entities;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation;
using UI.Services;
using UI.windows;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts;
using Sydevan.CAM.CommonExport.Entities.TrueShape;

namespace UI.WindowControls.CNC.ProductionPost
{
    /// <summary>
    /// Interaction logic for CncPpTsBuilder.xaml
    /// </summary>
    public partial class CncPpTsBuilder : UserControl, ICncPpBuilder
    {
        /// <summary>
        /// Recomputed from DataContext on each read, so it is null when the context is missing or
        /// of another type.
        /// </summary>
        private InfoProductionPostTrueShape currentPost => this.DataContext as InfoProductionPostTrueShape;
        public CncPpTsBuilder(InfoProductionPostTrueShape context = null)
        {
            InitializeComponent();
            this.DataContext = context;
            CG_ThroughMaterial_Steps.EditClick += CG_ThroughMaterial_Steps_EditClick;


            PGCS_production_post_precalc_ThroughMaterial.CellValueChanged += this.FilterColumns;

            // Sets the initial column visibility. With a null context this does nothing.
            FilterColumns(this, null);

        }
        private void FilterColumns(object sender, RoutedEventArgs e)
        {
            InfoProductionPostTrueShape info = this.DataContext as InfoProductionPostTrueShape;
            if (info != null && info.ThroughMaterial != null)
            {
                GridColumn onionSkinningColumn = this.CG_ThroughMaterial_Steps.GC_Grid.Columns?.GetColumnByFieldName("EnableForOnionSkinning");
                GridColumn stayDownColumn = this.CG_ThroughMaterial_Steps.GC_Grid.Columns?.GetColumnByFieldName("EnableForStayDown");
                if (onionSkinningColumn == null || stayDownColumn == null)
                {
                    // Field names are matched as literal strings, so a missing column makes every
                    // later filter pass throw.
                    throw new Exception("Column is probably renamed.");
                }
                else
                {
                    onionSkinningColumn.Visible = info.ThroughMaterial.OnionSkinning.Enabled;
                    stayDownColumn.Visible = info.ThroughMaterial.StayDownNesting.Enabled;
                }
            }
        }

        private void CG_ThroughMaterial_Steps_EditClick(object sender, RoutedEventArgs e)
        {
            // The editor receives the selected step and the bound post's ThroughMaterial settings,
            // which is null when no TrueShape post is bound.
            SimplePropertyEditor editor = new SimplePropertyEditor(this.CG_ThroughMaterial_Steps.SelectedObject, true, true, this.currentPost?.ThroughMaterial);
            editor.ShowDialog();
        }

        public void SetCurrent(InfoGeneralProductionPost info)
        {
            // Accepts any general post. A non-TrueShape post makes currentPost null, so
            // FilterColumns leaves the columns unchanged.
            this.DataContext = info;
            FilterColumns(this, null);
        }

        public InfoGeneralProductionPost GetCurrent()
        {
            return this.currentPost;
        }

        internal ProductionPostTrueShape GetCurrentPost()
        {
            return this.currentPost?.ProductionPost;
        }

        public bool TrySet(InfoGeneralProductionPost post)
        {
            if (post != null && post is InfoProductionPostTrueShape info)
            {
                SetCurrent(post);
                return true;
            }
            return false;
        }
    }
}
