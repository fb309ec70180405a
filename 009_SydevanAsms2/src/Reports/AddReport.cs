/*
 * Turns an entered report name and property-set id into a new Report row that is not a label,
 * saves it, and returns the id the new row received.
 */
using Sydevan.Data.Business;
using System;
using System.ComponentModel.DataAnnotations;

namespace Sydevan.Asms2.Reports
{
    public abstract class AddReport : BusinessEntity
    {
        [Display(Name = "Report Name")]
        public virtual string Name { get; set; }

        [System.ComponentModel.Browsable(false)]
        public virtual int TypeId { get; set; }

        public override int Save()
        {
            try
            {
                using (var db = Asms2DbContext.CreateContext())
                {
                    var rep = db.Create<Report>(false);
                    rep.Name = this.Name;
                    rep.IsLabel = false;
                    // TypeId becomes the report's PropSetId, which Report resolves through the
                    // property-set cache to tell product reports from location reports.
                    rep.PropSetId = this.TypeId;

                    rep.Save();

                    return rep.Id;
                }
            } catch ( Exception exc ) 
            {
                throw exc;
            }
            
        }
    }
}
