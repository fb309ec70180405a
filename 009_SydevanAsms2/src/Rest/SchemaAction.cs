using Sydevan.Asms2.Import;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Asms2.InversionOfControl.TemporaryStore;
using Sydevan.Asms2.PropertyGrid;
using Sydevan.Asms2.Reservations;
using Sydevan.Asms2.Resource;
using Sydevan.Data;
using ASMS2.BO.Production.Production;
using Sydevan.Data.Dynamic.Metadata;
using Sydevan.Data.Interfaces;
using Sydevan.Data.Security;
using Sydevan.Asms2.SecurityGroups;
using ASMS2.BO.Common;
using ASMS2.Common;
using Newtonsoft.Json;
using System.Security.AccessControl;
using ASMS2.BO.Production.Maintenance;
using System.ComponentModel.DataAnnotations.Schema;
using Sydevan.Asms2.Import.Profiles;
using Sydevan.Asms2.ImportExport;
using Sydevan.Asms2.Environment;
using Sydevan.Asms2.Configuration;
using Sydevan.Asms2.ServiceEndpoint;
using Sydevan.Asms2.Asynchronous;
using Sydevan.Asms2.Solver;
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
