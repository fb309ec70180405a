// Stand-in for the DevExpress WPF grid columns (see GridColumn.cs): a column pinned to the left or right edge, and
// whether the user may group by it.
namespace DevExpress.Xpf.Grid
{
    public enum FixedStyle
    {
        None,
        Left,
        Right
    }

    public partial class ColumnBase
    {
        public FixedStyle Fixed { get; set; }
        public DevExpress.Utils.DefaultBoolean AllowGrouping { get; set; } = DevExpress.Utils.DefaultBoolean.Default;
    }
}
