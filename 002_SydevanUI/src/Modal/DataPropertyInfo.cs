/*
 * Describes fields for DevExpress's IDataColumnInfo, for expression editing. Each GetProperties
 * overload builds a root string column named "Expression" whose Columns list holds one child per
 * input entry. The name is used as both field name and caption. Values are set once at
 * construction, except UnboundExpression.
 */
using DevExpress.Data;
using System;
using System.Collections.Generic;
using Sydevan.Data.Dynamic;
using System.Linq;
using System.Reflection;

namespace Sydevan.UI.Modal
{
    public class DataPropertyInfo : IDataColumnInfo
    {
        /// <summary>
        /// For example, a property Age of type int yields a child with FieldName and Caption "Age"
        /// and a FieldType taken from DataTypes.GetValueType(int).
        /// </summary>
        public static DataPropertyInfo GetProperties(IEnumerable<PropertyInfo> properties) => new("Expression", "Expression", typeof(string)) { Columns = properties.Select(x => new DataPropertyInfo(x.Name, x.Name, x.PropertyType)).OfType<IDataColumnInfo>().ToList() };
        public static DataPropertyInfo GetProperties(IEnumerable<string> properties) => new DataPropertyInfo("Expression", "Expression", typeof(string)) { Columns = properties.Select(x => new DataPropertyInfo(x, x, typeof(object))).OfType<IDataColumnInfo>().ToList() };
        /// <summary>
        /// An entry whose type is null is described as object.
        /// </summary>
        public static DataPropertyInfo GetProperties(Dictionary<string, Type> properties) => new DataPropertyInfo("Expression", "Expression", typeof(string)) { Columns = properties.Select(x => new DataPropertyInfo(x.Key, x.Key, x.Value ?? typeof(object))).OfType<IDataColumnInfo>().ToList() };
        /// <summary>
        /// The given column infos are copied into a new list without being wrapped.
        /// </summary>
        public static DataPropertyInfo GetProperties(IEnumerable<IDataColumnInfo> properties) => new DataPropertyInfo("Expression", "Expression", typeof(string)) { Columns = properties.ToList() };
        /// <summary>
        /// One list, shared by every instance built without children.
        /// </summary>
        static readonly List<IDataColumnInfo> EmptyList = new();
        public DataPropertyInfo(string name, string caption, Type dataType, IEnumerable<IDataColumnInfo> properties = null)
        {
            Caption = caption;
            FieldName = name;
            // The stored type is whatever DataTypes.GetValueType returns, not necessarily dataType
            // itself.
            FieldType = DataTypes.GetValueType(dataType);
            if (properties is null)
                Columns = EmptyList;
            else
                Columns = properties.ToList();
        }
        public string Caption { get; private set; }
        public List<IDataColumnInfo> Columns { get; private set; }
        /// <summary>
        /// No data controller is ever supplied.
        /// </summary>
        public DataControllerBase Controller => null;
        public string FieldName { get; private set; }
        public Type FieldType { get; private set; }
        public string Name => FieldName;
        public string UnboundExpression { get; set; }
    }
}
