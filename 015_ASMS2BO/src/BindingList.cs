/*
 * Load wraps each dictionary in a BindingRow, whose initial values are that row's contents. A null
 * sequence yields an empty list.
 */
using System;
using System.Collections.Generic;

namespace ASMS2.BO
{
	/// <summary>Rows of a query, bindable to grids.</summary>
	[Serializable]
	public class BindingList : System.ComponentModel.BindingList<BindingRow>
	{
		public static BindingList Load(IEnumerable<Dictionary<string, object>> rows)
		{
			var list = new BindingList();
			if (rows != null)
				foreach (var row in rows)
					list.Add(new BindingRow(row));
			return list;
		}
	}
}
