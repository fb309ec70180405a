/*
 * Maps a Reservation row: a quantity of one product held for one project, with picked and used
 * counts and audit columns. RemainingQuantity is not stored. It is seeded as ReservedQuantity
 * minus UsedQuantity when rules are enabled, and editing it recomputes ReservedQuantity through a
 * static trigger. Save rejects a reservation that would take total reservations of a unique
 * product above 1. Delete also removes the project when no reservation for it is found afterwards.
 */
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Metadata;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;
using System.Collections.Generic;
using System;
using System.Linq;

namespace Sydevan.Asms2.Reservations
{
    [Serializable]
    [Table("Reservation")]
    public abstract class Reservation : Asms2PersistentEntity
    {
        /// <summary>
        /// This backing field is seeded only in the RulesEnabled setter, so it stays 0 until rules
        /// are switched on.
        /// </summary>
        private int m_RemainingQuantity;

        static Reservation()
        {
            Context.AddValidationRule<Reservation>(
                x => x.RemainingQuantity,
                x => x.RemainingQuantity >= 0, "Value must be >= 0");

            Context.AddTrigger<Reservation>(
                x => x.RemainingQuantity >= 0,
                (x) =>
                {
                    // This reverses the seeding in RulesEnabled. For example, used 3 plus
                    // remaining 5 gives reserved 8.
                    x.ReservedQuantity = x.UsedQuantity + x.RemainingQuantity;
                    x.Notify("ReservedQuantity");
                });
        }

        [NotMapped]
        [Browsable(false)]
        [Path("ProjectId.ReservationDate")]
        public DateTime ReservationDate { get => throw new InvalidOperationException(); }

        [NotMapped]
        [Browsable(false)]
        public Project Project { get => (Project)GetEntityReference("ProjectId"); }

        public override int Delete()
        {
            base.Delete();

            // The check runs after base.Delete. If no Reservation row with this ProjectId is
            // found, the project is deleted too, and ?. skips a project that Find cannot locate.
            if (!Asms2DbContext.GetThreadContext().Set<Reservation>().Any(x => x.ProjectId == this.ProjectId))
            {
                Asms2DbContext.GetThreadContext().Find<Project>(this.ProjectId)?.Delete();
            }

            // Reports 1 whatever base.Delete returned.
            return 1;
        }

        public override bool RulesEnabled
        {
            get => base.RulesEnabled;
            set
            {
                if (value)
                {
                    // Writing the field rather than the property seeds the value before
                    // base.RulesEnabled switches on, without raising Notify.
                    m_RemainingQuantity = this.ReservedQuantity - this.UsedQuantity;
                }

                base.RulesEnabled = value;
            }
        }

        public Reservation() { }

        [Browsable(false)]
        [NotMapped]
        public IEnumerable<LookupItem> Products
        {
            // The lookup holds only the reservation's own product, which matches ProductId being
            // read-only.
            get => Asms2DbContext.GetThreadContext().Set<Product>().Where(x => x.Id == ProductId).Select(x => new LookupItem { Id = x.Id, Name = x.Name }).ToList();
        }

        [Browsable(false)]
        [JsonIgnore]
        [NotMapped]
        public IEnumerable<LookupItem> Projects
        {
            get => ReservationView.CreateQuery().Where(x => x.ProjectId == ProjectId).
                Select(x => new LookupItem { Id = x.ProjectId, Name = x.ProjectName }).ToList();
        }

        [Display(Name = "resx:id", Order = 0)]
        public virtual int Id { get; set; }

        [Lookup("this:Projects")]
        [ReadOnly(true)]
        [Display(Name = "resx:project", Order = 1)]
        public virtual int ProjectId { get; set; }

        [Lookup("this:Products")]
        [ReadOnly(true)]
        [Display(Name = "resx:product", Order = 2)]
        public virtual int ProductId { get; set; }

        [Display(Name = "resx:reservedQuantity", Order = 3)]
        [ReadOnly(true)]
        public virtual int ReservedQuantity { get; set; }

        [Display(Name = "resx:pickedQuantity", Order = 3)]
        [ReadOnly(true)]
        public virtual int PickedQuantity { get; set; }

        [Display(Name = "resx:usedQuantity", Order = 4)]
        [ReadOnly(true)]
        public virtual int UsedQuantity { get; set; }

        [Display(Name = "resx:remainingQuantity", Order = 5)]
        [NotMapped]
        public int RemainingQuantity 
        { 
            get => m_RemainingQuantity;
            set
            {
                m_RemainingQuantity = value;
                Notify(nameof(RemainingQuantity));
            }
        }

        [PropertyMetadata(Editor = PropertyEditor.MultilineEditor)]
        [Display(Name = "resx:comment", Order = 6)]
        public virtual string Comment { get; set; }

        [Browsable(false)]
        public virtual int? EditId { get; set; }

        [ReadOnly(true)]
        public virtual DateTime CreatedAt { get; set; }

        [ReadOnly(true)]
        public virtual DateTime UpdatedAt { get; set; }

        [ReadOnly(true)]
        public virtual string CreatedBy { get; set; }

        [ReadOnly(true)]
        public virtual string UpdatedBy { get; set; }

        public override int Save()
        {
            // Validate runs first, so its exception stops base.Save from running.
            Validate();
            return base.Save();
        }

        public void Validate()
        {
            // FirstOrDefault yields false when the product id is not found, which skips the
            // uniqueness check.
            bool isUnique = Asms2DbContext.GetThreadContext().Set<Product>()
                .Where(x => x.Id == ProductId).Select(x => x.IsUnique ).FirstOrDefault();

            if (isUnique)
            {
                // The cast to int? makes Sum over no rows return null instead of throwing, and
                // null is read as 0 below. The sum covers every other reservation of the product
                // across all projects.
                var prevQuantity = Asms2DbContext.GetThreadContext().Set<Reservation>()
                    .Where(x => x.Id != this.Id && x.ProductId == this.ProductId)
                    .Sum(x => (int?)x.ReservedQuantity);

                // For example, if another reservation holds 1 and this one holds 1, the total of 2
                // exceeds 1 and the method throws. If no other reservation exists and this one
                // holds 1, it passes.
                if (prevQuantity.GetValueOrDefault() + ReservedQuantity > 1)
                {
                    throw new Exception("Invalid reserved quantity " + ReservedQuantity + " for unique product with id " + ProductId);
                }
            }
        }
    }
}
