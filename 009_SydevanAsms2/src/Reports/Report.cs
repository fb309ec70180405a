/*
 * Maps a Reports row holding a report or label layout, with its file path, printer, source and
 * owning property set. The property set is resolved through the cache to class the report as a
 * product or location report. Copy inserts a duplicate row and, when a LabelSettings row points at
 * the report, a duplicate of that row as well.
 */
using Sydevan.Data.Cache;
using Sydevan.Data.Business;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Linq;

namespace Sydevan.Asms2.Reports
{
    [Serializable]
    [Table("Reports")]
    public abstract class Report : BusinessEntity
    {
        [Browsable(false)]
        [Display(Name = "resx:id")]
        public virtual int Id { get; set; }

        [Browsable(false)]
        public virtual int? PropSetId { get; set; }

        public virtual bool? IsLabel { get; set; }

        public virtual int? EditId { get; set; }

        public virtual string Name { get; set; }

        public virtual string FilePath { get; set; }

        public virtual string Layout { get; set; }

        public virtual string Printer { get; set; }

        public virtual string ReportSource { get; set; }

        public bool IsProductReport()
        {
            // A null PropSetId is looked up as id 0, and a missing cache entry gives false.
            var ps = CacheFactory.Get<PropertySetTable>(PropSetId ?? 0);
            return ps != null && ps.Type == PropertySetTable.EntityTypes.PRODUCT;
        }

        public bool IsLocationReport()
        {
            var ps = CacheFactory.Get<PropertySetTable>(PropSetId ?? 0);
            return ps != null && ps.Type == PropertySetTable.EntityTypes.LOCATION;
        }

        [NotMapped]
        public virtual string PropertySetName
        {
            get => CacheFactory.Get<PropertySetTable>(this.PropSetId ?? 0).Name;
        }

        public override BusinessEntity Copy()
        {
            using (var ctx = Asms2DbContext.CreateContext())
            {
                var orig = ctx.Set<Report>().Single(x => x.Id == this.Id);
                // SingleOrDefault throws if more than one LabelSettings row points at this report.
                var label = ctx.Set<LabelSettings>().SingleOrDefault(x => x.LabelId == this.Id);

                // The loaded row is re-added as new, so SaveChanges inserts a second row and gives
                // orig a fresh Id. The name gets "Copy" with no separator, so "Pallet" becomes
                // "PalletCopy".
                orig.Name += "Copy";
                ctx.Entry(orig).State = EntityState.Added;
                ctx.SaveChanges();

                if (label != null)
                {
                    // The settings row is inserted again, pointing at the new report, and the copy
                    // is never marked as default.
                    label.LabelId = orig.Id;
                    label.IsDefaultAsBool = false;

                    ctx.Entry(label).State = EntityState.Added;
                    ctx.SaveChanges();
                }

                // Returns the inserted copy. The original database row keeps its name because its
                // entity was re-added rather than modified.
                return orig;
            }
        }

        public override int Delete()
        {
            using (var ctx = Asms2DbContext.CreateContext())
            {
                ctx.Entry(this).State = EntityState.Deleted;
                return ctx.SaveChanges();
            }
        }
    }
}
