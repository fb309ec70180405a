/*
 * Records a goods reception. Save does not store this entity: it moves Quantity of the item found
 * by ProductId to LocationId under the configured user name. It passes null as the first argument
 * and returns the move's result.
 */
using ASMS2;
using ASMS2.BO;
using System.ComponentModel;
using ASMS2.Common;
using Newtonsoft.Json;
using Sydevan.Asms2.ItemLocation;
using Sydevan.Asms2.Production;
using Sydevan.Data.Business;
using Sydevan.Data.Cache;
using Sydevan.Data.Metadata;
using System.ComponentModel.DataAnnotations;

namespace Sydevan.Asms2.Reception
{
    public class ReceptionEntity : BusinessEntity
    {
        [Browsable(false)]
        [Key]
        public int Id { get; set; }
        public int LocationId { get; set; }
        public int ProductId { get; set; }
        public int Quantity { get; set; }
        public string PurchaseOrder { get; set; }

        public override int Save()
        {
            return Sydevan.Asms2.ItemLocation.ItemLocationView.Move(null, ItemView.FindByProductId(ProductId), Quantity, LocationId, ASMS2.Common.ConfigManager.UserName);
        }
    }

}
