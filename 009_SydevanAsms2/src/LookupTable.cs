/*
 * Persisted definition of a named lookup table with flags for codes, translations and new values,
 * plus a cached, case-insensitive lookup of a table's id by its name.
 */
using System;
using System.Linq.Expressions;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Sydevan.Data.Metadata;
using Sydevan.Data.Cache;
using System.Linq;

namespace Sydevan.Asms2
{
	[Serializable, Table("LookupTables")]
	public class LookupTable : Asms2PersistentEntity
	{
		[Display(Name = "resx:id")]
		public virtual int Id { get; set; }
		[Display(Name = "resx:name")]
		public virtual string Name { get; set; }
		[Display(Name = "resx:hasCode")]
		public virtual bool HasCode { get; set; }
		[Display(Name = "resx:allowTranslations")]
		public virtual bool AllowTranslations{ get; set; }
		[Display(Name = "resx:allowNewValues")]
		public virtual bool AllowNewValues { get; set; }

		/// <summary>
		/// Searches the cached tables. Returns 0 when no name matches, since FirstOrDefault on int
		/// falls back to 0, and the first cached match when names repeat.
		/// </summary>
		public static int GetIdByName(string name)
		{
			return CacheFactory.Get<LookupTable>().Where(x => x.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase)).Select(x => x.Id).FirstOrDefault();
		}
	}
}
