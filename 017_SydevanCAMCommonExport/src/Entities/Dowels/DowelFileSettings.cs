using Sydevan.CAM.Common.Entities;

namespace Sydevan.CAM.CommonExport.Entities.Dowels
{
    /// <summary>
    /// A dowel file of a production post: the dowels on one side of the parts, written to their own file.
    /// </summary>
    public class DowelFileSettings
    {
        public bool Enable { get; set; }

        public string Name { get; set; }

        public Side Side { get; set; }

        /// <summary>
        /// How far (mm) from the side a dowel may lie and still belong to it.
        /// </summary>
        public double Tolerance { get; set; }

        /// <summary>
        /// The expression that gives the file name (or its suffix).
        /// </summary>
        public string FileName { get; set; }

        public DowelFileNameSetting FileNameSetting { get; set; }

        /// <summary>
        /// The part file column the file's name is written to.
        /// </summary>
        public string ExportFileColumn { get; set; }

        public RotationAngle Rotation { get; set; }

        public DowelStopSetting Stop { get; set; }
    }

    public enum DowelFileNameSetting
    {
        /// <summary>The file name is the expression alone.</summary>
        Plain,
        /// <summary>The expression is added to the program's name.</summary>
        WithNamingConvention
    }

    public enum DowelStopSetting
    {
        None,
        Gcode
    }
}
