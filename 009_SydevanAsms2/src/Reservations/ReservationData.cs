/*
 * Projection shape for reservation rows. Its Path attributes pull the project's type, name and
 * date through ProjectId and the product's name and type name through ProductId, alongside the
 * reserved and used counts.
 */
using Sydevan.Data.Dynamic;
using System;

namespace Sydevan.Asms2.Reservations
{
    public class ReservationData
    {
        public ReservationData() { }

        [Path("ProjectId.Type")]
        public string ProjectType { get; set; }
        [Path("ProjectId.Name")]
        public string ProjectName { get; set; }
        [Path("ProductId")]
        public int ProductId { get; set; }
        [Path("ProductId.TypeId.Name")]
        public string ProductType { get; set; }
        [Path("ProductId.Name")]
        public string ProductName { get; set; }
        /// <summary>
        /// Quantity reads the ReservedQuantity column.
        /// </summary>
        [Path("ReservedQuantity")]
        public int Quantity { get; set; }
        [Path("UsedQuantity")]
        public int UsedQuantity { get; set; }
        [Path("ProjectId.ReservationDate")]
        public DateTime ReservationDate { get; set; }
        [Path("CreatedAt")]
        public DateTime CreatedAt { get; set; }
        [Path("UpdatedAt")]
        public DateTime UpdatedAt { get; set; }
    }
}
