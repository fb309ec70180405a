/*
 * Maps a layout that belongs to a production order, with a name, EMF fields, an external
 * reference, sequence and charge numbers, and custom properties. When a new layout is saved for an
 * order still in its initial state, the order is moved to the optimized state. The save is refused
 * when the order is in neither state. FindExistingId matches layouts by name within the same
 * order.
 */
using Sydevan.Data;
using Sydevan.Data.Metadata;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace Sydevan.Asms2.Production {
    [Table("Layouts")]
    [Serializable]
    public class Layout : EntityWithCustomProperties {
        [PersistentField]
        [Editable(false)]
        [ReadOnly(true)]
        public virtual int Id { get; set; }
        [PersistentField]
        public virtual string Name { get; set; }
        [PropertyMetadata(Editor=PropertyEditor.EMFPreview)]
        public virtual string EMF1 { get; set; }
        [Browsable(false)]
        [PersistentField]
        public virtual string EMF2 { get; set; }
        [Browsable(false)]
        [PersistentField]
        public virtual string EMF3 { get; set; }

        [PersistentField]
        [Display(Name = "External Reference")]
        public virtual string IdRef { get; set; }
        [PersistentField]
        [Display(Name = "resx:state_obsolete")]
        [Browsable(false)]
        public virtual string State { get; set; }
        [PersistentField]
        [ReadOnly(true)]
        [Display(Name = "Production Order")]
        public virtual int IdPO { get; set; }
        [PersistentField]
        [ReadOnly(true)]
        [Display(Name = "Sequence No")]
        public virtual int SeqNo { get; set; }
        [PersistentField]
        [Display(Name = "Charge No")]
        public virtual string ChargeNo { get; set; }
        /// <summary>
        /// Always reports non-empty, so a layout counts as having data whatever its fields hold.
        /// </summary>
        public override bool IsEmpty() {
            return false;
        }

        /// <summary>
        /// Custom properties always come from property set 9, not from any field of the layout.
        /// </summary>
        [Browsable(false)]
        public override PropertySetTable PropertySet => PropertySetTable.GetCustomPropertySet(9);

        [System.ComponentModel.Browsable(false)]
        public virtual int? EditId { get; set; }

        /// <summary>
        /// Looks for another layout with the same name on the same order and returns its Id,
        /// or null when there is none.
        /// </summary>
        protected override object FindExistingId() {
            // A blank or whitespace name skips the query; excluding the layout's own Id keeps a
            // saved layout from matching itself.
            if (!String.IsNullOrWhiteSpace(Name))
                return Asms2DbContext.GetThreadContext().Set<Layout>().Where(x => x.IdPO == IdPO && x.Name == Name && x.Id != Id).Select(x => (int?)x.Id).FirstOrDefault();
            return null;
        }

        public override int Save() {
            // Only new layouts with a positive IdPO are checked; an IdPO with no matching order
            // passes straight to the base save.
            if (IsNew && IdPO > 0) {
                var po = Asms2DbContext.GetThreadContext().Set<ProductionOrder>().FirstOrDefault(x => x.Id == IdPO);
                if (po != null) {
                    if (po.IsInitialState) po.SetOptimized();
                    else if (!po.IsOptimized)
                        throw new InvalidOperationException("Invalid StatusId (" + po.StatusId.ToString() + ") for Production Order with Id = " + IdPO.ToString());
                }
            }
            return base.Save();
        }
    }
}
