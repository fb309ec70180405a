using System.Collections.Generic;

namespace Sydevan.CAM.SDK.Entities.Result.Export
{
    /// <summary>
    /// What an export made, with the request that asked for it.
    /// </summary>
    public class ExportResultOverview<T>
    {
        public T Request { get; set; }

        public bool Success { get; set; }

        public List<string> ExportedFiles { get; set; } = new List<string>();

        public List<string> Errors { get; set; } = new List<string>();
    }
}
