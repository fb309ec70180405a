/*
 * Backs a form for completing a project: the user picks one of the project's reserved products, a
 * quantity and, when stock is removed, a stock location. Static triggers refresh the product list,
 * the default quantity and the location list as ProjectId and Product change. Validation rules
 * require a product, a positive quantity and, only if RemoveStock is set, a location. The choices
 * live in two LookupItem collections that the Lookup attributes on Product and Location name.
 */
using System.Linq;
using Sydevan.Asms2.Views;
using Sydevan.Data.Business;
using Sydevan.Data.Metadata;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Sydevan.Asms2.Reservations
{
    public class ProjectCompletion : BusinessEntity
    {
        [ReadOnly(true)]
        public virtual int ProjectId { get; set; }
        [ReadOnly(true)]
        public virtual string ProjectName { get; set; }
        [Lookup("this:Products")]
        public virtual int Product { get; set; }
        public virtual int Quantity { get; set; }
        public virtual bool RemoveStock { get; set; }
        [Lookup("this:Locations")]
        public virtual int Location { get; set; }

        [Browsable(false)]
        public ObservableCollection<LookupItem> Products { get; }

        [Browsable(false)]
        public ObservableCollection<LookupItem> Locations { get; }

        static ProjectCompletion()
        {
            Context.AddTrigger<ProjectCompletion>(
                x => x.Product > 0,
                (x) =>
                {
                    x.RefreshProduct();
                });

            Context.AddTrigger<ProjectCompletion>(
                x => x.ProjectId > 0,
                (x) =>
                {
                    x.RefreshProducts();
                });

            // The condition holds for every value except int.MaxValue, so this trigger is not
            // limited to a chosen product. With Product 0, RefreshLocations leaves only the
            // placeholder.
            Context.AddTrigger<ProjectCompletion>(
                x => x.Product < int.MaxValue,
                (x) =>
                {
                    x.RefreshLocations();
                });

            // Location is shown only while RemoveStock is set.
            Context.AddVisibilityRule<ProjectCompletion>(x => x.Location, x => x.RemoveStock);

            Context.AddValidationRule<ProjectCompletion>(x => x.Product, x => x.Product > 0);

            // A location is required only when stock is to be removed.
            Context.AddValidationRule<ProjectCompletion>(x => x.Location, x => !x.RemoveStock || x.Location > 0);

            Context.AddValidationRule<ProjectCompletion>(x => x.Quantity, x => x.Quantity > 0);
        }

        private void RefreshProduct()
        {
            if (Product > 0)
            {
                var reservation = Asms2DbContext.GetThreadContext().SetNoInclude<Reservation>().Where(x => x.ProjectId == ProjectId && x.ProductId == Product).FirstOrDefault();

                if (reservation != null)
                {
                    // The default quantity is what is reserved but not yet used. For example,
                    // reserved 10 and used 4 gives 6.
                    Quantity = reservation.ReservedQuantity - reservation.UsedQuantity;
                }
                else
                {
                    // When the project has no reservation for this product, the quantity resets to
                    // 0.
                    Quantity = 0;
                }
            }
        }

        public ProjectCompletion()
        {
            // RemoveStock starts as true, so the Location field is visible and required from the
            // outset.
            RemoveStock = true;

            Products = new ObservableCollection<LookupItem>();
            Locations = new ObservableCollection<LookupItem>();

            // At construction ProjectId and Product are 0. Each list therefore holds only the
            // placeholder, and ProjectName becomes "(no project)".
            RefreshProducts();
            RefreshLocations();
        }

        public void RefreshProducts()
        {
            Products.Clear();

            // The placeholder has id 0, which fails the Product > 0 rule, so leaving it selected
            // blocks validation.
            Products.Add(new LookupItem { Id = 0, Name = "(select one)" });

            if (ProjectId > 0)
            {
                ProjectName = Asms2DbContext.GetThreadContext().Find<Project>(this.ProjectId).Name;

                foreach (var x in ReservationView.CreateQuery().
                    Where(x => x.ProjectId == ProjectId))
                {
                    Products.Add(new LookupItem { Id = x.ProductId, Name = x.ProductName });
                }
            }
            else
            {
                ProjectName = "(no project)";
            }
        }

        private void RefreshLocations()
        {
            Locations.Clear();
            Locations.Add(new LookupItem { Id = 0, Name = "(select one)" });

            if (Product > 0)
            {
                foreach (var x in Asms2DbContext.GetThreadContext().Set<Stock>().
                    Where(x => x.ProductId == Product))
                {
                    // The label shows the stock on hand, for example "Main (12 items)".
                    Locations.Add(new LookupItem { Id = x.LocationId, Name = x.LocationName + " (" + x.Quantity + " items)" });
                }
            }
        }
    }
}
