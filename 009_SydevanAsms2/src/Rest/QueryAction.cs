/*
 * Wraps a query factory supplied by the caller. Execute runs it and exposes the returned
 * IQueryable as Result.
 */
using System;
using System.Linq;
using Sydevan.Data.Dynamic;
using Sydevan.Asms2.ImportExport;
using Sydevan.Asms2.Optimizer;
using ASMS2.Common;

namespace Sydevan.Asms2.Rest
{
	public class QueryAction : RestAction
	{

		public QueryAction(Func<IQueryable> fn)
		{
			Fn = fn;
		}

		public Func<IQueryable> Fn { get; private set; }

		/// <summary>
		/// The factory runs again on each Execute call, not once in the constructor.
		/// </summary>
		public override void Execute() => Result = Fn();
	}
}
