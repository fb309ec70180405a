// Stand-in for the R41 CNC format (Sydevan.CAM.R41): the parts of an optimizer project as the R41 reader hands them
// to the calculator. No R41 operation is read here, so a part's drawing is empty and no draw type is known.
using System;
using System.Collections.Generic;
using System.Linq;
using Sydevan.CAM.Common.Entities.InputOpti;
using Sydevan.CAM.R41.Entities.Operations;
using Sydevan.CAM.R41.Entities.R41;
using Sydevan.Common;
using Sydevan.XML;

namespace Sydevan.CAM.R41
{
    public static partial class R41File
    {
        /// <summary>
        /// Reads the optimizer project (XML) at the path: one part per key, with the optimizer result it stands for.
        /// </summary>
        public static PartFile Read(string path, OriginPosition origin)
        {
            var project = SydevanOptimizerProject.FromXMLPath(path);
            var file = Read(project, origin, false, false);
            file.PartList = file.Keys.Select(key =>
            {
                var result = new ResultOptimizerPart();
                result.getBaseObject();
                result.project = project;
                result.part = new SydevanOptimizerProjectResultPart { Project = project, Key = key, KeySpecified = true };
                return new Part { Key = key, resultOptimzer = result };
            }).ToList();
            return file;
        }
    }
}

namespace Sydevan.CAM.R41.Entities.R41
{
    public partial class PartFile
    {
        public List<Part> PartList { get; set; } = new List<Part>();
    }

    /// <summary>
    /// A part of an R41 file: its key, the optimizer result it stands for and its drawing.
    /// </summary>
    public class Part
    {
        public int Key { get; set; }

        public ResultOptimizerPart resultOptimzer { get; set; }

        public List<Draw> PartDraw { get; set; } = new List<Draw>();
    }
}

namespace Sydevan.CAM.R41.Entities.Operations
{
    /// <summary>
    /// An operation of an R41 drawing, with the optimizer operation it stands for.
    /// </summary>
    public class Draw
    {
        /// <summary>
        /// The R41 operation types by name; the reader is not here, so none.
        /// </summary>
        public static Dictionary<string, Type> allTypes { get; } = new Dictionary<string, Type>();

        public ResultOptimizerOperation resultOptimizer { get; set; }
    }
}
