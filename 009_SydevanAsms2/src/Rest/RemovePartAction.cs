/*
 * Records the removal of a part from a production order. Execute saves a ComponentXProductionOrder
 * row flagged Remove and reports either the saved values or the exception message.
 */
using Sydevan.Data.Business;
using Sydevan.Asms2.Production;
using Sydevan.Data.Interfaces;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Sydevan.Asms2.Rest
{
	public class RemovePartParameters
	{
		public int ProductionOrderId { get; set; }
		public int PartId { get; set; }
		public int? Quantity { get; set; }
	}

	public class RemovePartAction : IAction
	{
		public RemovePartAction()
		{
			Args = new RemovePartParameters();
		}

		public string ContentType => null;

		public bool TryNext => false;

		public object Parameters => Args;

		/// <summary>
		/// Any exception is caught here, so callers learn of failure only through Success being
		/// false in Result.
		/// </summary>
		public void Execute()
		{
			try
			{
				var cpo = Context.Create<ComponentXProductionOrder>();
				cpo.IdPO = Args.ProductionOrderId;
				cpo.IdComponent = Args.PartId;
				cpo.Remove = true;
				// A null Quantity becomes 1, so a request with only order and part ids removes one
				// unit.
				cpo.Quantity = Args.Quantity.GetValueOrDefault(1);
				cpo.Save();
				Result = new { Success = true, Args.ProductionOrderId, Args.PartId, cpo.Quantity };
			}
			catch (Exception e)
			{
				Result = new { Success = false, e.Message };
			}
		}

		public object Result
		{
			get;
			private set;
		}

		public RemovePartParameters Args
		{
			get;
			private set;
		}
	}
}
