/*
 * Persisted trigger attached to a property set, holding a condition and a parameter expression
 * plus up to three follow-up effects: an action profile, an HTTP export and a stored procedure.
 * HasExport and HasStoredProcedure report whether the last two are configured. Export and
 * ExecuteStoredProcedure each take the evaluated parameter value, log any failure and rethrow it.
 */
using ASMS2.Common;
using Sydevan.Asms2.Sync;
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Metadata;
using DevExpress.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace Sydevan.Asms2.Triggers
{
    [Table("Triggers")]
    public class Trigger : Asms2PersistentEntity
    {
        [Display(Name = "resx:entityType")]
        [ReadOnly(true)]
        [Lookup("PropertySets")]
        public virtual int PropertySetId { get; set; }

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Browsable(false)]
        public virtual int Id { get; set; }

        [Display(Name = "resx:name")]
        public virtual string Name { get; set; }

        /// <summary>
        /// Builds the names that trigger expressions can use, with each defined property listed
        /// twice under the prefixes "Original." and "Current.". For example, {Qty, Name} yields
        /// Current.Name, Current.Qty, Original.Name, Original.Qty, and Union drops any repeated
        /// names.
        /// </summary>
        public IEnumerable<string> GetDefinedProperties()
        {
            var defined = PropertySetTable.GetDefinedProperties(PropertySetId);
            return defined
                .Select(x => "Original." + x)
                .Union(defined.Select(y => "Current." + y))
                .OrderBy(x => x);
        }

        [Display(Name = "resx:condition")]
        [PropertyMetadata(Editor = PropertyEditor.ExpressionEditor)]
        public virtual string Condition { get; set; }

        [Display(Name = "resx:parameter")]
        [PropertyMetadata(Editor = PropertyEditor.Source)]
        public virtual string Parameter { get; set; }

        [Display(Name = "resx:action")]
        [PropertyMetadata(Editor = PropertyEditor.Lookup, Name = "ImportExportProfiles", Filter = "Type='A'", CustomEditName = "TriggerActionWizard")]
        public virtual int? ActionId { get; set; }

        [Display(Name = "resx:exportEndpoint")]
        public virtual string ExportEndpoint { get; set; }

        [Display(Name = "resx:exportFileName")]
        public virtual string ExportFileName { get; set; }

        [Display(Name = "resx:storedProcedure")]
        public virtual string StoredProcedure { get; set; }

        [Display(Name = "resx:synchronous")]
        public virtual bool Synchronous { get; set; }

        /// <summary>
        /// Whitespace-only or null text counts as no endpoint.
        /// </summary>
        public bool HasExport()
        {
            return !string.IsNullOrWhiteSpace(ExportEndpoint);
        }

        public bool HasStoredProcedure()
        {
            return !string.IsNullOrWhiteSpace(StoredProcedure);
        }

        public void Export(object parameter)
        {
            try
            {
                using (var webClient = new WebClient())
                {
                    // {Parameter} is matched case-insensitively, so {parameter} also works, and a
                    // null parameter substitutes an empty string.
                    var exportEndpointExpanded = Regex.Replace(ExportEndpoint, @"\{Parameter\}", (parameter ?? "").ToString(), RegexOptions.IgnoreCase);

                    // The response body comes back as a string, and an HTTP error status surfaces
                    // as a WebException that the catch logs and rethrows.
                    var result = webClient.DownloadString(exportEndpointExpanded);
                    // Without a file name, the download still happens and its body is discarded.
                    if (!string.IsNullOrWhiteSpace(ExportFileName))
                    {
                        File.WriteAllText(
                            Regex.Replace(ExportFileName, @"\{Parameter\}", (parameter ?? "").ToString(), RegexOptions.IgnoreCase),
                            result,
                            Encoding.UTF8);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
                throw e;
            }
        }

        public void ExecuteStoredProcedure(object parameter)
        {
            try
            {
                using (var db = Asms2DbContext.CreateContext())
                {
                    // Closing brackets are doubled so the name stays one bracketed identifier. For
                    // example, my]proc becomes exec [my]]proc] {0}, and the parameter is passed as
                    // the {0} argument.
                    db.ExecuteNonQuery("exec [" + StoredProcedure.Replace("]", "]]") + "] {0}", parameter);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
                throw e;
            }
        }
    }
}
