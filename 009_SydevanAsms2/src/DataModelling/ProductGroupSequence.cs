/*
 * Edits the sequence number of one parent-to-child link in the product-group tree, where Id is the
 * parent group and ChildId the child.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Sydevan.Data.Business;
using Sydevan.Data.Cache;

namespace Sydevan.Asms2.DataModelling
{
    public class ProductGroupSequence : BusinessEntity
    {
        [ReadOnly(true)]
        public virtual int Id { get; set; }
        [ReadOnly(true)]
        public virtual int ChildId { get; set; }

        [Display(Name = "resx:seqNb")]
        public virtual int SeqNb { get; set; }

        public override int Save()
        {
            // If no link matches both keys, nothing is saved and 0 is returned.
            var node = Asms2DbContext.GetThreadContext().Set<ProductGroupTreeTable>().FirstOrDefault(x => x.Id == Id && x.ChildId == ChildId);

            if (node != null)
            {
                node.SeqNb = SeqNb;
                return node.Save();
            }
            return 0;
        }
    }
}
