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
    /// What an import by project changed: the keys of its parts.
    /// </summary>
    public class ImportByProjectResultOverview
    {
        public string PathProjectFile { get; set; }

        public List<int> Parts { get; set; } = new List<int>();
    }
}
