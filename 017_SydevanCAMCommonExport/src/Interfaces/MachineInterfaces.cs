using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.CommonExport.Entities.Machines;
using Sydevan.CAM.CommonExport.Entities.Machines.Edge;
using Sydevan.CAM.CommonExport.Entities.Machines.MachSettings;

namespace Sydevan.CAM.CommonExport.Interfaces
{
    /// <summary>
    /// A CNC machine template: what it exports to and whether it nests.
    /// </summary>
    public interface ICncMachine
    {
        ExportFileType GetExportFileType();

        bool IsNesting();
    }

    public interface IUnitSettings
    {
        ExportFileType FileType { get; }
    }

    public interface IMachSupportsVariables
    {
        MachineVariables GetVariables();
    }

    public interface IMachSupportsTools
    {
        MachineTools GetTools();
    }

    public interface IMachSupportsCalls
    {
        MachineCalls GetCalls();
    }

    public interface IMachSupportsLabels
    {
        ILabelSettings GetLabelSettings();
    }

    public interface IMachSupportsEdges
    {
        CncEdgeStrategies GetEdgeStrategies();
    }

    public interface IMachSupportsReporting
    {
        Reporting GetReportingSettings();
    }

    public interface IMachSupportsProbing
    {
        ProbingToolSettings ProbingSettings { get; }
    }

    public interface IMachSupportsFormatSpecific
    {
        object GetFormatSpecificSettings();
    }

    /// <summary>
    /// The label settings of a machine; the part labels are the ones a production post used to hold.
    /// </summary>
    public interface ILabelSettings
    {
        PartLabelSettings GetPartLabelSettings();
    }

    /// <summary>
    /// Label settings that can be switched on and off.
    /// </summary>
    public interface IGeneralLabelSettings
    {
        bool Enable { get; set; }
    }
}
