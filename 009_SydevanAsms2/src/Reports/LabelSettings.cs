/*
 * Maps a LabelSettings row, which ties a report layout (LabelId) to a product type together with a
 * condition, a position and a default flag. The linked Report is queried again on every read.
 * Deleting the settings also deletes that report when it exists.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Dynamic;
using System.Linq;

namespace Sydevan.Asms2.Reports
{
    [Serializable]
    [Table("LabelSettings")]
    public abstract class LabelSettings : Data.Business.BusinessEntity
    {
        [Browsable(false)]
        [Display(Name = "resx:id")]
        public virtual int Id { get; set; }

        [Browsable(false)]
        public virtual int? ProductTypeId { get; set; }

        public virtual int? LabelId { get; set; }

        public virtual string Condition { get; set; }

        public virtual int? Position { get; set; }

        public virtual int? IsDefault { get; set; }

        [NotMapped]
        [Newtonsoft.Json.JsonIgnore]
        [Browsable(false)]
        public virtual bool IsDefaultAsBool
        {
            // IsDefault is stored as an int. Null and 0 read as false and any other value reads as
            // true. The setter only ever writes 1 or 0.
            get => IsDefault.GetValueOrDefault() != 0;
            set
            {
                if (value)
                {
                    this.IsDefault = 1;
                }
                else
                {
                    this.IsDefault = 0;
                }
            }
        }

        [NotMapped]
        [Newtonsoft.Json.JsonIgnore]
        [Browsable(false)]
        public Report Report
        {
            get
            {
                // This queries the thread's shared context on every read. It yields null when
                // LabelId is null or when no report has that id.
                return Asms2DbContext.GetThreadContext().Set<Report>().FirstOrDefault(x => x.Id == this.LabelId);
            }
        }

        public override int Delete()
        {
            using (var ctx = Asms2DbContext.CreateContext())
            {
                // Deletes the linked report layout, when one exists, together with the settings row in one
                // SaveChanges; the return value counts the rows deleted.
                var report = Report;
                if (report != null)
                {
                    ctx.Entry(report).State = EntityState.Deleted;
                }
                ctx.Entry(this).State = EntityState.Deleted;

                return ctx.SaveChanges();
            }
        }
    }
}
