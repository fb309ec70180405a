/*
 * Describes a custom property definition stored in the "Properties" table. Its generated column
 * names take the form "P{Id}_{Name}", or "P{a}x{b}_…" when one property sits inside another. Most
 * rule getters read the cached ValidationRuleTable rows for this Id, match the rule Type
 * case-insensitively, and return the first hit. Static helpers parse column names back into cached
 * property ids to resolve paths, visibility and read-only state. Referenced property sets and
 * lookup tables are fetched from the cache on first access.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using Sydevan.Asms2.DataModelling;
using Sydevan.Asms2.Localization;
using Sydevan.Data;
using Sydevan.Data.Cache;
using Sydevan.Data.Dynamic;

namespace Sydevan.Asms2
{
	[Serializable]
	[Table("Properties")]
	public class Asms2Property : Asms2PersistentEntity
	{
		/// <summary>
		/// This pattern is not anchored. "P12_" gives id=12, while for "P3x12_" the first branch
		/// fails at "x" and the second captures id=12, the inner property.
		/// </summary>
		private static Regex CustomPropertyIdMatch = new Regex("P(?:(?<id>\\d+)|(?:\\d+x(?<id>\\d+)))_", RegexOptions.IgnoreCase);
		/// <summary>
		/// "P3x12_" gives id=3 and id1=12, and "P12_" gives id=12 with id1 left empty.
		/// </summary>
		private static Regex CustomPropertiesMatch = new Regex("P(?:(?<id>\\d+)|(?:(?<id>\\d+)x(?<id1>\\d+)))_", RegexOptions.IgnoreCase);

		public class Path
		{
			public string Name { get; set; }
			public Asms2Property Property { get; set; }
			public Asms2Property SubProperty { get; set; }
		}

		/// <summary>
		/// Example: "P3x12_Weight" yields Property 3 and SubProperty 12. When the name does not
		/// match, only Name is set.
		/// </summary>
		public static Path GetPath(string name)
		{
			var match = CustomPropertiesMatch.Match(name);
			var path = new Path { Name = name };

			if (match.Success)
			{
				path.Property = CacheFactory.Get<Asms2Property>(int.Parse(match.Groups["id"].Value), false);

				if (!string.IsNullOrWhiteSpace(match.Groups["id1"].Value))
				{
					path.SubProperty = CacheFactory.Get<Asms2Property>(int.Parse(match.Groups["id1"].Value), false);
				}
			}

			return path;
		}

		/// <summary>
		/// For a composite name the inner id is used, so "P3x12_" returns property 12. A name
		/// without a match returns null.
		/// </summary>
		public static Asms2Property GetCustomProperty(string propertyName)
		{
			var match = CustomPropertyIdMatch.Match(propertyName);

			if (match.Success)
			{
				var id = int.Parse(match.Groups["id"].Value);
				return (Asms2Property)CacheFactory.GetCache<Asms2Property>().GetItem(new object[] { id });
			}
			return null;
		}

		public virtual int Id { get; set; }

		public virtual string Name { get; set; }

		public virtual string UniqueGroups { get; set; }

		public string GetPropertyName()
		{
			// Id 12 with Name "Color" gives "P12_Color". IsReadOnlyByNameRule searches a name
			// formula for this string.
			return string.Format("P{0}_{1}", Id, Name);
		}

		public static string GetHideExpression(int propertyId)
		{
			return CacheFactory.Get<ValidationRuleTable>().
				Where(x => x.PropertyId == propertyId && x.Type.Equals("hide", StringComparison.OrdinalIgnoreCase)).
				Select(x => x.ValidationRule).FirstOrDefault();
		}

		public virtual int? PropertySetId { get; set; }

		private PropertySetTable m_rps = null;
		public PropertySetTable ReferencedPropertySet
		{
			get
			{
				// Once a set has been loaded it is kept, even if ReferencedPropertySetId changes
				// later. A null cache result is retried on the next access.
				if (ReferencedPropertySetId != null && m_rps == null)
				{
					m_rps = CacheFactory.Get<PropertySetTable>(ReferencedPropertySetId.Value, false);
				}
				return m_rps;
			}
		}

		private LookupTable m_rlk = null;
		public LookupTable LookupTable
		{
			get
			{
				// Same lazy caching as ReferencedPropertySet, keyed by LookupTableId.
				if (LookupTableId != null && m_rlk == null)
				{
					m_rlk = CacheFactory.Get<LookupTable>(LookupTableId.Value, false);
				}
				return m_rlk;
			}
		}

		public virtual int? ReferencedPropertySetId { get; set; }

		public virtual int? SeqNb { get; set; }

		public virtual int? LookupTableId { get; set; }

		public virtual string Type { get; set; }

		public virtual int? Decimals { get; set; }

		/// <summary>
		/// Browsable(false) hides this property from property grids, and NotMapped keeps Entity
		/// Framework from mapping it to a column.
		/// </summary>
		[Browsable(false)]
		[PathAttribute("ReferencedPropertySetId.Name")]
		[NotMapped]
		public virtual string ReferencedPropertySetName { get; set; }

		/// <summary>
		/// A property is required when any "required" rule exists for it; the rule text itself is
		/// not read.
		/// </summary>
		public bool IsRequired()
		{
			return CacheFactory.Get<ValidationRuleTable>().
				Any(x => x.PropertyId == this.Id && x.Type.Equals("required", StringComparison.InvariantCultureIgnoreCase));
		}

		public string GetHideExpression()
		{
			return CacheFactory.Get<ValidationRuleTable>().
				Where(x => x.PropertyId == this.Id && x.Type.Equals("hide", StringComparison.InvariantCultureIgnoreCase)).
				Select(x => x.ValidationRule).FirstOrDefault();
		}
		public string GetFileFilter()
		{
			return CacheFactory.Get<ValidationRuleTable>().
				Where(x => x.PropertyId == this.Id && x.Type.Equals("filefilter", StringComparison.InvariantCultureIgnoreCase)).
				Select(x => x.ValidationRule).FirstOrDefault();
		}

		public string GetDefaultFolder()
		{
			return CacheFactory.Get<ValidationRuleTable>().
				Where(x => x.PropertyId == this.Id && x.Type.Equals("defaultfolder", StringComparison.InvariantCultureIgnoreCase)).
				Select(x => x.ValidationRule).FirstOrDefault();
		}


		public string GetValidationExpression()
		{
			return CacheFactory.Get<ValidationRuleTable>().
				Where(x => x.PropertyId == this.Id && x.Type.Equals("script", StringComparison.InvariantCultureIgnoreCase)).
				Select(x => x.ValidationRule).FirstOrDefault();
		}

		public string GetFormulaExpression()
		{
			return CacheFactory.Get<ValidationRuleTable>().
				Where(x => x.PropertyId == this.Id && x.Type.Equals("formula", StringComparison.InvariantCultureIgnoreCase)).
				Select(x => x.ValidationRule).FirstOrDefault();
		}

		public string GetPatternExpression()
		{
			// Unlike the other getters, this one returns the rule's Pattern field rather than
			// ValidationRule.
			return CacheFactory.Get<ValidationRuleTable>().
				Where(x => x.PropertyId == this.Id && x.Type.Equals("pattern", StringComparison.InvariantCultureIgnoreCase)).
				Select(x => x.Pattern).FirstOrDefault();
		}

		public string GetDefaultExpression()
		{
			return CacheFactory.Get<ValidationRuleTable>().
				Where(x => x.PropertyId == this.Id && x.Type.Equals("default", StringComparison.InvariantCultureIgnoreCase)).
				Select(x => x.ValidationRule).FirstOrDefault();
		}

		public string GetReadOnlyExpression()
		{
			return CacheFactory.Get<ValidationRuleTable>().
				Where(x => x.PropertyId == this.Id && x.Type.Equals("readonly", StringComparison.InvariantCultureIgnoreCase)).
				Select(x => x.ValidationRule).FirstOrDefault();
		}



		/// <summary>
		/// Reads the RangeFrom text of the first "length" rule whose value is not blank, so a
		/// RangeFrom of "3" gives 3. When no such rule exists the result is null.
		/// </summary>
		public int? GetMinLength()
		{
			return CacheFactory.Get<ValidationRuleTable>().
				Where(x => x.PropertyId == this.Id && x.Type.Equals("length", StringComparison.InvariantCultureIgnoreCase)).
				Select(x => x.RangeFrom).
				Where(x => !string.IsNullOrWhiteSpace(x)).
				Select(x => (int?)int.Parse(x)).FirstOrDefault();
		}



		/// <summary>
		/// Same lookup as GetMinLength, but it takes the RangeTo text.
		/// </summary>
		public int? GetMaxLength()
		{
			return CacheFactory.Get<ValidationRuleTable>().
				Where(x => x.PropertyId == this.Id && x.Type.Equals("length", StringComparison.InvariantCultureIgnoreCase)).
				Select(x => x.RangeTo).
				Where(x => !string.IsNullOrWhiteSpace(x)).
				Select(x => (int?)int.Parse(x)).FirstOrDefault();
		}

		/// <summary>
		/// Unlike ReferencedPropertySet, the result is not kept. ReferencedPropertySetId must be
		/// set, because .Value on a null id throws InvalidOperationException.
		/// </summary>
		public PropertySetTable GetReferencedPropertySet()
		{
			return CacheFactory.Get<PropertySetTable>(ReferencedPropertySetId.Value, false);
		}

		/// <summary>
		/// Same parsing as GetMinLength, applied to "range" rules.
		/// </summary>
		public int? GetMinRange()
		{
			return CacheFactory.Get<ValidationRuleTable>().
				Where(x => x.PropertyId == this.Id && x.Type.Equals("range", StringComparison.InvariantCultureIgnoreCase)).
				Select(x => x.RangeFrom).
				Where(x => !string.IsNullOrWhiteSpace(x)).
				Select(x => (int?)int.Parse(x)).FirstOrDefault();
		}



		public int? GetMaxRange()
		{
			return CacheFactory.Get<ValidationRuleTable>().
				Where(x => x.PropertyId == this.Id && x.Type.Equals("range", StringComparison.InvariantCultureIgnoreCase)).
				Select(x => x.RangeTo).
				Where(x => !string.IsNullOrWhiteSpace(x)).
				Select(x => (int?)int.Parse(x))
				.FirstOrDefault();
		}

		

		/// <summary>
		/// A column is hidden only when a hide expression, once trimmed, is literally "true". Any
		/// other expression, a script included, counts as visible here. For the two-id form, a hide
		/// rule on either referenced property hides the column.
		/// </summary>
		public static bool IsCustomVisible(string name)
		{
			var match = Languages.CustomColumnMatch1.Match(name);

			if (match.Success)
			{
				if ((CacheFactory.Get<Asms2Property>(int.Parse(match.Groups["id"].Value), false).GetHideExpression() ?? "").Trim().Equals("true", StringComparison.OrdinalIgnoreCase))
				{
					return false;
				}
			}
			else
			{
				match = Languages.CustomColumnMatch2.Match(name);
				if (match.Success)
				{
					if ((CacheFactory.Get<Asms2Property>(int.Parse(match.Groups["id1"].Value), false).GetHideExpression() ?? "").Trim().Equals("true", StringComparison.OrdinalIgnoreCase))
					{
						return false;
					}
					if ((CacheFactory.Get<Asms2Property>(int.Parse(match.Groups["id2"].Value), false).GetHideExpression() ?? "").Trim().Equals("true", StringComparison.OrdinalIgnoreCase))
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// A two-id column is read-only when the property set of the property named by id2 has a
		/// NameFormula that does not mention that property's "P{Id}_{Name}". Example: formula
		/// "P5_Code + P7_Label" and property 9 "Note" give read-only. An empty formula leaves the
		/// column editable. The property must have a PropertySetId.
		/// </summary>
		public static bool IsReadOnlyByNameRule(string name)
		{
			var match = Languages.CustomColumnMatch2.Match(name);

			if (match.Success)
			{
				var c = CacheFactory.Get<Asms2Property>(int.Parse(match.Groups["id2"].Value), false);
				var ps = CacheFactory.Get<PropertySetTable>(c.PropertySetId.Value, false);
				if (!string.IsNullOrWhiteSpace(ps.NameFormula) && ps.NameFormula.IndexOf(c.GetPropertyName(), StringComparison.OrdinalIgnoreCase) < 0)
				{
					return true;
				}
			}
			return false;
		}
	}
}
