using System;
using System.Collections.ObjectModel;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.Common.Entities.Tooling;
using Sydevan.CAM.CommonExport.Entities.EntitySettings;
using Sydevan.CAM.CommonExport.Interfaces;

namespace Sydevan.CAM.CommonExport.Entities.Machines.MachSettings
{
    /// <summary>
    /// The settings of a CNC machine template.
    /// </summary>
    public class MachineSettings
    {
        public string Name { get => generalSettings.Name; set => generalSettings.Name = value; }

        public MutualGenSettings generalSettings { get; set; } = new MutualGenSettings();

        public UnitSettings unitSettings { get; set; } = new UnitSettings();

        public ExportSettings exportSettings { get; set; } = new ExportSettings();

        public MachineVariables variables { get; set; } = new MachineVariables();

        public MachineTools tools { get; set; } = new MachineTools();

        public MachineCalls calls { get; set; } = new MachineCalls();

        public LabelSettings labelSettings { get; set; } = new LabelSettings();

        public Reporting reporting { get; set; } = new Reporting();

        public ProbingToolSettings probing { get; set; } = new ProbingToolSettings();

        public Edge.CncEdgeStrategies edgeStrategies { get; set; } = new Edge.CncEdgeStrategies();
    }

    /// <summary>
    /// Units, origin and export format of a machine; ExportType holds the format's name.
    /// </summary>
    public class UnitSettings : IUnitSettings
    {
        public Unit Unit { get; set; }

        public MachineOrigin MachOrigin { get; set; }

        public string ExportType { get; set; }

        public bool isNesting { get; set; } = true;

        /// <summary>
        /// The export format named by ExportType, in any case; None when it names none.
        /// </summary>
        public ExportFileType FileType => Enum.TryParse(ExportType, true, out ExportFileType type) ? type : ExportFileType.None;
    }

    /// <summary>
    /// The corner of the machine table that its coordinates start from.
    /// </summary>
    public enum MachineOrigin
    {
        LeftDown,
        LeftUp,
        RightDown,
        RightUp
    }

    public class MachineVariables : ObservableCollection<SydevanVar>
    {
    }

    public class MachineTools : ObservableCollection<Tool>
    {
    }

    /// <summary>
    /// A call (macro) the machine's programs may make.
    /// </summary>
    public class MachineCall
    {
        public string Name { get; set; }

        public string Expression { get; set; }
    }

    public class MachineCalls : ObservableCollection<MachineCall>
    {
    }

    /// <summary>
    /// The part labels of a machine.
    /// </summary>
    public class LabelSettings : ILabelSettings
    {
        public PartLabelSettings PartLabelSettings { get; set; } = new PartLabelSettings();

        public PartLabelSettings GetPartLabelSettings() => PartLabelSettings;
    }

    /// <summary>
    /// Whether the reports of an export are written, and from which template.
    /// </summary>
    public class Reporting
    {
        public bool Enable { get; set; }

        public string ReportTemplate { get; set; }

        /// <summary>
        /// The report template of an export type when none is chosen. The export writers (stubs/CamEngine) bring no
        /// report template of their own, so a new one starts empty.
        /// </summary>
        public static string GetDefault(ExportFileType exportFileType) => string.Empty;
    }

    /// <summary>
    /// The probe a point-to-point machine measures its parts with.
    /// </summary>
    public class ProbingToolSettings
    {
        public bool Enable { get; set; }

        public string ToolName { get; set; }
    }
}
