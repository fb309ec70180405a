/*
 * Returns the live database schema together with a database version given by the caller.
 * Parameters and Args are the same SchemaArgs instance, so a value bound through Parameters is
 * what Execute reads from Args. The tables come from the database named by the configured ASMS2
 * connection string.
 */
using Sydevan.Asms2.Import;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Asms2.Reservations;
using Sydevan.Data;
using Sydevan.Data.Interfaces;
using ASMS2.Common;
using Newtonsoft.Json;
using System.Security.AccessControl;
using System.ComponentModel.DataAnnotations.Schema;
using Sydevan.Asms2.ImportExport;
using Sydevan.Data.Migrations;
using System.Data.Common;

namespace Sydevan.Asms2.Rest
{
	public class SchemaAction : IAction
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

		public SchemaAction.SchemaArgs Args { get; private set; }

		public SchemaAction()
		{
			// Assigns one instance to both properties so that they stay in step.
			Parameters = Args = new SchemaArgs();
		}

		public void Execute()
		{
			var schemaResult = new SqlChangeSet()
			{
				DatabaseVersion = Args.DatabaseVersion,
			};
			schemaResult.Tables = SqlDatabase.Open(ConfigManager.ConnectionStringASMS2).GetSchema();
			Result = schemaResult;
		}

		public class SchemaArgs
		{
			public int DatabaseVersion { get; set; }
		}
	}
}
