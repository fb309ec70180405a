// Stand-in for DevExpress.Data's ColumnInfo of the expression editors, which no registry serves: one field offered
// to an expression, with its category, description and type.
using System;

namespace DevExpress.Data.Controls.ExpressionEditor
{
    public class ColumnInfo
    {
        public string Name { get; set; }
        public string Category { get; set; }
        public string Description { get; set; }
        public Type Type { get; set; }
    }
}
