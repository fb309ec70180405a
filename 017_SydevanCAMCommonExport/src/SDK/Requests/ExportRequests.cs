namespace Sydevan.CAM.SDK.Entities.Requests
{
    /// <summary>
    /// An export of a project file on this machine.
    /// </summary>
    public abstract class ExportRequest
    {
        public string PathProjectFile { get; set; }

        public override string ToString() => PathProjectFile;
    }

    /// <summary>
    /// CNC post-processing with a machine (.mj) and a production post (.ppj).
    /// </summary>
    public class ExportCncRequest : ExportRequest
    {
        public string PathMachineFile { get; set; }

        public string PathProductionPostFile { get; set; }
    }

    /// <summary>
    /// Saw post-processing with a saw machine (.smj) and its production post (.sppj).
    /// </summary>
    public class ExportSawRequest : ExportRequest
    {
        public string PathMachineFile { get; set; }

        public string PathProductionPostFile { get; set; }
    }

    /// <summary>
    /// Export through a production strategy (.psj).
    /// </summary>
    public class ExportProductionStrategyRequest : ExportRequest
    {
        public string PathProductionStrategy { get; set; }
    }

    /// <summary>
    /// Export for an edge bander (.ebj).
    /// </summary>
    public class ExportEdgebanderRequest : ExportRequest
    {
        public string PathEdgebander { get; set; }
    }
}
