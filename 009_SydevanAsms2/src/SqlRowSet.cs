/*
 * Holds a table name, its column names and rows of values.
 */
using System.Collections.Generic;

public class SqlRowSet
{
	public string Table { get; set; }
	public List<string> Columns { get; set; }
	public List<List<object>> Rows { get; set; }
}
