using DevExpress.Xpf.Core;
using System.Windows;

namespace UI.windows
{
    /// <summary>
    /// Edits one object in a property grid. The parent is handed to the grid as its Dependent, so an
    /// IPropertyGridVisualizer can filter its members by the object that holds it.
    /// </summary>
    public partial class SimplePropertyEditor : ThemedWindow
    {
        public SimplePropertyEditor(object obj, bool expandCategories, bool showCategories, object parent)
        {
            InitializeComponent();
            PGC_properties.Dependent = parent;
            PGC_properties.ShowCategories = showCategories;
            PGC_properties.ExpandCategoriesWhenSelectedObjectChanged = expandCategories;
            PGC_properties.SelectedObject = obj;
            PGC_properties.InvokeFilter(PGC_properties);
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
