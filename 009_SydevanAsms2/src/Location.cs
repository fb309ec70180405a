/*
 * Defines the Location entity, whose ParentId links locations into a hierarchy, and LocationView,
 * a projection with static helpers that check and change locations. Location derives data from
 * that hierarchy: a Fill expression, a product-location query, the id path up through parents and
 * the cached child locations. Its persistence overrides save only the properties defined for its
 * type, give a blank name a default before checking for duplicates, and clear zero-quantity item
 * rows before deleting. The LocationView helpers read through the thread's context, while the
 * pallet moves write through a separate, short-lived context.
 */
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Cache;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Metadata;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Sydevan.Asms2
{
	[Serializable]
	[Table("Location")]
	public abstract class Location : EntityWithCustomProperties, IBusinessEntityUnion, IEntityWithId, IEntityWithName, ILookupItem
	{
		static Location()
		{
		}

		public virtual int Id { get; set; }
		[Display(Name = "resx:name")]
		public virtual string Name { get; set; }
		[ReadOnly(true), Display(Name = "resx:locationType")]
		public virtual int? TypeId { get; set; }
		/// <summary>
		/// The parent picker is limited by this filter to locations whose TypeId is 4.
		/// </summary>
		[Filter("TypeId = 4"),Display(Name = "resx:parentLocation")]
		public virtual int? ParentId { get; set; }
        [Browsable(false)]
		public virtual bool? IsTemplate { get; set; }
		[Display(Name = "resx:IsSaw")]
		public virtual bool IsSaw { get;set; }
		[Display(Name = "resx:isLocked")]
		public virtual bool IsLocked { get; set; }
		[Display(Name = "resx:ignoreQuantity")]
		public virtual bool IgnoreQuantity { get; set; }
		[Display(Name = "resx:ignoreOnExport")]
		public virtual bool IgnoreOnExport { get; set; }

		[NotMapped, ReportSource, Browsable(false), JsonIgnore]
		public System.Linq.IQueryable ProductLocations
		{
			get
			{
				// Includes rows placed directly here and rows whose parent location is this one,
				// so items one level down, such as on a child location, are included too.
				return Asms2.Asms2DbContext.GetThreadContext().Set<Asms2.Views.ProductLocationFullView>().Where(x => x.LocationId == this.Id || x.ParentLocationId == this.Id);
			}
		}

		[NotMapped, Browsable(false)]
		[Path("TypeId.Name")]
		public string TypeName { get; set; }

		/// <summary>
		/// Builds a decimal expression summing Quantity times ProductThickness over the location's
		/// item rows and hands the caller's expression to Partial for the parameter x. For example,
		/// quantities 3 and 2 with thicknesses 10 and 5 give 40; with no rows, the null sum becomes
		/// 0.
		/// </summary>
		public static Expression GetFill(Expression location)
		{
		
#pragma warning disable 612,618 // Suppress obsolete warnings
			Expression<Func<Location,decimal>> filter = x => (decimal?)x.ItemLocations.Select(y => (decimal?)y.Quantity * y.ProductThickness).Sum() ?? 0.0M;
#pragma warning restore 612,618
			return filter.Partial("x", location, typeof(Location));
		}

		/// <summary>
		/// Tied by its Path to GetFill rather than being a mapped column.
		/// </summary>
		[NotMapped, Browsable(false), Path("invoke:GetFill")]
		public decimal Fill { get; set; }

		[NotMapped, Browsable(false)]
		public virtual IEnumerable<Asms2.ItemLocation.ItemLocation> ItemLocations { get; set; }
		[Browsable(false)]
		public virtual int? EditId { get; set; }

		public override PropertySetTable PropertySet
		{
			get
			{
				// Resolved from the cache on every read; a location without a type has no property
				// set.
				return this.TypeId.HasValue ? CacheFactory.Get<PropertySetTable>(this.TypeId.Value) : null;
			}
		}
		/// <summary>
		/// TypeId must have a value here, or Value throws. Only public instance properties whose
		/// names appear in the type's defined properties are returned.
		/// </summary>
		public override IEnumerable<PropertyInfo> GetPersistedProperties()
		{
			var props = PropertySetTable.GetDefinedProperties(this.TypeId.Value, null);
			var properties = this.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
			return properties.Where(x => props.Contains(x.Name));
		}

		protected override object FindExistingId()
		{
		    // Side effect: a blank name is replaced by the default before the duplicate search,
		    // and the entity keeps that name.
		    if (string.IsNullOrWhiteSpace(this.Name))
		        this.Name = GetDefaultName();

			// Returns the id of another location with the same name and type, or null when none
			// exists.
			return Asms2DbContext.GetThreadContext().SetNoInclude<Location>().Where(x => x.Name == this.Name && x.TypeId == this.TypeId && x.Id != this.Id).Select(x => (int?)x.Id).FirstOrDefault();
		}

        public override int Delete()
		{
			using (var context = Asms2DbContext.CreateContext())
			{ 
#pragma warning disable 612,618 // Suppress obsolete warnings
				// Item rows for this location are removed only when their quantities sum to zero.
				// For example, rows with 5 and -5 are removed, while a single row with 3 keeps
				// every row.
				var sql = @"delete a from 
ItemLocation a where a.PS1_Location = " + this.Id.ToString() + @"
and 0 = (select IsNull(sum(P37_Quantity), 0) from ItemLocation b where b.PS1_Location = a.PS1_Location)";
#pragma warning restore 612,618
				context.ExecuteNonQuery(sql);
				
			}
			// The separate context is disposed before the base deletion runs.
			return base.Delete();
		}

		public static bool AnyStartsWith(string data)
		{
			var context = Asms2.Asms2DbContext.GetThreadContext();
			// Prefix match against all locations of any type.
			return context.Set<Location>().Any(x => x.Name.StartsWith(data));
		}

		public static int? FindLocationByName(string name)
		{
			var context = Asms2.Asms2DbContext.GetThreadContext();
			// Returns the first exact name match, or null when there is none.
			return context.Set<Location>().Where(x => x.Name == name).Select(x => (int?)x.Id).FirstOrDefault();
		}

		public List<Location> GetChildLocations()
		{
			// Reads from the cache and returns only direct children whose value at
			// P14.P8_IsContainer is false.
			return CacheFactory.Get<Location>().Where(x => x.ParentId == this.Id && !x.GetValue<bool>("P14.P8_IsContainer")).ToList();
		}

		public void ChangeType(int typeId)
		{
			// A type can be set only before the first save; after that it is fixed.
			if (this.IsNew)
				this.TypeId = typeId;
			else
				throw new InvalidOperationException("Cannot change the type of an existing location");
		}

		public int? GetTypeId()
		{
			return this.TypeId;
		}

		/// <summary>
		/// Yields ids from the given location upward, child first. For example, 7 inside 3 inside 1
		/// gives 7, 3, 1. It stops at a location with no parent or one not found in the cache, and
		/// yields nothing for an unknown id.
		/// </summary>
		public static IEnumerable<int> GetIdPath(int locationId)
		{
			Location obj = CacheFactory.Get<Location>(locationId);
			while (obj != null)
			{
				yield return obj.Id;
				if (!obj.ParentId.HasValue)
					break;
				obj = CacheFactory.Get<Location>(obj.ParentId.Value);
			}
		}
	}

	public class LocationView : EntityView<Location, LocationView>
	{
		public virtual int Id{get;set;}
		public virtual string Name{get;set;}
		public virtual int? ParentId{get;set;}
		public virtual int? TypeId{get;set;}
		[Path("TypeId.Name")]
		public virtual string TypeName{get;set;}
		[Path("ParentId.Name")]
		[Display(Name = "resx:parentLocation")]
		public virtual string ParentLocation{get;set;}
		public virtual bool IsSaw { get; set; }
		[Path("P%_X")] 
		public virtual int? X { get; set; }
		[Path("P%_Y")]
		public virtual int? Y { get; set; }
		[Path("P%_StorageProperties.P%_DX")]
		public virtual int? DX { get; set; }
		[Path("P%_StorageProperties.P%_DY")]
		public virtual int? DY { get; set; }
		[Path("P%_StorageProperties.P%_DZ")]
		public virtual int? DZ { get; set; }
		[Path("P%_StorageProperties.P%_CanContainProducts")]
		public virtual bool? CanContainProducts { get; set; }
		[Path("P%_StorageProperties.P%_CanContainContainers")]
		public virtual bool? CanContainContainers{get; set;}
		[Path("P%_StorageProperties.P%_IsContainer")]
		public virtual bool? IsContainer { get; set; }

		/// <summary>
		/// Walks from the location up through every ancestor, throwing at the first locked one. For
		/// example, unlocked 7 under locked 3 throws. First throws when an id in the chain does not
		/// exist, and passing acceptLockedLocation skips the whole check.
		/// </summary>
		public static void CheckLocked(int locationId, bool acceptLockedLocation = false)
		{
			if (!acceptLockedLocation)
			{
				int? parentLocation;
				do
				{
					var location = Asms2DbContext.GetThreadContext().Set<Location>().First(x => x.Id == locationId);
					if (location.IsLocked)
						throw new Exception("Unable to alter the stock on a locked location");
					parentLocation = location.ParentId;
					if (parentLocation != null)
						locationId = parentLocation.Value;
				}

				while (parentLocation != null);
			}
		}

		public static void CheckAcceptsProducts(int locationId, bool hasOrder)
		{
			// A location that does not exist and one that exists but cannot hold products both end
			// in the second exception.
			var location = Asms2DbContext.GetThreadContext().Set<Location>().CreateProjection<LocationView>().FirstOrDefault(x => x.Id == locationId && x.CanContainProducts == true);
			if (location != null)
			{
				// Saw locations accept products only when an order is involved.
				if (!hasOrder && location.IsSaw)
					throw new InvalidOperationException(string.Format("Cannot move to the saw location id {0} without an order", locationId));
			}
             else
			{
				throw new InvalidOperationException(string.Format("Location with id {0} cannot directly contain products", locationId));
			}
		}

		public static void RemovePalletFromLocation(int locationId, int palletId)
		{
			// The first check only confirms the id belongs to a container; the second, in a fresh
			// context, also requires it to sit under locationId, so a pallet under another
			// location also reports "Pallet not found".
			if (!Asms2DbContext.GetThreadContext().Set<Location>().CreateProjection<LocationView>().Where(x => x.Id == palletId && x.IsContainer == true).Any())
				throw new InvalidOperationException("Pallet not found");
			using (var ctx = Asms2DbContext.CreateContext())
			{
				var pallet = ctx.Set<Location>().FirstOrDefault(x => x.Id == palletId && x.ParentId == locationId);
				if (pallet == null)
					throw new InvalidOperationException("Pallet not found");
				// Marking the entity Modified makes SaveChanges write all of its columns, not just
				// ParentId.
				ctx.Entry(pallet).State = System.Data.Entity.EntityState.Modified;
				pallet.ParentId = null;
				ctx.SaveChanges();
			}
		}

		/// <summary>
		/// Validates in a fixed order (the location exists and accepts containers, then the pallet
		/// exists and is a container) before reloading the pallet in a new context and reparenting
		/// it. Any previous parent is simply replaced.
		/// </summary>
		public static void AddPalletToLocation(int locationId, int palletId)
		{
			var location = Asms2DbContext.GetThreadContext().Set<Location>().CreateProjection<LocationView>().FirstOrDefault(x => x.Id == locationId);
			var pallet = Asms2DbContext.GetThreadContext().Set<Location>().CreateProjection<LocationView>().FirstOrDefault(x => x.Id == palletId);
			if (location == null)
				throw new InvalidOperationException("Location not found");
			if (!location.CanContainContainers.GetValueOrDefault())
				throw new InvalidOperationException("Location can't contain containers");
			if (pallet == null)
				throw new InvalidOperationException("Pallet not found");
			if (!pallet.IsContainer.GetValueOrDefault())
				throw new InvalidOperationException("Invalid pallet scan");

			using (var ctx = Asms2DbContext.CreateContext())
			{
				var toMove = ctx.Set<Location>().FirstOrDefault(x => x.Id == palletId);
				if (toMove == null)
					throw new InvalidOperationException("Pallet not found");
				ctx.Entry(toMove).State = System.Data.Entity.EntityState.Modified;
				toMove.ParentId = locationId;
				ctx.SaveChanges();
			}
		}
	}
}
