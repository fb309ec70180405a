// Stand-in for the DevExpress WPF grid (see GridControl.cs): the data context of a cell editor (the row's object
// and the cell value) and its value-holding base.
namespace DevExpress.Xpf.Grid
{
    public class EditableDataObject
    {
        public object Value { get; set; }
    }

    public class EditGridCellData : EditableDataObject
    {
        public object Row { get; set; }
    }
}
