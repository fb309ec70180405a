/*
 * Dumps the contents of the database. For each table in the schema it reads every row as a
 * column-to-value dictionary and returns these lists keyed by table name.
 */
using Sydevan.Asms2.Workflows;
using Sydevan.Data.Interfaces;
using Sydevan.Data.Migrations;
using System.Collections.Generic;
using ASMS2.Common;
using Newtonsoft.Json;

namespace Sydevan.Asms2.Rest
{
	public class SnapshotAction : IAction
	{
		public string ContentType => null;

		public object Parameters
		{
			get;
			private set;
		}

		public object Result
		{
			get;
			private set;
		}

		public bool TryNext => false;

		public SnapshotAction()
		{
		}

		public void Execute()
		{
			var db = SqlDatabase.Open(ConfigManager.ConnectionStringASMS2);
			var schemaResult = db.GetSchema();
			Dictionary<string, List<Dictionary<string,object>>> ret = new Dictionary<string, List<Dictionary<string, object>>>();
			foreach(var item in schemaResult)
			{
				var result = db.Execute((cmd) => 
					cmd.DictionaryQuery("SELECT * FROM " + item.Name)
				) ;
				// Empty tables are left out, so a missing key means the table had no rows.
				if(result.Count > 0)
					ret.Add(item.Name, result);

			}
			Result = ret;
		}
	}
}
