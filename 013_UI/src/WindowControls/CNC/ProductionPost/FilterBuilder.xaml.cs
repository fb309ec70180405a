/*
 * Empty user control whose code-behind only loads its XAML layout. It sets no DataContext and
 * wires no events.
 */
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.LayoutControl;
using System.Windows;
using System.Windows.Controls;
using UI.customControls;
using DevExpress.Xpf.Grid;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.CommonExport.Entities;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation;

using UI.Services;

namespace UI.WindowControls.CNC.ProductionPost
{
    /// <summary>
    /// Interaction logic for FilterBuilder.xaml
    /// </summary>
    public partial class FilterBuilder : UserControl
    {
       
        /// <summary>
        /// Nothing beyond InitializeComponent runs here, so any behaviour comes from the markup.
        /// </summary>
        public FilterBuilder()
        {
            InitializeComponent();
        }
    }
}
