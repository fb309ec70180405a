/*
 * Groups every Metadata.All entry by its category key into a dictionary from category to type
 * names.
 */
using Sydevan.Data.Business;
using Sydevan.Asms2.Import;
using Sydevan.Asms2.ImportExport;
using Sydevan.Data.Interfaces;
using System.Linq;

namespace Sydevan.Asms2.Rest
{
	public class TypesAction : RestAction
	{
		public TypesAction()
		{
		}

		public override void Execute()
			=> Result = Metadata.All.GroupBy(x => x.Key).ToDictionary(x => x.Key, x => x.Select(y => y.Value));
	}
}
