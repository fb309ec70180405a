/*
 * Imports reservation rows when Body is set, or returns every reservation as ReservationData when
 * it is null. Rows are handled in order, and a HashSet of project names seen so far decides
 * whether a project is reset or reused. With UseTransaction, the first failing row rolls the whole
 * batch back and ends the call. Without it, each row's success or failure goes into a list.
 */
using Sydevan.Data.Business;
using Sydevan.Asms2.Reservations;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Transactions;

namespace Sydevan.Asms2.Rest
{
	public class ReservationArguments
	{
		/// <summary>
		/// JsonIgnore keeps Body out of the JSON form of Parameters, so it has to be set separately
		/// from the other arguments.
		/// </summary>
		[JsonIgnore]
		public List<ReservationData> Body { get; set; }

		public bool UseTransaction { get; set; }

		public bool AllowAdd { get; set; }
	}

	public class ReservationsImportAction : IAction
	{
		public ReservationArguments Args { get; private set; }

		public bool TryNext => false;

		public string ContentType => null;

		public object Parameters => Args;

		public ReservationsImportAction()
		{
			Args = new ReservationArguments();
		}

		public void Execute()
		{
			// A null Body means a read, not an import (see the else branch).
			if (Args.Body != null)
			{
				var ret = new List<object>();
				var n = 0;
				TransactionScope transaction = null;
				if (Args.UseTransaction)
					transaction = new TransactionScope();
				HashSet<string> referencedProjects = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
				foreach (var reservation in Args.Body)
				{
					try
					{
						var proj = Context.Create<CreateReservation>();
						var projId = Asms2DbContext.GetThreadContext().Set<Project>().Where(x => x.Name == reservation.ProjectName).Select(x => (int?)x.Id).FirstOrDefault();
						proj.ProjectId = projId.GetValueOrDefault();
						// Without AllowAdd, the first row that names a project deletes any
						// existing project with that name and sets ProjectId to 0, so Save creates
						// it afresh. Later rows with that name are already in the set and reuse
						// the id found by name, which is then the new project.
						if (!Args.AllowAdd && !referencedProjects.Contains(reservation.ProjectName))
						{
							if (projId.HasValue)
								Project.Delete(projId.Value);
							proj.ProjectId = 0;
						}
						else
						{
							proj.ProjectId = projId.GetValueOrDefault();
						}
						// The name is recorded even when the row has quantity 0, so a later row
						// with that name does not reset the project again.
						referencedProjects.Add(reservation.ProjectName);
						if (reservation.Quantity == 0)
						{
							// A zero-quantity row saves nothing. It reports the id found by the
							// name lookup, or 0 if there was none. It increments n itself because
							// continue skips the increment at the end of the loop.
							ret.Add(new { Row = n, Success = true, Message = "OK", Reserved = 0, ProjectId = projId.GetValueOrDefault() });
							n++;
							continue;
						}
						if (proj.ProjectId == 0)
							proj.Project.Name = reservation.ProjectName;
						proj.ProductId = reservation.ProductId;
						proj.Quantity = reservation.Quantity;
						proj.Save();
						// Single expects exactly one reservation per project and product after
						// Save. Reserved is what is still free: reserved 10 and used 3 reports 7.
						var r = Asms2DbContext.GetThreadContext().Set<Reservation>().Single(x => x.ProjectId == proj.ProjectId && x.ProductId == proj.ProductId);
						ret.Add(new { Row = n, Success = true, Message = "OK", Reserved = r.ReservedQuantity - r.UsedQuantity, ProjectId = r.ProjectId });
					}
					catch (Exception e)
					{
						// Reports the innermost exception's message, which usually holds the
						// database error rather than a wrapper.
						while (e.InnerException != null)
							e = e.InnerException;
						if (transaction != null)
						{
							// Disposing without Complete rolls back every row saved so far, so
							// Result holds only the failing row.
							transaction.Dispose();
							Result = new { Success = false, Row = n, Message = e.Message };
							return;
						}
						else
							ret.Add(new { Row = n, Success = false, Message = e.Message });
					}
					n++;
				}
				if (transaction != null)
				{
					// Changes are committed only after every row has succeeded.
					transaction.Complete();
					transaction.Dispose();
				}
				Result = ret;
			}
			else
			{
				Result = Asms2DbContext.GetThreadContext().Set<Reservation>().CreateProjection<ReservationData>();
			}
		}

		public object Result
		{
			get;
			private set;
		}
	}
}
