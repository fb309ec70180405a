// Stand-in for the DevExpress.Data column enums (unbound column type, sort order), which no registry serves.
namespace DevExpress.Data
{
    public enum UnboundColumnType
    {
        Bound,
        Integer,
        Decimal,
        DateTime,
        String,
        Boolean,
        Object
    }

    public enum ColumnSortOrder
    {
        None,
        Ascending,
        Descending
    }
}
