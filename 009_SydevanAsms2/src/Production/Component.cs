/*
 * Represents a component of a sales order whose custom properties come from the property set
 * selected by its component type. The type's name formula drives both the default name and which
 * columns make up the row identity. FindExistingId uses that identity to find another row that is
 * the same component. Save first saves an imported parent sales order with pending changes, then
 * the component. On the first save it also creates operations for each linked operation type whose
 * auto-apply formula is true. Unassigned quantity is derived as the total minus the quantities
 * allocated to production orders.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Linq.Expressions;
using Sydevan.Data;
using Sydevan.Data.Cache;
using Sydevan.Data.Business;
using System.Data.Common;
using System.Data.Entity.Migrations;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using Sydevan.Data.Dynamic;
using System.Reflection;

namespace Sydevan.Asms2.Production
{
    [Serializable]
    [Table("Components")]
    public class Component : EntityWithCustomProperties, IBusinessEntityUnion
    {
		/// <summary>
		/// Registers a validation rule once for the type, so a component whose IdComponentType is 0
		/// or negative fails with "Required".
		/// </summary>
		static Component()
		{
			Context.AddValidationRule<Component>(x => x.IdComponentType, x => x.IdComponentType > 0, "Required");
		}

		/// <summary>
		/// New components start with one item per parent.
		/// </summary>
		public Component() : base()
		{ 
			QuantityTotal = 1;
		}
		[ReadOnly(true)]
		public virtual int Id { get; set; }
		public virtual string Name { get; set; }

		/// <summary>
		/// Not stored; the value is read from the component type's Name through the IdComponentType
		/// navigation.
		/// </summary>
		[NotMapped]
		[Path("IdComponentType.Name")]
		[Browsable(false)]
		public string ComponentTypeName { get; set; }

		[ReadOnly(true)]
		[Display(Name = "Component Type", Order = 1)]
		public virtual int  IdComponentType { get; set; }

		[Display(Name = "External Reference", Order = 1)]
		public virtual string IdRef { get; set; }

		[ReadOnly(true)]
		[Display(Name = "SalesOrder", Order = 2, ResourceType = typeof(Sydevan.Asms2.Production.SalesOrder.Metadata))]
		public virtual int IdProject { get; set; }

		/// <summary>
		/// Not stored; each read resolves the sales order referenced by IdProject.
		/// </summary>
		[Browsable(false)]
		[System.ComponentModel.DataAnnotations.Schema.NotMapped]
		[IncludeParent(nameof(IdProject))]
		public virtual Sydevan.Asms2.Production.SalesOrder SalesOrder
		{
			get
			{
				return (Sydevan.Asms2.Production.SalesOrder)this.GetEntityReference(nameof(IdProject));
			}
		}

        /// <summary>
        /// Unless rules are disabled, every notification except an edit that leaves Name non-blank
        /// recomputes Name from the formula. Changing Width, passing null or blanking Name
        /// regenerates the name, while setting Name to "X" keeps "X".
        /// </summary>
        public override void Notify(string property = null)
        {
            if (RulesEnabled)
            {
                if (!string.Equals(property, nameof(Name), StringComparison.InvariantCultureIgnoreCase) || string.IsNullOrWhiteSpace(Name))
                {
                    this.Name = GetDefaultName();
                }
            }
            base.Notify(property);
        }

        /// <summary>
        /// Evaluates the property set's NameFormula against this component. With no formula it
        /// returns the current Name, so Notify leaves the name as it is. The result is cast to
        /// string, so a formula that yields another type throws.
        /// </summary>
        public override string GetDefaultName()
        {
            var formula = PropertySet.NameFormula;
            if (!string.IsNullOrWhiteSpace(formula))
                return (string)Context.Evaluator(formula, this);
            return this.Name;
        }

        /// <summary>
        /// Filled by FindExistingId from GetRowIdentity and compared against other rows to detect a
        /// duplicate.
        /// </summary>
        [Browsable(false)]
		public virtual Guid? RowIdentity { get; set; }

		[Browsable(false)]
		public virtual string IconKey { get; set; }

		[Browsable(false)]
		public virtual string GroupUid { get; set; }

		[ReadOnly(true)]
		[Display(Name = "Parent Assembly", Order = 3)]
		[Browsable(false)]
		public virtual int? IdAssembly { get; set; }

		[Display(Name = "Qty. per Item")]
		public virtual int QuantityTotal { get; set; }

		[ReadOnly(true)]
		[Display(Name = "Qty. Available")]
		public virtual int QuantityAvailable { get; set; }

		[ReadOnly(true)]
		[Display(Name = "Qty. Consumed")]
		public virtual int QuantityConsumed { get; set; }
		[ReadOnly(true)]
		[Display(Name = "Parent Component", Order = 1)]
		[Browsable(false)]
		public virtual int? IdParent { get; set; }
		[Browsable(false)]
		public virtual int? EditId { get; set; }
		public virtual int? Width { get; set; }
		public virtual int? Length { get; set; }
		public virtual int? Thickness { get; set; }
		public virtual string Material { get; set; }
		public virtual string Code { get; set; }
		[System.ComponentModel.DataAnnotations.Schema.NotMapped]
		[JsonIgnore]
		[Browsable(false)]
		public virtual IEnumerable<ComponentItem> ComponentItems { 
			get{return this.GetReferences<ComponentItem>();}
		}

        /// <summary>
        /// Not stored; GetUnassignedQuantity computes it inside queries through the invoke path.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        [Path("invoke:GetUnassignedQuantity")]
        [Browsable(false)]
        public int UnassignedQuantity { get; set; }

        /// <summary>
        /// Builds QuantityTotal minus the sum of allocation quantities. Casting to int? makes Sum
        /// return null when there are no allocations, and ?? turns that into 0. A total of 5 with
        /// allocations of 2 and 1 gives 2; a total of 5 with no allocations gives 5.
        /// </summary>
        public static Expression GetUnassignedQuantity(Expression component)
        {
            return EFExpressionVisitor.Eval<Component, int>(component, 
                x => x.QuantityTotal - (x.ProductionOrderAllocations.Select(y => (int?)y.Quantity).Sum() ?? 0));
        }

        [Browsable(false)]
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public virtual IEnumerable<ComponentXProductionOrder> ProductionOrderAllocations
        {
            get
            {
                return this.GetReferences<ComponentXProductionOrder>();
            }
        }

        /// <summary>
        /// A component is never treated as empty, whatever its fields hold.
        /// </summary>
        public override bool IsEmpty()
		{
			return false;
		}

		/// <summary>
		/// The type may only be set before the first save, because IdComponentType selects the
		/// property set. Calling this on an existing component throws.
		/// </summary>
		public void ChangeType(int typeId)
		{
			if(this.IsNew)
			{
				this.IdComponentType = typeId;
			}
			else
			{
				throw new InvalidOperationException("Cannot change the type of an existing component");
			}
		}

		public int? GetTypeId()
		{
			return IdComponentType;
		}

		/// <summary>
		/// The property set is looked up in the cache by component type id, so all components of
		/// one type share one set.
		/// </summary>
		public override PropertySetTable PropertySet
		{
			get
			{
				return CacheFactory.Get<PropertySetTable>(IdComponentType);
			}
		}

        /// <summary>
        /// Without a name formula, the identity uses the base columns plus IdProject. With a
        /// formula, only IdProject and Name count, so two components of one sales order with the
        /// same generated name match as the same row.
        /// </summary>
        protected override bool IsRowIdentityColumn(PropertyInfo property)
        {
            if(string.IsNullOrWhiteSpace(this.PropertySet.NameFormula))
            {
                return base.IsRowIdentityColumn(property) || property.Name.Equals(nameof(this.IdProject));
            }
            else
            {
                return property.Name == nameof(this.IdProject) || property.Name == nameof(this.Name);
            }
        }

        /// <summary>
        /// A component whose IdProject is still 0 first saves its referenced sales order and takes
        /// that order's Id, because IdProject is part of the row identity. It then stores its
        /// identity and returns the Id of another component with the same identity, or null when
        /// none exists.
        /// </summary>
        protected override object FindExistingId()
		{
			if(IdProject == 0)
			{
				var entity = this.GetEntityReference<Sydevan.Asms2.Production.SalesOrder>();
				if (entity != null)
				{
					entity.Save();
					IdProject = entity.Id;
				}
			}
			RowIdentity = GetRowIdentity();
			// The Id != this.Id condition keeps an already saved component from matching its own
			// row.
			return Asms2DbContext.GetThreadContext().Set<Component>()
				.Where(x => x.Id != this.Id && x.RowIdentity == RowIdentity)
				.Select(x => (int?)x.Id)
				.FirstOrDefault();
		}

		/// <summary>
		/// Deletes, in a separate context, every component of the listed components' sales orders
		/// whose Id is not in the list. An empty list yields no project ids, so nothing is deleted.
		/// </summary>
		public static void DeleteMissing(List<Component> components)
		{
			var ids = components.Select(x => x.Id).ToList();
			var projectIds = components.Select(x => x.IdProject).Distinct().ToList();

			using (var context = Asms2DbContext.CreateContext())
			{
				var toDelete = context.Set<Component>().Where(x => projectIds.Contains(x.IdProject) && !ids.Contains(x.Id)).ToList();

				foreach (var item in toDelete)
				{
					// Each entity is marked Deleted, and the single SaveChanges call then removes
					// them all together.
					context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
				}
				context.SaveChanges();
			}
		}

		public override int Save()
		{
			// IsNew is captured before base.Save so the later step still knows the component was
			// new.
			var isNew = IsNew;

			if(SalesOrder is Sydevan.Asms2.Production.SalesOrder o && !o.IsNew && o.HasChanges && o._FromImport)
			{
				o.Save();
			}
			base.Save();

			if(isNew)
			{
				// For each operation type linked to this component type whose auto-apply formula
				// evaluates to true, one new operation is created for this component. A formula
				// giving null or a non-bool counts as false.
				var types = CacheFactory.Get<OperationTypeXComponentType>().Where(x => x.IdComponentType == IdComponentType);
				foreach(var type in types)
				{
					if(!string.IsNullOrWhiteSpace(type.AutoApplyFormula))
					{
						bool? auto = Context.Evaluator(type.AutoApplyFormula, this) as bool?;

						if(auto.GetValueOrDefault())
						{
							var op = Context.Create<Operation>();
							op.ComponentId = Id;
							op.Name = CacheFactory.Get<OperationType>(type.IdOperationType).Name;
							op.IdOperationType = type.IdOperationType;
							op.Save();
						}
					}
				}
			}
			// Returns 1 whatever base.Save returned.
			return 1;
		}
	}
}
