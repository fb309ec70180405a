using System.Collections.Generic;

namespace Sydevan.CAM.SDK.Entities.Result.Import
{
    /// <summary>
    /// What an import of an external file made.
    /// </summary>
    public class ImportResultOverview
    {
        public string PathExternalFile { get; set; }

        /// <summary>
        /// The project files written into the destination directory.
        /// </summary>
        public List<string> CreatedFiles { get; set; } = new List<string>();

        public int PartCount { get; set; }
    }

    /// <summary>
    /// What an import by project changed: its parts and, per part, the label it carries.
    /// </summary>
    public class ImportByProjectResultOverview
    {
        public string PathProjectFile { get; set; }

        public List<string> Parts { get; set; } = new List<string>();

        public Dictionary<string, string> LabelMapping { get; set; } = new Dictionary<string, string>();
    }
}
