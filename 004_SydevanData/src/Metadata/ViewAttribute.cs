/*
 * Subclass of TableAttribute that only passes the given name to its base constructor.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Sydevan.Data.Metadata
{
    public class ViewAttribute: TableAttribute
	{
		public ViewAttribute(string name):base(name)
		{
		}
	}
}
