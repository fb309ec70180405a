/*
 * Edit model for one product group: Get projects the group row into this type and attaches its
 * translated labels, and Save writes the name back and reconciles the stored "ProductGroup"
 * translation rows with Translations. Save works in a new context created for the call. Existing
 * translation rows are read through the thread context and then attached to that new context by
 * setting their entity state, so a single SaveChanges writes the name change, deletions, updates
 * and inserts together.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Sydevan.Asms2.Localization;
using Sydevan.Data.Business;
using Sydevan.Data.Cache;
using Sydevan.Data.Dynamic;

namespace Sydevan.Asms2.DataModelling
{
    public class ProductGroupEdit : BusinessEntity
    {
        [ReadOnly(true)]
        [Display(Name = "resx:id")]
        public virtual int Id { get; set; }

        [Display(Name = "resx:name")]
        public virtual string Name { get; set; }

        [Display(Name = "resx:translations")]
        public IEnumerable<UILabel> Translations { get; set; }

        /// <summary>
        /// Single throws when no group has this id.
        /// </summary>
        public static ProductGroupEdit Get(int productGroupId)
        {
            var result = Asms2DbContext.GetThreadContext().Set<ProductGroupTable>()
                .CreateProjection<ProductGroupEdit>()
                .Single(x => x.Id == productGroupId);

            // Translations is handed out as a read-only list, so Save only reads it.
            result.Translations = Sydevan.Asms2.Localization.Languages.GetProductGroupLabels(productGroupId).AsReadOnly();

            return result;
        }

        public override int Save()
        {
            using (var context = Asms2DbContext.CreateContext())
            {
                var pg = context.Find<ProductGroupTable>(Id);
                // The group is set back to Unchanged after SaveState, so the Name assignment below
                // is tracked as a modification on the attached entity.
                pg.SaveState();
                context.Entry(pg).State = System.Data.Entity.EntityState.Unchanged;

                pg.Name = Name;

                var labels = Asms2DbContext.GetThreadContext().Set<Translation>()
                    .Where(x => x.Type == "ProductGroup" && x.FKId == Id)
                    .ToList();

                // Blank labels are dropped, so clearing a label in the editor deletes its row;
                // keys compare case-insensitively, and two entries for the same language make
                // ToDictionary throw.
                var uilabels = Translations
                    .Where(x => !string.IsNullOrWhiteSpace(x.Label))
                    .ToDictionary(x => x.Language, x => x.Label, System.StringComparer.InvariantCultureIgnoreCase);

                // Example: stored rows en and fr, Translations en="Bolts", fr="", de="Schrauben"
                // gives fr deleted, en updated to "Bolts", de inserted.
                foreach (var label in labels.Where(x => !uilabels.ContainsKey(x.LanguageCd)))
                {
                    context.Entry(label).State = System.Data.Entity.EntityState.Deleted;
                }

                foreach (var label in labels.Where(x => uilabels.ContainsKey(x.LanguageCd)))
                {
                    context.Entry(label).State = System.Data.Entity.EntityState.Unchanged;
                    label.Label = uilabels[label.LanguageCd];
                }

                // Languages with no stored row (checked case-insensitively, like the dictionary
                // keys) get a new Translation row tied to this group.
                foreach (var label in uilabels.Where(x => !labels.Any(y => y.LanguageCd.Equals(x.Key, System.StringComparison.InvariantCultureIgnoreCase))))
                {
                    var newLabel = context.AddNew<Translation>();
                    newLabel.Label = label.Value;
                    newLabel.LanguageCd = label.Key;
                    newLabel.Type = "ProductGroup";
                    newLabel.FKId = Id;
                }

                // Returns the number of rows SaveChanges wrote.
                return context.SaveChanges();
            }
        }
    }
}
