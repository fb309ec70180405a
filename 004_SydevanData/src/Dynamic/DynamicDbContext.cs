/*
 * Provides an Entity Framework context whose entity types come from the database's own tables and
 * views, read at run time. CurrentSchema is built once under syncObj. It creates an instance of
 * BaseContextType (or DynamicDbContext), reads the columns through GetSchema, and applies the
 * virtual base-type and interface hooks to each table and view. Working contexts are then made by
 * the schema's CreateContext, and GetThreadContext keeps one of them per thread. The query, find
 * and create helpers turn a table name or entity type into a persistent type and usually return
 * no-tracking sets. ClearSchema drops the schema, so the next access builds it again.
 */
using Sydevan.Data.Business;
using Sydevan.Data.Metadata;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Migrations;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Sydevan.Data.Dynamic
{
	public class DynamicDbContext : DbContext
	{
		/// <summary>
		/// Guards the one-time build of the schema in CurrentSchema.
		/// </summary>
		public static readonly object syncObj = new object();
		static List<Tuple<string,string,string>> m_EnsureColumns = new List<Tuple<string,string,string>>();
		/// <summary>
		/// Each thread keeps its own cached context. The field starts null and is filled on first
		/// use in GetThreadContext.
		/// </summary>
		[ThreadStatic]
		static DynamicDbContext m_ThreadContext;

		/// <summary>
		/// When this is null, DynamicDbContext itself is used as the base context type.
		/// </summary>
		public static Type BaseContextType { get; protected set; }

		/// <summary>
		/// The tables are resolved again each time the sequence is enumerated, so a rebuilt schema
		/// is picked up.
		/// </summary>
		public static IEnumerable<Type> EntityTypes { get { return CurrentSchema.Tables.Select(x => Context.GetPersistentType(x.Id)); } }

		static DbSchema m_CurrentDbSchema;

		static DynamicDbContext()
		{
			// The null initializer stops EF from creating or migrating the database for this
			// context type, so the model follows the existing database.
			Database.SetInitializer<DynamicDbContext>(new NullDatabaseInitializer<DynamicDbContext>());
		}

		public static DynamicDbContext CreateContext()
		{
			return CurrentSchema.CreateContext(false);
		}

		public static DynamicDbContext GetThreadContext()
		{
			// The cached context is replaced when it is null, or when its runtime type no longer
			// matches the context type the current schema produces.
			if (m_ThreadContext == null || m_ThreadContext.GetType() != CurrentSchema.GetDynamicContextType(false))
			{
				m_ThreadContext = CurrentSchema.CreateContext(false);
				// The 180-second command timeout applies only to thread contexts; contexts from
				// CreateContext keep the default.
				m_ThreadContext.Database.CommandTimeout = 180;
			}

			return m_ThreadContext;
		}

		public virtual IQueryable<LookupItem> GetLookup(IQueryable query, bool all)
		{
			// Only element types that implement ILookupItem are projected. For any other type the
			// result is null, and callers must handle that.
			if (query.ElementType.GetInterfaces().Any(x => x == typeof(ILookupItem)))
			{
				return ((IQueryable<ILookupItem>)query).Select(x => new LookupItem
				{
					Id = x.Id,
					Name = x.Name
				});
			}

			return null;
		}

		public static string GetBaseContextTypeName()
		{
			return (BaseContextType ?? typeof(DynamicDbContext)).GetFullName();
		}

		public static Type GetBaseContextType()
		{
			return BaseContextType ?? typeof(DynamicDbContext);
		}

		/// <summary>
		/// Called once per table while the schema is built; by default it adds no interfaces.
		/// </summary>
		public virtual IEnumerable<Type> GetInterfaceList(DbTable table)
		{
			yield break;
		}

		/// <summary>
		/// The type a view type is projected into; a subclass may build one at run time.
		/// </summary>
		public virtual Type GetDerivedType(Type type)
		{
			return type;
		}

		/// <summary>
		/// Items put before the table's own in every lookup list; none by default.
		/// </summary>
		public virtual IQueryable<LookupItem> GetCustomLookupItem()
		{
			return Enumerable.Empty<LookupItem>().AsQueryable();
		}

		public virtual string GetViewsStatement()
		{
			return null;
		}

		/// <summary>
		/// Takes no lock; the next read of CurrentSchema rebuilds the schema from the database.
		/// </summary>
		public static void ClearSchema()
		{
			m_CurrentDbSchema = null;
		}

		public static DbSchema CurrentSchema
		{
			get
			{
				// Double-checked locking: the outer check skips the lock once a schema exists, and
				// the inner check stops a second waiting thread from building it again.
				if (m_CurrentDbSchema == null)
				{
					lock (syncObj)
					{
						if (m_CurrentDbSchema == null)
						{
							// Passing true allows a non-public parameterless constructor. The
							// instance is used only to read the schema and run the hooks, and it
							// is disposed afterwards.
							using (DynamicDbContext ctx = (DynamicDbContext)Activator.CreateInstance(BaseContextType ?? typeof(DynamicDbContext), true))
							{
								var schema = ctx.GetSchema();

								foreach (var table in schema.Tables)
								{
									table.SetBaseType(ctx.GetBaseType(table.Id));
									table.AddInterfaces(ctx.GetInterfaceList(table));
								}

								foreach (var view in schema.Views)
								{
									view.SetBaseType(ctx.GetViewBaseType(view.Id));
								}

								// The schema is published only after every table and view has its
								// base type, so other threads never see a half-configured schema.
								m_CurrentDbSchema = schema;
							}
						}
					}
				}

				return m_CurrentDbSchema;
			}
		}

		public virtual Type GetBaseType(string table)
		{
			return typeof(BusinessEntity);
		}

		public virtual Type GetViewBaseType(string view)
		{
			return typeof(BusinessEntityView);
		}

		public void Clear()
		{
			// Detaching every entry throws away all pending changes held by this context.
			foreach (var dbEntityEntry in ChangeTracker.Entries()) 
			{
				dbEntityEntry.State = EntityState.Detached;
			}
		}

		public string ConnectionString { get; private set; }
		
		public DynamicDbContext(string connstring)
			: base(connstring)
		{
			ConnectionString = connstring;
		}

		public static Func<string, bool> AskCreateNewDatabase;
		public static Action<string> ShowMessageCreatedNewDatabase;

		public DbSchema GetSchema()
		{
			var schema = new DbSchema();

			// Reads one row per column of every table and view, ordered by table name.
			var objects = Database.SqlQuery<TableColumnType>(Queries.DATABASE_SCHEMA).OrderBy(x => x.TableName).ToList();

			// All tables are registered before any columns are added, so the lookup in the next
			// loop finds each one. Names that differ only by case count once here.
			foreach (string name in objects.Where(x => !x.IsView).Select(x => x.TableName).Distinct(StringComparer.InvariantCultureIgnoreCase))
			{
				schema.GetOrAdd(name);
			}

			foreach (var col in objects.Where(x => !x.IsView))
			{
				schema.Get(col.TableName, true).GetOrAdd(col.ColumnName).SetType(col.TypeDef);
			}

			// Views get the same two passes as tables, kept separate.
			foreach (string name in objects.Where(x => x.IsView).Select(x => x.TableName).Distinct(StringComparer.InvariantCultureIgnoreCase))
			{
				schema.GetOrAddView(name);
			}

			foreach (var col in objects.Where(x => x.IsView))
			{
				schema.GetView(col.TableName, true).GetOrAdd(col.ColumnName).SetType(col.TypeDef);
			}

			return schema;
		}

		public Type GetEntityType(string tableName)
		{
			return Context.GetPersistentType(tableName);
		}

		public static string GetBaseAssmeblyLocation()
		{
			// Needs BaseContextType to be set; unlike GetBaseContextType, there is no fallback
			// here.
			return BaseContextType.Assembly.Location;
		}

		public IQueryable Set(string tableName)
		{
			var type = GetEntityType(tableName);
			// Rows from this set are not tracked, so changing them does not make SaveChanges write
			// anything.
			return Set(type).AsNoTracking();
		}

		public DbQuery SetNoInclude(Type type)
		{
			return Set(type).AsNoTracking();
		}

		public DbQuery SetNoInclude(string tablename)
		{
			return Set(Context.GetPersistentType(tablename)).AsNoTracking();
		}

		public IQueryable<T> SetNoInclude<T>() where T : BusinessEntity
		{
			return (IQueryable<T>)Set(Context.GetPersistentType<T>()).AsNoTracking();
		}

		public IQueryable<T> SetIncludeAll<T>() where T : BusinessEntity
		{
			return (IQueryable<T>)Set(Context.GetPersistentType<T>()).IncludeAll().AsNoTracking();
		}

		public DbSet Set(Type type)
		{
			return base.Set(type);
		}

		public IQueryable SetIncludeAll(Type enttype)
		{
			return Set(enttype).IncludeAll().AsNoTracking();
		}

		public BusinessEntity Find(Type type, params object[] key)
		{
			// Only a boxed int 0 short-circuits to null; a long 0 still runs the query. The array
			// must hold exactly one key, or Single throws.
			if (0.Equals(key.First())) {
				return null;
			}

			// The predicate is built as text, for example key 42 gives "Id=42".
			return Set(Context.GetConstrainedType(type)).AsNoTracking()
				.Where("Id=" + key.Single()?.ToString())
				.FirstOrDefault<BusinessEntity>();
		}

		public BusinessEntity Find(string tableName, params object[] key)
		{
			if (0.Equals(key.First())) {
				return null;
			}

			return Set(GetEntityType(tableName)).AsNoTracking()
				.Where("Id=" + key.Single()?.ToString())
			    .FirstOrDefault<BusinessEntity>();
		}


		protected override void OnModelCreating(DbModelBuilder modelBuilder)
		{
			// The data type convention is added only when the database exists.
			if (Database.Exists())
			{
				modelBuilder.Conventions.Add(new DataTypeConversionsConvention());
			}

			base.OnModelCreating(modelBuilder);
		}

		public IQueryable<TEntity> TypedSet<TEntity>() where TEntity : BusinessEntity
		{
			// Calls base.Set directly, so the Set<TEntity> declared below is not re-entered.
			// TEntity itself must be part of the model.
			return base.Set<TEntity>();
		}

		public IQueryable<TEntity> Set<TEntity>() where TEntity : BusinessEntity
		{
			Type type = typeof(TEntity);

			// TEntity must carry a TableAttribute, because its name selects the set. The cast
			// succeeds only if the persistent type for that table can be assigned to TEntity.
			var customAttribute = type.GetCustomAttr<TableAttribute>();

			return (IQueryable<TEntity>)Set(customAttribute.Name);
		}

		public IQueryable<TEntity> TrackingSetIncludingAll<TEntity>() where TEntity : BusinessEntity
		{
			Type type = typeof(TEntity);

			var customAttribute = type.GetCustomAttr<TableAttribute>();
						
			// Set(Type) adds no AsNoTracking, so the entities in this result are tracked.
			IQueryable result = Set(GetEntityType(customAttribute.Name));

			// Includes every mapped property whose type DataTypes accepts as a BusinessEntity,
			// which loads the referenced entities.
			foreach (var prop in result.ElementType.GetProperties().Where(x => x.GetCustomAttr<NotMappedAttribute>() == null
				&& DataTypes.Accepts(typeof(BusinessEntity), x.PropertyType)))
			{
				result = result.Include(prop.Name);
			}

			return (IQueryable<TEntity>)result;
		}
		public IQueryable<TEntity> SetIncluding<TEntity>(params string[] includes) where TEntity : BusinessEntity
		{
			Type type = typeof(TEntity);

			var customAttribute = type.GetCustomAttr<TableAttribute>();

			// Set(string) returns an AsNoTracking DbQuery, so this cast holds. When includes is
			// null or empty, every navigation is included.
			DbQuery result = (DbQuery)Set(customAttribute.Name);
			
			if (includes != null && includes.Length > 0)
			{
				foreach (var inc in includes)
					result = result.Include(inc);
			}
			else
			{
				result = result.IncludeAll();
			}

			return (IQueryable<TEntity>)result;
		}

		public TEntity Find<TEntity>(params object[] primaryKey) where TEntity : BusinessEntity
		{
			var set = Set(typeof(TEntity).GetTableName());
			var whereMethod = typeof(Queryable).GetMethods().Where(x => x.Name == "Where").First();
			// Exactly one property must carry KeyAttribute, or Single throws.
			var idProperty = set.ElementType.GetProperties().Single(x => x.GetCustomAttr<KeyAttribute>() != null);
			var getById = whereMethod.MakeGenericMethod(set.ElementType);
			var xParam = Expression.Parameter(set.ElementType);
			var pk = primaryKey.Single();
			// Builds x => x.Key == pk. The type of pk must match the key property's type; for
			// example, an int key needs an int value.
			var lambda = Expression.Lambda(
				Expression.Equal(
					Expression.PropertyOrField(xParam, idProperty.Name),
					Expression.Constant(pk)),
				xParam);
			return ((System.Collections.IEnumerable)getById.Invoke(null, new object[] { set, lambda })).Cast<TEntity>().FirstOrDefault();
		}

		public BusinessEntity Create(string tableName, bool rulesDisabled = false)
		{
			// Creating through the DbSet lets EF supply its own instance type. The entity is
			// marked new, and its state is saved unless rulesDisabled is set.
			var entity = (BusinessEntity)Set(GetEntityType(tableName)).Create();
			entity.IsNew = true;

			if(!rulesDisabled)
				entity.SaveState();

			return entity;
		}


		public BusinessEntity Create(Type type, bool rulesDisabled = false)
		{
			var ta = type.GetCustomAttr<TableAttribute>();
			// Types without a TableAttribute are made with a plain constructor, so IsNew and
			// SaveState are never applied to them.
			if (ta != null)
			{
				return Create(ta.Name, rulesDisabled);
			}
			else
			{
				return (BusinessEntity)Activator.CreateInstance(type);
			}
		}

		public TEntity Create<TEntity>(bool rulesDisabled = false) where TEntity : BusinessEntity
		{
			return (TEntity)Create(typeof(TEntity), rulesDisabled);
		}

		public void Add<TEntity>(TEntity entity) where TEntity : BusinessEntity
		{
			Entry(entity).State = EntityState.Added;
		}

		public TEntity AddNew<TEntity>() where TEntity : BusinessEntity
		{
			var entity = Create<TEntity>();
			if (entity is BusinessEntity)
			{
				entity.RulesEnabled = false;
			}

			// Marking the entry Added, with rules off, means the next SaveChanges inserts it.
			Entry(entity).State = EntityState.Added;
			return entity;
		}

		public virtual string GetLocalizedPropertyName(System.Reflection.PropertyInfo property)
		{
			var da = property.GetCustomAttr<DisplayAttribute>();
			// Uses the DisplayAttribute name when it is not blank; otherwise falls back to the
			// property name.
			if (da != null && !string.IsNullOrWhiteSpace(da.GetName()))
				return da.GetName();

			return property.Name;
		}

		public virtual BusinessEntity GetReference(PropertyInfo property, object value)
		{
			// The value may be an int or a numeric string: "12" becomes id 12, and id 0 gives
			// null. If no row has that id, the value's text is matched against Name instead, so
			// "12" can also match Name "12". Only the first match is used, and no match throws.
			var id = value as int?;
			if (value is string)
			{
				int intId;
				if(int.TryParse((string)value, out intId))
					id = intId;
			}

			if(id != null)
			{
				if (id == 0) return null;
				var e = Find(property.PropertyType.GetTableName(), id);
				if(e != null) return e;
			}

			var set = Set(property.PropertyType.GetTableName());

			var list = ((IEnumerable<BusinessEntity>)set
				.Filter(new Dictionary<string, object> { { "Name", new[] { value.ToString() } } }))
				.Take(2)
				.ToList();

			if(list.Count == 0) throw new Exception("Could not find " + property.PropertyType.GetTableName() + "(" + value + ")");
			return list.First();
		}

		public virtual bool IsForeignKey(PropertyInfo property)
		{
			return property.IsForeignKey();
		}
	}
}
