/*
 * Describes one run of an export profile: which profile to run and, for profiles without a
 * connection string, the target file and the flat-file format. GetResult loads the profile and
 * first runs any sync profiles it lists. It then takes the profile's export items and filters them
 * by an optional filter string. For projection element types, it copies each item into a generated
 * type that holds only the mapped properties. The returned ExportResult carries the items together
 * with the file name, format and profile.
 */
using Sydevan.Asms2.ImportExport;
using Sydevan.Asms2.Sync;
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Formats;
using Sydevan.Data.Metadata;
using ASMS2.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text.RegularExpressions;

namespace Sydevan.Asms2.Export
{
    public abstract class ExportExecution : BusinessEntity
    {
        static ExportExecution()
        {
            // A profile counts as a file export when its stored connection string is blank. Only
            // then are the target file and format required and shown, and the target file must not
            // already exist.
            Context.AddValidationRule<ExportExecution>(x => x.TargetFile, x => !x.IsFileExport(x.ExportProfileId) || !string.IsNullOrWhiteSpace(x.TargetFile), "Required field");
            Context.AddValidationRule<ExportExecution>(x => x.TargetFile, x => !x.IsFileExport(x.ExportProfileId) || !System.IO.File.Exists(x.TargetFile), "The file exists");
            Context.AddValidationRule<ExportExecution>(x => x.ExportProfileId, x => (x.ExportProfileId ?? 0) > 0, "Required field");
            Context.AddValidationRule<ExportExecution>(x => x.Format, x => !x.IsFileExport(x.ExportProfileId) || x.Format != null, "Required field");

            Context.AddVisibilityRule<ExportExecution>(x => x.TargetFile, x => x.IsFileExport(x.ExportProfileId));
            Context.AddVisibilityRule<ExportExecution>(x => x.Format, x => x.IsFileExport(x.ExportProfileId));
        }

        private bool IsFileExport(int? id)
        {
            // Looks the profile up in the thread's context on every call, so validation and
            // visibility follow the currently selected id; a null or non-positive id is never a
            // file export.
            return id > 0 && string.IsNullOrWhiteSpace(Asms2DbContext.GetThreadContext().Find<ImportExportProfile>(id.Value).ConnectionString);
        }

        public ExportExecution()
        {
            // Defaults are the configured user name and tab-delimited output.
            User = ConfigManager.UserName;
            Format = FlatFileParser.TabDelimited;
        }

        public string User { get; private set; }

        public static IEnumerable ExportProfiles
        {
            get
            {
                using (var db = Asms2DbContext.CreateContext())
                {
                    // Lists enabled profiles of type "e" as id/name pairs sorted by name. ToList
                    // runs the query before the context is disposed.
                    return db.Set<ImportExportProfile>().Where(x => x.Type == "e" && !x.IsDisabled).Select(x => new LookupItem { Id = x.Id, Name = x.Name }).OrderBy(x => x.Name).ToList();
                }
            }
        }

        [Display(Name = "resx:exportProfile")]
        [Lookup(typeof(ExportExecution), nameof(ExportProfiles))]
        public virtual int? ExportProfileId
        {
            get;
            set;
        }

        [Lookup(typeof(FlatFileParser), nameof(FlatFileParser.GetOutputFormats))]
        [Display(Name = "resx:formats")]
        public virtual FlatFileParser Format
        {
            get;
            set;
        }

        [PropertyMetadata(Editor = PropertyEditor.FolderPicker)]
        [Display(Name = "resx:targetFile")]
        public virtual string TargetFile
        {
            get;
            set;
        }

        public ExportResult GetResult(string filter = null)
        {
            var result = Context.Create<ExportResult>();
            var db = Asms2DbContext.CreateContext();

            // ExportProfileId must be set before calling; when it has no value, .Value throws
            // InvalidOperationException.
            var headerId = this.ExportProfileId.Value;
            ImportExportProfile profile = db.Find<ImportExportProfile>(headerId);

            if (!string.IsNullOrWhiteSpace(profile.RunSyncIds))
            {
                // RunSyncIds is scanned for every run of digits, so any separator works: "3, 7;12"
                // runs syncs 3, 7 and 12 in that order. A failing sync is logged and the remaining
                // ones still run.
                for (Match m = Regex.Match(profile.RunSyncIds, "\\d+"); m.Success; m = m.NextMatch())
                {
                    int syncId = int.Parse(m.Value);

                    try
                    {
                        SyncProfile.SyncNow(syncId, null, true);
                        System.Threading.Thread.Sleep(1);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                    }
                }
            }

            var query = profile.GetExportItems();

            result.Items = (IEnumerable<BusinessEntity>)query;

            if (!string.IsNullOrEmpty(filter))
            {
                var newList = new List<BusinessEntity>();
                foreach (var item in result.Items)
                {
                    // Items that do not implement IFilteredEntity are always kept; filtered items
                    // are kept only when Apply returns true.
                    if (item is IFilteredEntity && !((IFilteredEntity)item).Apply(filter))
                        continue;

                    newList.Add(item);
                }
                result.Items = newList;
            }

            // For projection types, a new type deriving from BusinessEntity is built. It holds
            // only the properties that are declared on IProjection types and named in the
            // profile's property mappings, matched ignoring case. Each item is then copied into an
            // instance of that type.
            if (typeof(IProjection).IsAssignableFrom(query.ElementType))
            {
                var propertyMappings = profile.GetPropertyMappings().ToDictionary(x => x.Key, x => x.Value, StringComparer.OrdinalIgnoreCase);
                var members = new List<KeyValuePair<string, Type>>();

                foreach (var pi in query.ElementType.GetProperties())
                {
                    if (typeof(IProjection).IsAssignableFrom(pi.DeclaringType) && propertyMappings.ContainsKey(pi.Name))
                        members.Add(new KeyValuePair<string, Type>(pi.Name, pi.PropertyType));
                }

                var newType = DynamicProxies.DeriveTypeForQuery(typeof(BusinessEntity), members);
                var newList = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(newType));

                foreach (BusinessEntity item in result.Items)
                {
                    var newItem = (BusinessEntity)Activator.CreateInstance(newType);
                    newItem.CopyFrom(item);

                    newList.Add(newItem);
                }

                result.Items = (IEnumerable<BusinessEntity>)newList;
            }

            result.FileName = this.TargetFile;
            result.Format = this.Format;
            result.Profile = profile;
            return result;
        }
    }
}
