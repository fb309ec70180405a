/*
 * Holds the automatic-import options for one import, bound to an ImportHeader whose profile
 * supplies any previously saved values. Create builds the entity through Context, attaches the
 * header and copies the saved settings. After that, GetDefinedProperties can read the header's
 * mapping columns. The static constructor registers the UI rules once for the type, so they apply
 * to every instance Context creates.
 */
using Sydevan.Asms2.ImportExport;
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Metadata;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;

namespace Sydevan.Asms2.Import
{
    public class ImportAutomatizationSettings : BusinessEntity
    {
        [Browsable(false)]
        [JsonIgnore]
        public ImportHeader Header { get; set; }

        static ImportAutomatizationSettings()
        {
            // AutomaticImport is nullable, so both null and false leave the destination folder and
            // workstation read-only; only an explicit true unlocks them.
            Context.AddReadOnlyRule<ImportAutomatizationSettings>(x => x.AutoImportDestinationFolder, x => x.AutomaticImport != true);
            Context.AddReadOnlyRule<ImportAutomatizationSettings>(x => x.Workstation, x => x.AutomaticImport != true);

            // HasModule returns true, so these visibility rules always pass and the three fields
            // are shown.
            Context.AddVisibilityRule<ImportAutomatizationSettings>(x => x.AutoImportDestinationFolder, x => x.HasModule());
            Context.AddVisibilityRule<ImportAutomatizationSettings>(x => x.AutomaticImport, x => x.HasModule());
            Context.AddVisibilityRule<ImportAutomatizationSettings>(x => x.Workstation, x => x.HasModule());

        }

        private bool HasModule()
        {
            return true;
        }

        [Display(Name = "resx:defaultPath")]
        [PropertyMetadata(Editor = PropertyEditor.OpenFolderPicker)]
        public virtual string DefaultPath { get; set; }

        [Browsable(false)]
        public IEnumerable<string> GetDefinedProperties() => Header.Mappings.AvailableColumns;

        [Display(Name = "resx:defaultFileExtension")]
        [PropertyMetadata(Editor = PropertyEditor.FileExtension)]
        public virtual string DefaultFileFormat { get; set; }

        [Display(Name = "resx:automaticImport")]
        public virtual bool? AutomaticImport { get; set; }

        [Display(Name = "resx:workstation")]
        public virtual string Workstation { get; set; }

        [Display(Name = "resx:autoImportDestinationFolder")]
        [PropertyMetadata(Editor = PropertyEditor.OpenFolderPicker)]
        public virtual string AutoImportDestinationFolder { get; set; }

        internal static ImportAutomatizationSettings Create(ImportHeader importHeader)
        {

            var ret = Context.Create<ImportAutomatizationSettings>();

            ret.Header = importHeader;

            // The profile stores the path as DefaultFolder, which is copied into DefaultPath
            // below; when nothing was saved, every field keeps its default.
            var savedSettings = importHeader.Profile.AutomatizationSettings;

            if (savedSettings != null)
            {
                ret.AutoImportDestinationFolder = savedSettings.AutoImportDestinationFolder;
                ret.AutomaticImport = savedSettings.AutomaticImport;
                ret.DefaultFileFormat = savedSettings.DefaultFileFormat;
                ret.DefaultPath = savedSettings.DefaultFolder;
                ret.Workstation = savedSettings.Workstation;
            }
            // Runs whether or not settings were saved, so an empty or whitespace workstation falls
            // back to this machine's name.
            if (string.IsNullOrWhiteSpace(ret.Workstation))
            {
                ret.Workstation = ASMS2.Common.ConfigManager.MachineName;
            }

            return ret;

        }
    }
}
