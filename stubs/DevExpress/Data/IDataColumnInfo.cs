// Stand-in for DevExpress.Data's field description for expression editors (IDataColumnInfo) and the
// data controller it may name, which no registry serves.
using System;
using System.Collections.Generic;

namespace DevExpress.Data
{
    public interface IDataColumnInfo
    {
        string Caption { get; }
        List<IDataColumnInfo> Columns { get; }
        DataControllerBase Controller { get; }
        string FieldName { get; }
        Type FieldType { get; }
        string Name { get; }
        string UnboundExpression { get; }
    }

    public class DataControllerBase
    {
    }
}
