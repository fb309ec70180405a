/*
 * Lists sheet products that still have stock or no limit, optionally only those at given
 * locations. Filters are applied to products first, then to the DefaultSheetsView projection.
 */
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Asms2.Optimizer;
using Sydevan.Data.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sydevan.Asms2.Rest
{
	public class SheetsQueryParameters
	{
		public List<int> Location { get; set; }
	}

	public class SheetsExportAction : IAction
	{
		public SheetsExportAction()
		{
			Args = new SheetsQueryParameters();
		}

		public bool TryNext => false;

		public string ContentType => null;

		public object Parameters => Args;

		public void Execute()
		{
			// Matches any product whose TypeName contains "Sheet" anywhere in it.
			var products = Asms2DbContext.GetThreadContext().Set<Product>().Where(x => x.TypeName.IndexOf("Sheet") >= 0);
			// A null or empty Location list means no location filter. Otherwise a product is kept
			// if it shares at least one location id with the list.
			if (Args.Location != null && Args.Location.Any())
				products = products.Where(x => x.Locations.Intersect(Args.Location).Any());
			var proj = products.CreateProjection<DefaultSheetsView>();
			// A sheet with zero quantity still appears when SheetNoLimit is "1".
			proj = proj.Where(x => x.SheetQty > 0 || x.SheetNoLimit == "1");
			Result = proj;
		}

		public object Result { get; private set; }
		public SheetsQueryParameters Args { get; private set; }
	}
}
