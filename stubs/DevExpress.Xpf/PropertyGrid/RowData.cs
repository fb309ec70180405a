// Stand-in for the DevExpress WPF property grid (see PropertyGridControl.cs): the data context of a row's editor,
// with the edited value, its path from the selected object, the parent row and the root row.
namespace DevExpress.Xpf.PropertyGrid
{
    public class RowData : DevExpress.Xpf.Grid.EditableDataObject
    {
        public string FullPath { get; set; }
        public RowData Parent { get; set; }

        /// <summary>The topmost row: the selected object itself.</summary>
        public RowData Root
        {
            get
            {
                var root = this;
                while (root.Parent != null)
                    root = root.Parent;
                return root;
            }
        }
    }
}
