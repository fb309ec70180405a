/*
 * Window for editing a post-processor mapping: the property grid shows the mapping itself, and the
 * grid lists its extended mappings, with adding and deleting rows handed to shared UiHelper
 * handlers.
 */
using Sydevan.CAM.CommonExport.Entities.ProductionPosts;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PostProcMapping;

using DevExpress.Xpf.Grid;

using System.Windows;

namespace UI.windows
{
    public partial class ChangeExtenedMapping : Window
    {
        public PostProcessorMapping InputObject { get; set; }

        public ChangeExtenedMapping(PostProcessorMapping obj)
        {
            InputObject = obj;
            InitializeComponent();

            PGC_PropertyList.SelectedObject = obj;
            // A null mapping leaves the grid empty rather than throwing.
            GC_Mappings.ItemsSource = obj?.ExtendedMappings;
        }

        private void SB_Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void DeleteRowInView(object sender, RoutedEventArgs e)
        {
            UiHelper.DeleteRowInView(sender, e);
        }

        private void AddNewRow_Click(object sender, RoutedEventArgs e)
        {
            UiHelper.AddNewRow_Click(sender, e);
        }
    }
}
