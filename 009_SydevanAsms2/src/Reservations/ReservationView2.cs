/*
 * Declares a reservation view as a persistent entity whose CustomView attribute names the
 * Reservation table and ProductId. Path attributes map it to project, product and edit data.
 * Compared with ReservationView, it adds PickedQuantity and the editing user and time, both read
 * through EditId.
 */
using Sydevan.Data;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Metadata;
using System;

namespace Sydevan.Asms2.Reservations
{
    [CustomView("Reservation", "ProductId")]
    public class ReservationView2 : Asms2PersistentEntity
    {
        public ReservationView2() { }

        public static Type FullType;

        public int Id { get; set; }
        public int ProjectId { get; set; }

        [Path("ProjectId.Type")]
        public string ProjectType { get; set; }

        [Path("ProjectId.Name")]
        public string ProjectName { get; set; }

        public int ProductId { get; set; }

        [Path("ProductId.TypeId")]
        public int? ProductTypeId { get; set; }

        [Path("ProductId.TypeId.Name")]
        public string ProductType { get; set; }

        [Path("ProductId.Name")]
        public string ProductName { get; set; }

        [Path("ReservedQuantity")]
        public int Quantity { get; set; }

        [Path("PickedQuantity")]
        public int PickedQuantity { get; set; }

        [Path("UsedQuantity")]
        public int UsedQuantity { get; set; }

        public string Comment { get; set; }

        [Path("ProjectId.ReservationDate")]
        public DateTime ReservationDate { get; set; }

        [Path("EditId.UserId")]
        public string EditUser { get; set; }

        /// <summary>
        /// This is nullable because a reservation's EditId may be null, leaving no edit record to
        /// read.
        /// </summary>
        [Path("EditId.TimeStamp")]
        public DateTime? EditTime { get; set; }
    }
}
