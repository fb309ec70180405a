/*
 * Read projection over layouts that adds the owning order's name and status, plus columns for
 * material, size, quantity, box, machine and cut time. Deletion goes through the Layout entity
 * rather than the view.
 */
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Metadata;
using Sydevan.STOCK.Common;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace Sydevan.Asms2.Production {
    [CustomView("Layouts", new string[] {"IdPO"})]
    [Serializable]
    public class LayoutView : Asms2PersistentEntity {
        [ProjectionColumn]
        public virtual int Id { get; set; }

        [ProjectionColumn]
        public virtual string Name { get; set; }

        [ProjectionColumn]
        [Display(Name = "External Reference")]
        public virtual string IdRef { get; set; }

        // Status is read through the IdPO reference, and its editor is a lookup combo limited to
        // the ProductionOrderStatus lookup table.
        [ProjectionColumn]
        [PropertyMetadata(Editor = PropertyEditor.LookupCombo, Name = "LookupTableItems", Filter = "LookupTableId = GetLookupTableId('ProductionOrderStatus')")]
        [Display(Name = "PO Status")]

        [Path("IdPO.StatusId")]
        public virtual int? StatusId { get; set; }

        [ProjectionColumn]
        public virtual string State { get; set; }

        [ProjectionColumn]
        [Display(Name = "IdPO")]
        public virtual int IdPO { get; set; }

        // Order name reached through the IdPO reference.
        [ProjectionColumn]
        [Display(Name = "Production Order")]

        [Path("IdPO.Name")]
        public virtual string ProductionOrder { get; set; }

        [ProjectionColumn]
        [Display(Name = "Sequence No")]
        public virtual int SeqNo { get; set; }

        [ProjectionColumn]
        [Display(Name = "Charge No")]
        public virtual string ChargeNo { get; set; }
        [ProjectionColumn]
        public string Material { get; set; }

        // Length and Width are displayed with two decimals.
        [ProjectionColumn]
        [MaskFormat("n2")]
        public decimal? Length { get; set; }

        [ProjectionColumn]
        [MaskFormat("n2")]
        public decimal? Width { get; set; }

        [ProjectionColumn]
        public int? Qty { get; set; }

        [ProjectionColumn]
        public string Schachtel { get; set; }

        [ProjectionColumn]
        public string Machine { get; set; }

        [ProjectionColumn]
        public TimeSpan? Cuttime { get; set; }


        // Loads the Layout with this Id from the thread's context and returns the result of that
        // entity's own Delete; Single throws when no layout, or more than one, has the Id.
        public override int Delete() {
            return Asms2DbContext.GetThreadContext().Set<Layout>().Where(x=>x.Id == Id).Single().Delete();
        }
    }
}
