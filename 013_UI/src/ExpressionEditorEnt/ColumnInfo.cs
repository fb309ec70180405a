using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data;

namespace UI.ExpressionEditorEnt
{
    /// <summary>
    /// The column that the WinForms expression editor edits (MainWindow.getCondition): its fields are the
    /// properties of the object the condition is written for.
    /// </summary>
    public class ColumnInfo : IDataColumnInfo
    {
        public string Caption { get; set; }
        public List<IDataColumnInfo> Columns { get; } = new List<IDataColumnInfo>();
        public DataControllerBase Controller => null;
        public string FieldName { get; set; }
        public Type FieldType { get; set; }
        public string Name { get; set; }
        public string UnboundExpression { get; set; }

        /// <summary>One field per browsable property of the object; a null object gives no fields.</summary>
        public static ColumnInfo GetInfo(object obj)
        {
            var info = new ColumnInfo { Caption = obj?.GetType().Name, Name = obj?.GetType().Name, FieldType = obj?.GetType() };
            if (obj != null)
            {
                info.Columns.AddRange(TypeDescriptor.GetProperties(obj).Cast<PropertyDescriptor>()
                    .Where(x => x.IsBrowsable)
                    .Select(x => new ColumnInfo { Caption = x.DisplayName, Name = x.Name, FieldName = x.Name, FieldType = x.PropertyType }));
            }
            return info;
        }
    }
}
