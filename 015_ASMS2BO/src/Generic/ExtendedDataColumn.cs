using System;
using System.Data;
using System.Globalization;

namespace ASMS2.BO.Generic
{
	/// <summary>A view of a DataColumn; what it adds is kept in the column's ExtendedProperties.</summary>
	public class ExtendedDataColumn
	{
		public ExtendedDataColumn(DataColumn column)
		{
			Column = column;
		}

		public DataColumn Column { get; }

		public string Name => Column.ColumnName;

		/// <summary>Not shown to users.</summary>
		public bool IsHidden
		{
			get => Column.ExtendedProperties["IsHidden"] is true;
			set => Column.ExtendedProperties["IsHidden"] = value;
		}

		/// <summary>
		/// Stores the value converted to the column's type (blank gives DBNull); false, with the
		/// row unchanged, when it does not convert.
		/// </summary>
		public bool TrySetConverted(DataRow row, object value)
		{
			try
			{
				if (value == null || value is DBNull || (value is string s && string.IsNullOrWhiteSpace(s) && Column.DataType != typeof(string)))
					row[Column] = DBNull.Value;
				else
					row[Column] = Convert.ChangeType(value, Column.DataType, CultureInfo.InvariantCulture);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
