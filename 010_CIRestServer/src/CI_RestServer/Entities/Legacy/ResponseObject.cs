/*
 * Plain data shapes serialized as API replies: each pairs a success flag with a result path and
 * error information, kept as a list of strings for convert and as a single string for import and
 * export.
 */
using System.Collections.Generic;

namespace CI_RestServer.Entities.Legacy
{
    public class ResponseObjectOptimizerConvert
    {
        public bool success { get; set; }

        public string exportPath { get; set; }

        public List<string> errors { get; set; }
    }

    public class ResponseObjectOptimizerImport
    {
        public bool success { get; set; }

        public string stkxpath { get; set; }

        public string? errors { get; set; }
    }

    public class ResponseObjectOptimizerExport
    {
        public bool success { get; set; }

        public string? path { get; set; }

        public string errors { get; set; }
    }
}
