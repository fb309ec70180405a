/*
 * Describes one named type from Metadata.All, whose entries pair a category key with a type name.
 * Primitives return only category and name. Entity types list the reflected properties that carry
 * ColumnAttribute. Other types are looked up as a PropertySetTable, and its defined properties are
 * typed through the entity type's rules.
 */
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Asms2.Import;
using Sydevan.Asms2.ImportExport;
using Sydevan.Data.Interfaces;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Reflection;

namespace Sydevan.Asms2.Rest
{
	public class TypeAction : RestAction
	{
		public string TypeName { get; private set; }

		public TypeAction(string typeName)
		{
			TypeName = typeName;
		}

		public override void Execute()
		{
			// The name match ignores case, and Single throws when no entry or more than one entry
			// matches.
			var type = Metadata.All.Where(x => x.Value.Equals(TypeName, StringComparison.InvariantCultureIgnoreCase)).Single();
			if(type.Key.Equals("Primitive"))
			{
				Result = new
				{
					Category = type.Key,
					Name = type.Value,
				};
				return;
			}
			object columns = null;
			if(type.Key == "EntityType")
			{
				// Compares against type.Value, the stored spelling, so the request's casing does
				// not matter here.
				columns = DynamicDbContext.EntityTypes.First(x => x.Name == type.Value).GetProperties().Where(x => x.GetCustomAttr<ColumnAttribute>() != null).Select(x => new
				{
					Name = x.Name,
					Type = DataTypes.GetValueType(x.PropertyType).GetFullName(),
					nullable = DataTypes.IsNullable(x.PropertyType)
				});
			}
			else
			{
				// Every category other than Primitive and EntityType is treated as a property set
				// and must match exactly one PropertySetTable row by name.
				var instance = Asms2DbContext.GetThreadContext().Set<PropertySetTable>().Single(x => x.Name == type.Value);
				var td = Context.GetRules(instance.GetEntityType());
				columns = PropertySetTable.GetDefinedProperties(instance.Id).Select(x => new
				{
					Name = x,
					Type = td.GetValueType(x).GetFullName(),
					nullable = td.AllowNull(x),
				});
			}
			Result = new
			{
				Category = type.Key,
				Name = type.Value,
				Properties = columns,
				
			};
		}
	}
}
