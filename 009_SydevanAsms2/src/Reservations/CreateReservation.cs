/*
 * Records a reservation of a product against an existing or newly created project, either by
 * changing the row already held for that project and product or by adding a new one. The two
 * static lookups supply the project and product choices, and the project list starts with an Id 0
 * entry that stands for a new project. The static constructor registers the validation rules, the
 * read-only rules and two triggers that create or clear Project depending on ProjectId. Save does
 * its work in a fresh context and, once saved, copies the project's Id back into ProjectId.
 */
using Sydevan.Data.Business;
using Sydevan.Data.Metadata;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;

namespace Sydevan.Asms2.Reservations
{
    /// <summary>
    /// Reserve a product
    /// </summary>
    public abstract class CreateReservation : BusinessEntity
    {
        /// <summary>
        /// Products
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<LookupItem> GetProducts()
        {
            // Products whose name is null, empty or only whitespace are left out; the rest are
            // sorted by name and loaded into a list.
            return Asms2DbContext.GetThreadContext().Set<Product>().Where(x => (x.Name ?? "").Trim().Length > 0).
                Select(x => new LookupItem() { Id = x.Id, Name = x.Name }).OrderBy(x => x.Name).ToList();
        }

        /// <summary>
        /// Projects
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<LookupItem> GetProjects()
        {
            var lst = Asms2DbContext.GetThreadContext().Set<Project>().Where(x => (x.Name ?? "").Trim().Length > 0).
                Select(x => new LookupItem() { Id = x.Id, Name = x.Name }).OrderBy(x => x.Name).ToList();
            // This Id 0 entry is the sentinel that NewProject and the ProjectId == 0 trigger treat
            // as a request for a new project.
            lst.Insert(0, new LookupItem() { Id = 0, Name = "(create new)" });
            return lst;
        }

        static CreateReservation()
        {
            Context.AddValidationRule<CreateReservation>(x => x.ProductId, x => x.ProductId > 0, 
                "Please select a product");
            // A zero quantity passes when FromRest is set, because in that mode the quantity
            // replaces the reserved amount and zero then removes the reservation in Save.
            Context.AddValidationRule<CreateReservation>(x => x.Quantity, x => x.FromRest || x.Quantity != 0, 
                "Please enter a quantity");

            Context.AddReadOnlyRule<CreateReservation>(x => x.ProductId, x => x.IsProductReadOnly);
            Context.AddReadOnlyRule<CreateReservation>(x => x.ProjectId, x => x.IsProjectReadOnly);

            // Choosing the Id 0 entry attaches a fresh Project to fill in, and choosing a real
            // project drops it, so Project is only non-null for a new project.
            Context.AddTrigger<CreateReservation>(x => x.ProjectId == 0, x => { x.Project = Context.Create<Project>(); });
            Context.AddTrigger<CreateReservation>(x => x.ProjectId > 0, x => { x.Project = null; });
        }

        private bool NewProject()
        {
            if (ProjectId == 0)
                return true;
            return false;
        }

        [Browsable(false)]
        public bool FromRest { get; set; }

        public CreateReservation()
        {
            // Defaults to 1 so the quantity rule passes without input.
            Quantity = 1;            
        }

        [Display(Name = "resx:projectId")]
        [Lookup(typeof(CreateReservation), nameof(GetProjects))]
        public virtual int ProjectId { get; set; }

        [Display(Name = "resx:productId")]
        [Lookup(typeof(CreateReservation), nameof(GetProducts))]
        public virtual int ProductId { get; set; }
        
        [Display(Name = "resx:project")]
        public virtual Project Project { get; set; }

        [Display(Name = "resx:quantity")]
        public int Quantity { get; set; }

        public override int Save()
        {
            // Read before anything else in Save; it decides whether Project is attached as Added
            // in the new context.
            bool newProject = NewProject();
            Context.Validate(this);
            // Only a project that is not yet saved is validated; an existing project is referenced
            // by Id alone.
            if (Project != null && Project.IsNew)
                Context.Validate(Project);
            using (var db = Asms2DbContext.CreateContext())
            {
                if (newProject)
                    db.Entry(Project).State = EntityState.Added; //this is necessary because we normally save using a new context
                Reservation reservation = db.Set<Reservation>().Where(x => x.ProjectId == ProjectId && x.ProductId == ProductId).FirstOrDefault();
                if (reservation != null)
                {
                    db.Entry(reservation).State = EntityState.Unchanged;

                    // With FromRest the quantity overwrites the reservation, otherwise it is
                    // added: reserved 5 with Quantity 3 gives 3 or 8, and Quantity -2 in additive
                    // mode gives 3.
                    if (FromRest)
                        reservation.ReservedQuantity = Quantity;
                    else
                        reservation.ReservedQuantity += Quantity;

                    // A total of zero deletes the row instead of keeping an empty reservation,
                    // e.g. reserved 4 plus Quantity -4.
                    if (reservation.ReservedQuantity == 0)
                        db.Entry(reservation).State = EntityState.Deleted;
                }
                else
                {
                    reservation = db.AddNew<Reservation>();
                    // A new project has no Id yet, so it is linked as a reference; otherwise the
                    // selected Id is copied directly.
                    if (Project != null)
                        reservation.SetReference(Project);
                    else
                        reservation.ProjectId = ProjectId;
                    reservation.ProductId = ProductId;
                    reservation.ReservedQuantity = Quantity;
                }
                // The rule that ReservedQuantity must not be negative is registered in Project's
                // static constructor.
                reservation.Validate();
                int records = db.SaveChanges();
                // After SaveChanges a newly added project holds its generated identity, which is
                // copied back; the method returns the number of records written.
                if (Project != null)
                    ProjectId = Project.Id;
                return records;
            }
        }

        [Browsable(false)]
        public bool IsProductReadOnly { get; set; }

        [Browsable(false)]
        public bool IsProjectReadOnly { get; set; }
    }
}
