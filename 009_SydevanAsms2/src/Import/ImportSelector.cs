/*
 * Lets the user pick an import profile or start a new one. GetImportProfiles supplies the lookup
 * items for ImportProfileId, with id 0 standing for a new import. Profile turns the chosen id into
 * either a fresh profile or the stored one.
 */
using Sydevan.Asms2.ImportExport;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Metadata;
using System;
using System.Collections;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Sydevan.Asms2.Import
{
    public class ImportSelector : BusinessEntity
    {
        #region properties

        public static IEnumerable GetImportProfiles()
        {
            // The context is disposed on leaving the block, so ToList materializes the items
            // before that happens.
            using (var context = Asms2DbContext.CreateContext())
            {
                var profiles = context.Set<ImportExportProfile>()
                    .Where(x => x.Type == "i")
                    .Select(x => new LookupItem() { Id = x.Id, Name = x.Name })
                    .ToList();

                // Placed first with id 0, which Profile treats as a request for a new profile.
                profiles.Insert(0, new LookupItem() { Id = 0, Name = "Add New Import" });
                return profiles;
            }
        }

        [Display(Name = "resx:importProfile")]
        [Lookup(typeof(ImportSelector), nameof(GetImportProfiles))]
        public virtual int ImportProfileId { get; set; }

        [System.ComponentModel.Browsable(false)]
        public ImportExportProfile Profile
        {
            get
            {
                // Zero and negative ids create a new profile object on each get; it is not cached.
                if (this.ImportProfileId <= 0)
                {
                    var profile = Context.Create<ImportExportProfile>();
                    profile.Type = "I";
                    return profile;
                }
                else
                {
                    // First throws when no profile has that id with type I, and each get queries
                    // the database again.
                    return Asms2DbContext.GetThreadContext().Set<ImportExportProfile>().Where(x => x.Id == ImportProfileId && x.Type == "I").First();
                }
            }
        }

        #endregion
    }
}
