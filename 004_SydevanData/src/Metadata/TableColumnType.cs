/*
 * Row shape for the schema query: table, column, type definition text and view flag.
 */
namespace Sydevan.Data.Metadata
{
    public class TableColumnType
    {
        public string TableName { get; set; }
        public string ColumnName { get; set; }
        public string TypeDef { get; set; }
        public bool IsView { get; set; }
    }
}
