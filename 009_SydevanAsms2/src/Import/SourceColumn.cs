/*
 * Describes one column of an import source by its name, primitive data type and position. The
 * static constructor registers the validation rules once for the type, and the Name and DataType
 * setters raise notifications only when the value actually changes.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Cache;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Metadata;

namespace Sydevan.Asms2.Import
{
	public class SourceColumn : BusinessEntity
	{
		[Display(Name = "resx:name")]
		public virtual string Name
		{
			get => name;
			set
			{
				if (name != value)
				{
					name = value;
					Notify(nameof(Name));
				}
			}
		}

		[Display(Name = "resx:dataType")]
		[Lookup(typeof(Metadata), nameof(Metadata.PrimitivesLookupItems))]
		public virtual string DataType
		{
			get => dataType;
			set
			{
				if (dataType != value)
				{
					dataType = value;
					Notify(nameof(DataType));
				}
			}
		}

		[Display(Name = "resx:ordinal")]
		public virtual int Ordinal { get; set; }

		private string name;
		private string dataType;

		static SourceColumn()
		{
			Context.AddValidationRule<SourceColumn>(x => x.DataType, x => Metadata.Primitives.Contains(x.DataType), "Invalid data type");
			// Names must start with a letter or underscore, so "Part_No" passes while "2nd" and
			// "part-no" fail. A null name is tested as empty and also fails.
			Context.AddValidationRule<SourceColumn>(x => x.Name, x => Regex.IsMatch(x.Name ?? "", @"^[a-z_][a-z0-9_]*$", RegexOptions.IgnoreCase), "Invalid column name");
		}

		public SourceColumn()
		{
			// Defaulting to the string type's full name lets a new column pass the data type rule
			// before anything else is set.
			DataType = typeof(System.String).FullName;
		}

		/// <summary>
		/// Values are assigned through the setters after Context.Create, so Name and DataType raise
		/// their notifications.
		/// </summary>
		public static SourceColumn Create(string name, string dataType, int ordinal)
		{
			var instance = Context.Create<SourceColumn>();
			instance.Name = name;
			instance.DataType = dataType;
			instance.Ordinal = ordinal;
			return instance;
		}
	}
}
