/*
 * Represents one row of imported flat-file data. It can build target entities from a type string,
 * load the prototype record a row points to, report label-printing settings, and choose a parser
 * format from the source file's first line. Column names come from ImportExecution constants and
 * are looked up on the runtime type through reflection, so subclasses supply the actual columns.
 * Changing the source-file column makes Notify detect Format again. GetCheckSum hashes the
 * remaining data columns, so rows with equal values get equal Guids.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Cache;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Formats;
using Sydevan.Data.Metadata;

namespace Sydevan.Asms2.Import
{
	public abstract class ImportSource : BusinessEntity
	{
		/// <summary>
		/// Cached prototype entity. The Prototype getter reuses it while its primary key still
		/// equals the prototype id column, and reloads it otherwise.
		/// </summary>
		private BusinessEntity prototype;

		public ImportSource()
		{
			Format = FlatFileParser.TabDelimited;
		}

		/// <summary>
		/// A type string that starts with LookupTableItem's full name yields a LookupTableItem
		/// whose table id is parsed from that string. Otherwise a positive parsed data type id
		/// makes the cached PropertySetTable create the entity, and any other id falls back to
		/// creating the parsed data type. Every result is flagged as coming from import.
		/// </summary>
		public static BusinessEntity CreateEntity(string entityType)
		{
			BusinessEntity result = null;

			var t = entityType;

			if (t.StartsWith(typeof(LookupTableItem).FullName))
			{
				var lookupTableItem = Context.Create<LookupTableItem>();
				lookupTableItem.LookupTableId = Metadata.ParseDataTypeId(t);
				result = lookupTableItem;
			}
			else
			{
				var dataTypeId = Metadata.ParseDataTypeId(t);
				if (dataTypeId > 0) result = CacheFactory.Get<PropertySetTable>(dataTypeId).CreateEntity();
				else result = Context.Create(Metadata.ParseDataType(t));
			}

			result._FromImport = true;

			return result;
		}

		/// <summary>
		/// The null source name is replaced by an empty string before the path call, so a row
		/// without a source file yields an empty name.
		/// </summary>
		public virtual string FileName => Path.GetFileNameWithoutExtension(GetSourceFileName() ?? "");

		[Browsable(false)]
		public BusinessEntity Prototype
		{
			get
			{
				// The LookupAttribute's Name selects the table to search, and "Components" is used
				// when the property has none. A missing column or a null id clears the cache and
				// returns null.
				var property = GetType().GetProperty(ImportExecution.PrototypeIdColumnName);
				if (property != null)
				{
					var attribute = property.GetCustomAttr<LookupAttribute>();
					var prototypeId = GetValue<int?>(ImportExecution.PrototypeIdColumnName);

					if (prototypeId.HasValue)
					{
						if (prototype == null || !prototypeId.Value.Equals(prototype.GetPrimaryKey()))
						{
							if (attribute == null) return prototype = Asms2DbContext.GetThreadContext().Find("Components", prototypeId);
							return prototype = Asms2DbContext.GetThreadContext().Find(attribute.Name, prototypeId);
						}

						return prototype;
					}
				}

				var result = prototype = null;

				return result;
			}
		}

		public bool ShouldPrint() => GetValue<bool?>(ImportExecution.PrintLabelColumnName) ?? false;

		/// <summary>
		/// Printing off gives 0, printing on with no count given gives 1, and otherwise the stored
		/// count is returned.
		/// </summary>
		public int LabelCount()
		{
			if (!ShouldPrint()) return 0;

			var count = GetValue<int?>(ImportExecution.LabelCountColumnName);
			if (count == null) return 1;

			return count.Value;
		}

		public override void Notify(string property = null)
		{
			if (property == ImportExecution.SourceFileColumnName)
			{
				// FileName is derived from the source file, so it is notified before Format is
				// re-detected.
				Notify(nameof(FileName));

				// Only a non-blank path to an existing file is read. A blank first line leaves
				// Format unchanged, and the current Separator is passed to the detection.
				if (GetProperty(ImportExecution.SourceFileColumnName).GetValue(this) is string file && !string.IsNullOrWhiteSpace(file) && File.Exists(file))
				{
					var first = File.ReadLines(file).FirstOrDefault();
					if (first != null && first.Trim().Length > 0)
					{
						Format = FlatFileParser.Autodetect(first, Separator);
						Notify(nameof(Format));
					}
				}
			}
			base.Notify(property);
		}

		[Display(Name = "resx:format")]
		[Lookup(typeof(FlatFileParser), nameof(FlatFileParser.GetInputFormats))]
		public virtual FlatFileParser Format { get; set; }

		[ReadOnly(true)]
		public virtual string Separator { get; set; }

		/// <summary>
		/// Format and Separator are never both visible: with a source file, Format shows while
		/// Separator is blank and Separator shows once it has a value. Any other name is visible.
		/// </summary>
		public override bool IsVisible(string name)
		{
			if ("Format".Equals(name, StringComparison.InvariantCultureIgnoreCase))
				return HasSourceFile() && string.IsNullOrWhiteSpace(Separator);
			if ("Separator".Equals(name, StringComparison.InvariantCultureIgnoreCase))
				return HasSourceFile() && !string.IsNullOrWhiteSpace(Separator);

			return true;
		}

		public bool HasSourceFile() => GetProperty(ImportExecution.SourceFileColumnName) != null;
		public string GetSourceFileName() => GetValue<string>(ImportExecution.SourceFileColumnName);

		public void SetPrototype(int? id)
		{
			var property = GetProperty(ImportExecution.PrototypeIdColumnName);
			if (property != null)
			{
				// The id is written before the check, so an unknown id stays set even though the
				// exception follows. The Prototype getter performs the actual lookup.
				property.SetValue(this, id);
				if (id != null && Prototype == null) throw new Exception($"Id {id} not found");
			}
		}

		public void SetLocationId(int id)
		{
			// The first property whose lookup attribute is named "Location" receives the id; the
			// method throws when none exists.
			var property = GetType().GetProperties().Where(x => DataTypes.GetLookupAttribute(x)?.Name == "Location").FirstOrDefault();
			if (property != null)
			{
				property.SetValue(this, id);
				return;
			}

			throw new Exception("Location Property Not Found!");
		}

		public void SetProductId(int id)
		{
			// Same search as SetLocationId, but for a lookup named "Product".
			var property = GetType().GetProperties().Where(x => DataTypes.GetLookupAttribute(x)?.Name == "Product").FirstOrDefault();
			if (property != null)
			{
				property.SetValue(this, id);
				return;
			}

			throw new Exception("Product Property Not Found!");
		}

		public void SetQuantity(int id)
		{
			var property = GetType().GetProperties().Where(x => x.Name == "Quantity").FirstOrDefault();
			if (property != null)
			{
				property.SetValue(this, id);
				return;
			}

			throw new Exception("Quantity Property Not Found!");
		}

		public void SetPurchaseOrder(string purchaseOrder)
		{
			var property = GetType().GetProperties().Where(x => x.Name == "PurchaseOrder").FirstOrDefault();
			if (property != null)
			{
				property.SetValue(this, purchaseOrder);
				return;
			}

			throw new Exception("PurchaseOrder Property Not Found!");
		}

		public override Guid GetCheckSum()
		{
			// The sorted dictionary orders keys by name, so the JSON, and therefore the hash, does
			// not depend on the order reflection returns properties in.
			var attributes = new SortedDictionary<string, object>();

			foreach (var column in GetType().GetProperties().Where(x => !typeof(BusinessEntity).Accepts(x.PropertyType)))
			{
				// The source file, file name, lookup flag, prototype and label columns are
				// excluded, so they never change the checksum; null values are skipped as well.
				if (column.Name.Equals(ImportExecution.SourceFileColumnName) || column.Name.Equals(nameof(FileName)))
					continue;

				if (column.Name.Equals(ImportExecution.IsLookupTableColumnName))
					continue;

				if (column.Name.Equals(ImportExecution.PrototypeIdColumnName))
					continue;

				if (column.Name.Equals(ImportExecution.PrintLabelColumnName))
					continue;

				if (column.Name.Equals(ImportExecution.LabelCountColumnName))
					continue;

				var value = column.GetValue(this);
				if (value == null)
					continue;

				// Trailing zeros are removed so equal amounts hash alike. For example, 1.50m
				// formats as "1.5" and parses back to 1.5m, giving the same JSON as 1.5m; at most
				// 13 decimal places are kept.
				if (value is decimal d) value = decimal.Parse(d.ToString("0.#############"));

				attributes.Add(column.Name, value);
			}

			var json = JsonConvert.SerializeObject(attributes);

			using var md5 = MD5.Create();
			// MD5 produces 16 bytes, exactly the length the Guid byte-array constructor requires.
			return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(json)));
		}
	}
}
