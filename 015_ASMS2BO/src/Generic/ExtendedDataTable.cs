using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ASMS2.BO.Generic
{
	/// <summary>
	/// A DataTable whose columns are seen as ExtendedDataColumn and whose rows are
	/// ExtendedDataRow; it always belongs to an ExtendedDataSet.
	/// </summary>
	[Serializable]
	public class ExtendedDataTable : DataTable
	{
		public new IEnumerable<ExtendedDataColumn> Columns => base.Columns.Cast<DataColumn>().Select(x => new ExtendedDataColumn(x));

		public new ExtendedDataSet DataSet
		{
			get
			{
				if (base.DataSet is ExtendedDataSet ds)
					return ds;
				ds = new ExtendedDataSet();
				ds.Tables.Add(this);
				return ds;
			}
		}

		/// <summary>The column with that name (case ignored), or null.</summary>
		public ExtendedDataColumn GetColumn(string name)
		{
			var c = base.Columns[name];
			return c == null ? null : new ExtendedDataColumn(c);
		}

		/// <summary>Adds the column unless one of that name is there already.</summary>
		public ExtendedDataColumn EnsureColumn(string name, Type type)
		{
			return GetColumn(name) ?? new ExtendedDataColumn(base.Columns.Add(name, type));
		}

		/// <summary>Removes the columns of those names that the table has.</summary>
		public void RemoveColumns(params string[] names)
		{
			foreach (var name in names)
				if (base.Columns.Contains(name))
					base.Columns.Remove(name);
		}

		public new ExtendedDataRow NewRow()
		{
			return (ExtendedDataRow)base.NewRow();
		}

		public void Add(ExtendedDataRow row)
		{
			Rows.Add(row);
		}

		protected override Type GetRowType()
		{
			return typeof(ExtendedDataRow);
		}

		protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
		{
			return new ExtendedDataRow(builder);
		}
	}

	public class ExtendedDataRow : DataRow
	{
		protected internal ExtendedDataRow(DataRowBuilder builder) : base(builder)
		{
		}

		/// <summary>The Id column; 0 while the row has none.</summary>
		public int Id => Table.Columns.Contains("Id") && this["Id"] is not DBNull ? Convert.ToInt32(this["Id"]) : 0;
	}
}
