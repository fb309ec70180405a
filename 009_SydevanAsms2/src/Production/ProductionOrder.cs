/*
 * Entity for a row in ProductionOrders with a status, a due date and a name that can be generated
 * from a formula. The constructor sets the default state, the initial status and the creation
 * time, and the static constructor requires a non-blank State. Notify, RulesEnabled and
 * GetDefaultName share the customName flag to decide whether a user-typed name is kept or replaced
 * by the formula result. Delete and Save run raw SQL against the child tables. The remaining
 * members read status flags, layout items and assigned components for this order through the
 * thread's database context.
 */
using Sydevan.Asms2.Localization;
using System;
using System.Data.Entity;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Sydevan.Data.Business;
using Sydevan.Data;
using Sydevan.Data.Cache;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Metadata;
using Newtonsoft.Json;

namespace Sydevan.Asms2.Production
{
    [Serializable]
    [Table("ProductionOrders")]
    public class ProductionOrder : EntityWithCustomProperties
    {
        /// <summary>
        /// True when the current Name was typed by the user rather than produced by the name
        /// formula; while it is false, Notify rewrites Name after other property changes.
        /// </summary>
        private bool customName;

        static ProductionOrder()
        {
            Context.AddValidationRule<ProductionOrder>(x => x.State, x => !String.IsNullOrWhiteSpace(x.State), "Required");
        }

        public ProductionOrder()
        {
            this.State = "Pending";
            // The status is stored as a lookup item id, found by its label in the
            // ProductionOrderStatus lookup table.
            this.StatusId = LookupTableItem.GetIdByLabel("ProductionOrderStatus", "Initial");
            this.Created = DateTime.Now;
        }

        public override bool IsEmpty()
        {
            return false;
        }

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public virtual int Id { get; set; }

        [Display(Name = "resx:name")]
        public virtual string Name { get; set; }

        [Display(Name = "resx:dueDate")]
        public virtual DateTime? Due { get; set; }

        [NotMapped]
        [JsonIgnore]
        [Browsable(false)]
        // returns next free Id to assign (MS-8412)
        public virtual int AutoId
        {
            get
            {
                var id = GetValue<int>("Id");

                if (id == 0)
                {
                    try
                    {
                        var maxId = Asms2DbContext.GetThreadContext().Set<ProductionOrder>().Max(x => (int?)x.Id);

                        return maxId.GetValueOrDefault()+1;
                    }
                    catch
                    {
                        return 1;
                    }
                } 

                return id;
            }
        }

        [ReadOnly(true)]
        [Browsable(false)]
        public virtual DateTime? LastChanged { get; set; }

        [ReadOnly(true)]
        [Display(Name = "resx:created")]
        public virtual DateTime? Created { get; set; }

        [Browsable(false)]
        [JsonIgnore]
        public IEnumerable States
        {
            get
            {
                yield return new { Code = "Pending", Label = "Pending" };
                yield return new { Code = "Completed", Label = "Completed" };
            }
        }

        [PropertyMetadata(Editor = PropertyEditor.Combo, Name = "LookupTableItems", Filter = "LookupTableId = GetLookupTableId('ProductionOrderStatus')")]
        [Display(Name = "resx:status")]
        public virtual int? StatusId { get; set; }

        /// <summary>
        /// Not mapped to a column; its Path attribute names StatusId.Label as the source.
        /// </summary>
        [NotMapped]
        [Sydevan.Data.Dynamic.Path("StatusId.Label")]
        [Browsable(false)]
        [Modules("Export")]
        public string StatusName { get; set; }

        /// <summary>
        /// SaveState is called before the status changes, then the Optimized status id is set and
        /// the order is saved.
        /// </summary>
        public void SetOptimized()
        {
            this.SaveState();

            this.StatusId = Sydevan.Asms2.LookupTableItem.GetIdByLabel("ProductionOrderStatus", "Optimized");
            
            this.Save();
        }

        [Display(Name = "resx:state_obsolete")]
        [Browsable(false)]
        public virtual string State { get; set; }

        [Browsable(false)]
        public virtual int? EditId { get; set; }

        /// <summary>
        /// Turning rules on recomputes customName from the loaded Name: a blank name, or one equal
        /// to the formula result, counts as generated, and any other name counts as custom.
        /// </summary>
        public override bool RulesEnabled
        {
            get { return base.RulesEnabled; }
            set 
            {
                base.RulesEnabled = value;

                if (value)
                {
                    // za poziva CheckRules() nakon reload() i (MS-7560)
                    this.customName = !String.IsNullOrWhiteSpace(this.Name) && this.Name != this.GetDefaultName();
                }
            }
        }

        /// <summary>
        /// While rules are on, a non-blank change to Name decides customName. Any other
        /// notification, including Name cleared to blank, regenerates Name from the formula unless
        /// the name is custom; changing Due on an order with a generated name, for example,
        /// re-evaluates the formula. base.Notify runs after Name has been updated.
        /// </summary>
        public override void Notify(string property = null)
        {
            if (this.RulesEnabled)
            {
                if (String.Equals(property, "Name", StringComparison.InvariantCultureIgnoreCase) && !String.IsNullOrWhiteSpace(this.Name))
                {
                    this.customName = this.Name != this.GetDefaultName();
                }
                else
                {
                    if (!this.customName)
                    {
                        this.Name = this.GetDefaultName() ;
                    }
                }
            }

            base.Notify(property);
        }

        // vraca default naziv za generaciju
        public override string GetDefaultName()
        {
            // With no formula, the current Name is returned, so the comparisons in Notify and
            // RulesEnabled then always set customName to false.
            var formula = this.PropertySet.NameFormula;

            if (!String.IsNullOrWhiteSpace(formula))
            {
                return (string)Context.Evaluator(formula, this);
            }

            return this.Name;
        }

        /// <summary>
        /// Removes the order's component items, layouts and component links, then the order itself,
        /// in one SQL batch, with {0} bound as a parameter to Id.
        /// </summary>
        public override int Delete()
        {
            using (var context = Asms2DbContext.CreateContext())
            {
                var sql = @"
DELETE FROM ComponentItems where IdPO = {0}; 
DELETE FROM Layouts where IdPO = {0};
DELETE FROM ComponentsXProductionOrder where IdPO = {0};
DELETE FROM ProductionOrders where Id = {0};
";

                // When the status code is Delete (in any case), the batch first totals the order's
                // quantities per component into #temp. After the deletes, it lowers each
                // component's QuantityTotal by that sum and deletes components that reach zero or
                // below: a total of 10 less 4 leaves 6, while 10 less 10 removes the row.
                if (String.Equals(this.GetValue<String>("StatusId.Code"),"Delete", StringComparison.OrdinalIgnoreCase))
                {
                    sql = @"
select 
	IdComponent as ComponentId, sum(Quantity) as Quantity 
	into #temp
	from ComponentsXProductionOrder x
where IdPo = {0}
group by IdComponent
DELETE FROM ComponentItems where IdPO = {0}; 
DELETE FROM Layouts where IdPO = {0};
DELETE FROM ComponentsXProductionOrder where IdPO = {0};
DELETE FROM ProductionOrders where Id = {0};
MERGE Components as a
using #temp b
on a.Id = b.ComponentId
when matched AND a.QuantityTotal - b.Quantity <= 0 then delete
when matched then update set QuantityTotal = a.QuantityTotal - b.Quantity;
";
                }
                
                return context.Database.ExecuteSqlCommand(sql, this.Id);
            }
        }

        /// <summary>
        /// For an existing order not marked for deletion, a change of StatusId to a status whose
        /// code is DELETELAYOUTS (in any case) first deletes this order's component items and
        /// layouts through a separate context. The normal save runs afterwards.
        /// </summary>
        public override int Save()
        {
            if (!this.IsNew)
            {
                if (!this.DeleteOnSave)
                {
                    if (this.m_changes != null)
                    {
                        if (m_changes.Contains("StatusId") && "DELETELAYOUTS".Equals(this.GetValue<String>("StatusId.Code"), StringComparison.OrdinalIgnoreCase)) 
                        { 
                            // MS-9008
                            var sql = @"
DELETE FROM ComponentItems where IdPO = {0};
DELETE FROM Layouts where IdPO = {0};
";

                            using (var context = Asms2DbContext.CreateContext())
                            {
                                context.Database.ExecuteSqlCommand(sql, this.Id);
                            }
                        }
                    }
                }
            }

            return base.Save();
        }

        #region Property set support

        public override PropertySetTable PropertySet
        {
            // Single throws unless exactly one cached property set has the production order type.
            get { return CacheFactory.Get<PropertySetTable>().Single(x => x.Type == PropertySetTable.EntityTypes.PRODUCTIONORDER); }
        }

        #endregion


        /// <summary>
        /// Each status flag looks up the status id by label on every read and compares it with
        /// StatusId; a null StatusId gives false.
        /// </summary>
        [Browsable(false)]
        public bool IsInitialState
        {
            get
            {
                return StatusId == Sydevan.Asms2.LookupTableItem.GetIdByLabel("ProductionOrderStatus", "Initial");
            }
        }

        [Browsable(false)]
        public bool IsOptimized
        {
            get
            {
                return StatusId == Sydevan.Asms2.LookupTableItem.GetIdByLabel("ProductionOrderStatus", "Optimized");
            }
        }

        [Browsable(false)]
        public bool IsDone
        {
            get
            {
                return StatusId == Sydevan.Asms2.LookupTableItem.GetIdByLabel("ProductionOrderStatus", "Done");
            }
        }

        /// <summary>
        /// Fills a blank Name from the formula first, then returns the id of another order with the
        /// same name, or null when there is none; the Id check keeps an order from matching itself.
        /// </summary>
        protected override object FindExistingId()
        {
            if (String.IsNullOrWhiteSpace(this.Name))
            {
                this.Name = this.GetDefaultName();
            }

            return Asms2DbContext.GetThreadContext().SetNoInclude<ProductionOrder>().Where(x => x.Name == this.Name && x.Id != this.Id).Select(x => (int?)x.Id).FirstOrDefault();
        }

        [NotMapped]
        [ReportSource]
        [Browsable(false)]
        [JsonIgnore]
        public IQueryable LayoutItems
        {
            get
            {
                // Query of this order's component items projected to ComponentItemView; it runs
                // only when enumerated.
                return Asms2DbContext.GetThreadContext().Set<ComponentItem>().Where(x => x.IdPO == this.Id).CreateProjection<ComponentItemView>();
            }
        }




        // proverava da li je uopste Production Order ucitao redove iz Component Assign-a
        public bool HasAssignedComponents()
        {
            return Asms2DbContext.GetThreadContext().CustomView<AssignedComponentView>().Any(x => x.ProductionOrderId == this.Id);
        }

    }
}
