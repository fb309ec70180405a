/*
 * Declares the CAM jobs a host can ask for. These are importing an external file or a project's
 * programs, and exporting a project for a CNC machine, by production strategy, for an edge bander
 * or for a saw. Each export result is typed by its request, so it carries back the request it
 * answers.
 */
using Sydevan.CAM.SDK.Entities.Requests;
using Sydevan.CAM.SDK.Entities.Result.Export;
using Sydevan.CAM.SDK.Entities.Result.Import;

namespace Sydevan.CAM.SDK.Entities.Interfaces
{
    /// <summary>
    /// The CAM jobs that a host hands requests to; one instance may serve concurrent requests.
    /// </summary>
    public interface ICamProcessor
    {
        ImportResultOverview ImportExternalFile(ImportByFileRequest request);

        ImportByProjectResultOverview ImportByProject(ImportByProjectRequest request);

        ExportResultOverview<ExportCncRequest> ExportProjectForCNC(ExportCncRequest request);

        ExportResultOverview<ExportProductionStrategyRequest> ExportProjectByStrategy(ExportProductionStrategyRequest request);

        ExportResultOverview<ExportEdgebanderRequest> ExportProjectForEdgebander(ExportEdgebanderRequest request);

        ExportResultOverview<ExportSawRequest> ExportProjectForSaw(ExportSawRequest request);
    }
}
