/*
 * Lists the import/export profiles that are of type "I" and have CreateServiceEndpoint set.
 * Nothing is read from the request: Parameters is a bare object, and Execute stores the filtered
 * profile set in Result.
 */
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Asms2.Import;
using Sydevan.Asms2.ImportExport;
using Sydevan.Data.Interfaces;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Linq;
using System.Transactions;

namespace Sydevan.Asms2.Rest
{
	public class ImportHelpAction : IAction
	{
		public string ContentType => null;

		public ImportHelpAction()
		{
			Parameters = new object();
		}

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

		public void Execute()
		{
			// Both conditions must hold, so a type "I" profile without CreateServiceEndpoint is
			// left out.
			Result = Asms2DbContext.GetThreadContext().Set<ImportExportProfile>().Where(x => x.CreateServiceEndpoint && x.Type == "I");
		}
	}
}
