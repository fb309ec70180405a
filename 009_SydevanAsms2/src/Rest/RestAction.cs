/*
 * Base class for the actions in this folder that derive from it. It fixes ContentType to null and
 * TryNext to false, and leaves Execute, Parameters and Result for subclasses to fill in.
 */
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Asms2.Import;
using Sydevan.Asms2.ImportExport;
using Sydevan.Asms2.Optimizer;
using Sydevan.Asms2.Reservations;
using Sydevan.Asms2.Workflows;
using Sydevan.Data.Interfaces;
using Sydevan.Data.Migrations;
using ASMS2.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq.Expressions;

namespace Sydevan.Asms2.Rest
{
	public abstract class RestAction : IAction
	{
		public string ContentType => null;

		public abstract void Execute();

		public object Parameters { get; protected set; }

		public object Result { get; protected set; }

		/// <summary>
		/// Virtual so a subclass can return true; no subclass here overrides it.
		/// </summary>
		public virtual bool TryNext => false;
	}
}
