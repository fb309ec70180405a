// Stand-in for the export engine's results (Sydevan.CAM.ExportLogic.Entities): what an export hands to its file
// templates - the file written, the exported parts and their operations.
using System.Collections.Generic;

namespace Sydevan.CAM.ExportLogic.Entities
{
    public class ExportResult
    {
        public string Path { get; set; }

        public string Header { get; set; }
    }

    public class ExportResultCNC<TPart, TDraw> : ExportResult
    {
        public bool IsNesting { get; set; }

        public List<TPart> Parts { get; set; } = new List<TPart>();

        public List<TDraw> Operations { get; set; } = new List<TDraw>();
    }

    public class ExportResultEdge : ExportResult
    {
    }
}
