/*
 * Base class for persisted entities. It limits the persisted properties to visible ones that carry
 * a Column attribute, and adds the name-based read-only rule from Asms2Property to the base check.
 * It asks a SQL function for a GUID row identity built from the entity's filled identity columns.
 * It deletes by primary key in a fresh context and then invalidates the cache entry. The generic
 * path helpers let a [Path]-tagged property read and write another property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.RegularExpressions;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.Entity;
using Sydevan;
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Cache;
using Sydevan.Asms2;

namespace Sydevan.Asms2
{
	[Serializable]
	public abstract class Asms2PersistentEntity : BusinessEntity
	{
		
		
		/// <summary>
		/// Matches a custom-column prefix at the start of a name: "P12_" yields id=12, and "P3x12_"
		/// yields id0=3 and id=12.
		/// </summary>
		public static Regex CustomPropertyMatcher = new Regex("^P(?:(?<id>\\d+)|(?<id0>\\d+)x(?<id>\\d+))_", RegexOptions.IgnoreCase);
		public static Regex CustomPropertyLevel0Matcher = new Regex("^P(?<id>\\d+)_", RegexOptions.IgnoreCase);

		public virtual IEnumerable<PropertyInfo> GetPersistedProperties()
		{
			return Context.GetRules(this).GetVisibleProperties().Where(x => x.GetCustomAttr<ColumnAttribute>() != null);
		}

		public override bool IsReadOnly(string name)
		{
			return base.IsReadOnly(name) || Asms2Property.IsReadOnlyByNameRule(name);
		}

		public virtual string GetDefaultName()
		{
			return string.Empty;
		}

		/// <summary>
		/// With the default rule, a property is an identity column when it carries Column and has
		/// an underscore after its first character, as in "P12_Color".
		/// </summary>
		protected virtual bool IsRowIdentityColumn(PropertyInfo property)
		{
			return property.GetCustomAttr<ColumnAttribute>() != null && property.Name.IndexOf('_') > 0;
		}

		protected virtual Guid? GetRowIdentity()
		{
			var table = this.GetType().GetTableName();
			var parameterList = new StringBuilder();
			var selectList = new StringBuilder();
			var parameters = new List<object>();

			// Sorting by lowercase name keeps the column order the same on every call. Null,
			// DBNull and blank strings are skipped, so only filled values shape the identity.
			foreach (var property in this.GetType().GetProperties().Where(x => IsRowIdentityColumn(x)).OrderBy(x => x.Name.ToLower()))
			{
				var value = property.GetValue(this);

				if (value == null || value is DBNull)
					continue;

				if (value is string && value.ToString().Trim().Length == 0)
					continue;

				if (parameterList.Length > 0)
					parameterList.Append(", ");

				parameterList.Append("@" + property.Name);

				if (selectList.Length > 0)
					selectList.Append(", ");

				// An alias always ends up containing an underscore. If an override accepts a name
				// without one, "Size" becomes "Size AS Size_".
				selectList.Append(property.Name + " AS " + (property.Name.Contains("_")
					? property.Name
					: property.Name + "_"));

				parameters.Add(new SqlParameter("@" + property.Name, value));
			}

			using (var ctx = Asms2DbContext.CreateContext())
			{
				using (var trans = ctx.Database.BeginTransaction())
				{
					var cmd = ctx.Database.Connection.CreateCommand();
					cmd.Transaction = trans.UnderlyingTransaction;


					// With no filled columns, these placeholders keep both lists non-empty so the
					// SQL still parses.
					if (selectList.Length == 0)
					{
						selectList.Append("'' as Id");
						parameterList.Append("''");
					}
					// The TOP 0 row from the table, unioned with the parameter row, gives the
					// parameter values the table's column types. FOR XML PATH('Row') turns that
					// single row into the XML passed to dbo.GetRowIdentity.
					cmd.CommandText = string.Format(@"SELECT convert(uniqueidentifier, dbo.GetRowIdentity(
(
    SELECT * FROM(SELECT TOP 0 {0}
                FROM[{1}]
	UNION ALL

    SELECT {2}) a
    FOR XML PATH('Row')
))) as MyColumn", selectList, table, parameterList);
					cmd.Parameters.AddRange(parameters.ToArray());
					var result = cmd.ExecuteScalar();
					trans.Commit();
					// Returns null if the function returns NULL.
					return result == null || result is DBNull ? (Guid?)null : (Guid)result;
				}
			}
		}

		public override int Delete()
		{
			try
			{
				using (var ctx = Asms2DbContext.CreateContext())
				{
					// The entity is reloaded by primary key in a new context, so this instance
					// does not need to be attached.
					var item = (Asms2PersistentEntity)ctx.Set(GetType()).Find(GetPrimaryKey());
					
					if (item != null)
					{
						ctx.Entry(item).State = System.Data.Entity.EntityState.Deleted;
						// The SaveChanges count is returned; 0 is returned when no row with this
						// key exists.
						var oldCount = ctx.SaveChanges();
						CacheFactory.Invalidate(item);
						return oldCount;
					}
					return 0;
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		protected T GetPathValue<T>([CallerMemberName] string name = null)
		{
			// CallerMemberName supplies the calling property's name, and that property's
			// PathAttribute.Path selects the property that is actually read.
			var property = this.GetType().FindProperty(this.GetProperty(name, false).GetCustomAttr<PathAttribute>().Path);
			return this.GetValue<T>(property.Name);
		}

		protected void SetPathValue<T>(T value, [CallerMemberName] string name = null)
		{
			var property = this.GetType().FindProperty(this.GetProperty(name, false).GetCustomAttr<PathAttribute>().Path);
			property.Set(this, value);
		}

		public override BusinessEntity Copy()
		{
			return base.Copy();
		}
	}
}
