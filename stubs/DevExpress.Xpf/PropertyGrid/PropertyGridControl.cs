// Stand-in for the DevExpress WPF PropertyGridControl, which no registry serves: holds the selected object, its
// settings and filter, and the rows shown expanded.
using System.Windows;
using System.Windows.Controls;
using DevExpress.Data.Filtering;

namespace DevExpress.Xpf.PropertyGrid
{
    public class CellValueChangedEventArgs : RoutedEventArgs
    {
        public CellValueChangedEventArgs(string fieldName, object oldValue, object newValue, object row)
        {
            FieldName = fieldName;
            OldValue = oldValue;
            NewValue = newValue;
            Row = row;
        }

        public string FieldName { get; }
        public object OldValue { get; }
        public object NewValue { get; }
        public object Row { get; }
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs args);

    public class PropertyGridControl : Control
    {
        public static readonly DependencyProperty SelectedObjectProperty = DependencyProperty.Register(
            nameof(SelectedObject), typeof(object), typeof(PropertyGridControl), new PropertyMetadata(null));

        public object SelectedObject
        {
            get { return GetValue(SelectedObjectProperty); }
            set { SetValue(SelectedObjectProperty, value); }
        }

        public bool ReadOnly { get; set; }
        public CriteriaOperator FilterCriteria { get; set; }
        public bool ShowCategories { get; set; } = true;
        public bool ExpandCategoriesWhenSelectedObjectChanged { get; set; }

        public event CellValueChangedEventHandler CellValueChanged;

        /// <summary>The value of the selected row; the selected object while no row is picked.</summary>
        public object SelectedPropertyValue => SelectedObject;

        /// <summary>The paths of the rows shown expanded.</summary>
        public System.Collections.Generic.HashSet<string> ExpandedPaths { get; } = new System.Collections.Generic.HashSet<string>();

        public void Expand(string path)
        {
            ExpandedPaths.Add(path);
        }
    }
}
