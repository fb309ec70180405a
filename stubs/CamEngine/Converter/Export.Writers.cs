// Stand-in for the post-processors' file writers (Sydevan.CAM.Converter.Export): the CNC formats' writers are not here,
// so a format's file writes nothing and names no versions, header, parameters or objects; only its extension is known.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.Common.Entities.HeaderFooter;
using Sydevan.CAM.Common.Interfaces;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.DefaultMap;

namespace Sydevan.CAM.Converter
{
    public static partial class Export
    {
        public static IExportFile GetExportFile(ExportFileType type, bool isNesting) => new ExportFile(type);

        /// <summary>
        /// The parameters a header line of the format may use; none are known here.
        /// </summary>
        public static List<string> GetHeaderParams(ExportFileType type, bool isStart, bool isNesting) => new List<string>();

        /// <summary>
        /// The parameters of the machine object a mapping leads to; none are known here.
        /// </summary>
        public static List<string> GetCncParams(DefaultMapping mapping, bool isNesting) => new List<string>();

        /// <summary>
        /// The machine objects a draw type can be mapped to; none are known here.
        /// </summary>
        public static List<string> GetObjects(DefaultMapping mapping, bool isNesting) => new List<string>();

        private class ExportFile : IExportFile
        {
            private readonly ExportFileType type;

            public ExportFile(ExportFileType type)
            {
                this.type = type;
            }

            public ReplaceableHeader GetHeader() => null;

            public ReplaceableHeader GetFooter() => null;

            public string GetFileExtension(string version = null) => type.ToString().ToLowerInvariant();

            public List<string> GetSupportedVersions() => new List<string>();

            public List<string> GetAllLines() => new List<string>();

            public bool WriteFile(string filePath, SerializeSettings settings) => false;

            public ConcurrentDictionary<string, Type> GetAllTypes() => new ConcurrentDictionary<string, Type>();
        }
    }
}
