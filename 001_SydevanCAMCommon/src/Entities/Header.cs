/*
 * Holds authoring metadata for an import: creation and modification times, a version string and a
 * type string. Each property shows a localized name and description from Resources and is marked
 * read-only. The date constructor stamps both times with one value and takes the version from the
 * running application.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using Sydevan.CAM.Common.Properties;
using Sydevan.CAM.Utilities.Attributes;

namespace Sydevan.CAM.Common.Entities
{
    /// <summary>
    /// Header class storing authoring information
    /// </summary>
    [XwikiTagAttribute("CC-import_header_info")]
    public class Header
    {
        /// <summary>
        /// Name and Description are resource keys looked up in Resources; ReadOnly only marks the
        /// value as not editable for UI that honors the attribute.
        /// </summary>
        [Display(Name = "Sydevan_CAM_Common_Entities_Header_created_Name",
            Description = "Sydevan_CAM_Common_Entities_Header_created_Description",
            ResourceType = typeof(Resources))]
        [ReadOnly(true)]
        public System.DateTime created { get; set; }

        [Display(Name = "Sydevan_CAM_Common_Entities_Header_modified_Name",
            Description = "Sydevan_CAM_Common_Entities_Header_modified_Description",
            ResourceType = typeof(Resources))]
        [ReadOnly(true)]
        public System.DateTime modified { get; set; }

        [Display(Name = "Sydevan_CAM_Common_Entities_Header_version_Name",
            Description = "Sydevan_CAM_Common_Entities_Header_version_Description",
            ResourceType = typeof(Resources))]
        [ReadOnly(true)]
        public string version { get; set; }

        [Display(Name = "Sydevan_CAM_Common_Entities_Header_type_Name",
            Description = "Sydevan_CAM_Common_Entities_Header_type_Description",
            ResourceType = typeof(Resources))]
        [ReadOnly(true)]
        public string type { get; set; }

        /// <summary>
        /// Leaves both dates at DateTime.MinValue and version and type null.
        /// </summary>
        public Header() {
        }

        public Header(System.DateTime date) {
            // created and modified start equal, so a header built this way reads as never
            // modified.
            created = date;
            modified = date;
            // The entry assembly is the application's, not this library's, so the version follows
            // whichever program is running.
            version = Assembly.GetEntryAssembly().GetName().Version.ToString();
        }
    }
}
