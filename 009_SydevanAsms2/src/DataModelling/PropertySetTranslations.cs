/*
 * Loads and stores the per-language labels of one property set. Get builds an instance holding the
 * current labels. Save compares each label with the Translation row of type PropertySet for that
 * set and language, then deletes, adds or changes rows. A single save and one cache invalidation
 * follow.
 */
using Sydevan.Asms2.Localization;
using Sydevan.Data.Cache;
using Sydevan.Data.Business;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Sydevan.Asms2.DataModelling
{
    public class PropertySetTranslations : BusinessEntity
    {
        public PropertySetTranslations()
        {
        }

        [ReadOnly(true)]
        [Display(Name = "resx:id")]
        public int PropertySetId { get; set; }

        public static PropertySetTranslations Get(int propertySetId)
        {
            var res = Context.Create<PropertySetTranslations>();

            res.PropertySetId = propertySetId;
            // The list is wrapped read-only, so entries cannot be added or removed through it;
            // edits happen on each UILabel's Label.
            res.Translations = Languages.GetPropertySetLabels(propertySetId).AsReadOnly();

            return res;
        }

        [Display(Name = "resx:translations", Order = 17)]
        public IEnumerable<UILabel> Translations { get; set; }

        public override int Save()
        {
            bool changed = false;
            int result = 0;

            using (var ctx = Asms2DbContext.CreateContext())
            {
                foreach (var tr in this.Translations)
                {
                    // Runs one query per language. The lookup key is the set id, the fixed type
                    // PropertySet and the language code.
                    var translation = ctx.Set<Translation>().FirstOrDefault(x => x.FKId == this.PropertySetId && x.Type == "PropertySet" && x.LanguageCd == tr.Language);

                    // A blank label means no translation: an existing row is deleted, and a
                    // missing one stays missing.
                    if (String.IsNullOrWhiteSpace(tr.Label))
                    {
                        if (translation != null)
                        {
                            ctx.Entry(translation).State = System.Data.Entity.EntityState.Deleted;
                            changed = true;
                        }
                    }
                    else if (translation == null)
                    {
                        translation = ctx.AddNew<Translation>();
                        translation.FKId = this.PropertySetId;
                        translation.Type = "PropertySet";
                        translation.LanguageCd = tr.Language;
                        translation.Label = tr.Label;

                        changed = true;
                    }
                    else if (translation.Label != tr.Label)
                    {
                        ctx.Entry(translation).State = System.Data.Entity.EntityState.Unchanged;
                        translation.Label = tr.Label;

                        changed = true;
                    }
                }

                // Without changes nothing is saved, the translation cache is kept, and Save
                // returns 0.
                if (changed)
                {
                    result = ctx.SaveChanges();

                    CacheFactory.GetCache<Translation>().Invalidate();
                }

                return result;
            }
        }
    }
}
