/*
 * Machine keeps all of its configuration in one MachineSettings and answers each capability
 * interface by returning a section of it, so changes made through a getter land in settings. The
 * file name comes from the general section and the export type from the unit section. The label
 * classes below are also used by production posts.
 */
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.CommonExport.Entities.EntitySettings;
using Sydevan.CAM.CommonExport.Entities.Machines.Edge;
using Sydevan.CAM.CommonExport.Entities.Machines.MachSettings;
using Sydevan.CAM.CommonExport.Interfaces;

namespace Sydevan.CAM.CommonExport.Entities.Machines
{
    public partial class Machine : ICncMachine, IMachSupportsVariables, IMachSupportsTools, IMachSupportsCalls, IMachSupportsLabels,
        IMachSupportsEdges, IMachSupportsReporting, IMachSupportsProbing
    {
        public MachineSettings settings { get; set; } = new MachineSettings();

        public override string GetFileExtension() => "mj";

        /// <summary>
        /// Null when settings is null, while the other members need settings to be set.
        /// </summary>
        protected override string GetFileName() => settings?.Name;

        /// <summary>
        /// Parses unitSettings.ExportType ignoring case, so an unrecognised name gives
        /// ExportFileType.None rather than an exception.
        /// </summary>
        public ExportFileType GetExportFileType() => settings.unitSettings.FileType;

        public bool IsNesting() => settings.unitSettings.isNesting;

        public ExportSettings GetExportSettings() => settings.exportSettings;

        public MachineVariables GetVariables() => settings.variables;

        public MachineTools GetTools() => settings.tools;

        public MachineCalls GetCalls() => settings.calls;

        /// <summary>
        /// Typed as ILabelSettings, so LabelMigrator casts it back to LabelSettings before
        /// replacing PartLabelSettings.
        /// </summary>
        public ILabelSettings GetLabelSettings() => settings.labelSettings;

        public CncEdgeStrategies GetEdgeStrategies() => settings.edgeStrategies;

        public Reporting GetReportingSettings() => settings.reporting;

        public ProbingToolSettings ProbingSettings => settings.probing;
    }

    /// <summary>
    /// The labels printed for the parts of a nested sheet.
    /// </summary>
    public class PartLabelSettings : IGeneralLabelSettings
    {
        public bool Enable { get; set; }

        public string LabelTemplate { get; set; }

        public SubPartLabelSettings SubPartLabels { get; set; } = new SubPartLabelSettings();
    }

    /// <summary>
    /// The labels of the sub parts of a part.
    /// </summary>
    public class SubPartLabelSettings : IGeneralLabelSettings
    {
        public bool Enable { get; set; }
    }
}
