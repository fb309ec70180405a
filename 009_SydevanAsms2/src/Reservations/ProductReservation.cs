using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using System;

namespace Sydevan.Asms2.Reservations
{
    /// <summary>
    /// This class allows you to see all the projects on a given product.
    /// Because the reserved quantity can be modified, it is an editable read-writable view.
    /// </summary>
    [Serializable]
    [CustomView(nameof(Reservation), nameof(ProductId))]
    public class ProductReservation : Asms2PersistentEntity
    {
        /// <summary>
        /// Id of the underlying Reservation row, used by Delete.
        /// </summary>
        public int Id { get; set; }
        public int ProductId { get; set; }
        public int ProjectId { get; set; }

        /// <summary>
        /// Path values follow the foreign key to the related entity, here the project's name.
        /// </summary>
        [Path("ProjectId.Name")]
        public string ProjectName { get; set; }

        [Path("ProjectId.ReservationDate")]
        public DateTime ReservationDate { get; set; }

        [Path("ProductId.Name")]
        public string ProductName { get; set; }

        /// <summary>
        /// Nullable because a product may have no type.
        /// </summary>
        [Path("ProductId.TypeId")]
        public int? ProductTypeId { get; set; }
        [Path("ProductId.TypeId.Name")]
        public string ProductType { get; set; }
        
        public int ReservedQuantity { get; set; }
        public int PickedQuantity { get; set; }
        public int UsedQuantity { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// The view itself is not deleted. The matching Reservation is found in the thread context
        /// and deleted.
        /// </summary>
        public override int Delete()
        {
            var db = Asms2DbContext.GetThreadContext();
            var instance = db.Find<Reservation>(Id);
            // Returns 0 when the reservation no longer exists.
            return instance?.Delete() ?? 0;
        }
    }
}
