// Stand-in for the CAM processor (Sydevan.CAM.SDK.CamProcessor): hands each request to the converter stand-ins with the
// process's licence registry, and reports what they made.
using System.IO;
using System.Linq;
using Sydevan.ASF.Manufacturing;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.Converter;
using Sydevan.CAM.Expressions.Engines.Devexpress;
using Sydevan.CAM.Licensing;
using Sydevan.CAM.OPTIMIZER.STKX;
using Sydevan.CAM.R41.Entities.R41;
using Sydevan.CAM.SDK.Entities.Interfaces;
using Sydevan.CAM.SDK.Entities.Requests;
using Sydevan.CAM.SDK.Entities.Result.Export;
using Sydevan.CAM.SDK.Entities.Result.Import;
using Sydevan.XML;

namespace Sydevan.CAM.SDK
{
    public class CamProcessor : ICamProcessor
    {
        public ImportResultOverview ImportExternalFile(ImportByFileRequest request)
        {
            ImportFileType type = Import.GetFileTypeFromFile(request.PathExternalFile).GetValueOrDefault();
            var result = new ImportResultOverview { PathExternalFile = request.PathExternalFile };
            foreach (var stkx in Import.ConvertToPartFile<STKXfile>(request.PathExternalFile, new DevexpressEngine(), request.PathTemplateFile, type.ToString(), Registry.currentRegistry, true, null))
            {
                string path = Path.Combine(request.DestinationDirectory, stkx.FileName);
                stkx.Save(path);
                result.CreatedFiles.Add(path);
                result.PartCount += stkx.PartFile.PartList?.Length ?? 0;
            }
            return result;
        }

        public ImportByProjectResultOverview ImportByProject(ImportByProjectRequest request)
        {
            var project = ImportWops.ImportCNCPrgs(request.PathProjectFile, request.PathTemplateFile, new DevexpressEngine(), Registry.currentRegistry, true);
            project.Save(request.PathProjectFile);
            return new ImportByProjectResultOverview
            {
                PathProjectFile = request.PathProjectFile,
                Parts = project.PartCollection?.SelectMany(x => x?.PartList ?? new SydevanOptimizerProjectPartFilePart[0]).Select(x => x.Key).ToList()
            };
        }

        public ExportResultOverview<ExportCncRequest> ExportProjectForCNC(ExportCncRequest request)
        {
            var result = Export.ProcessPostProcessing<PartFile>(request.PathProjectFile, request.PathMachineFile, request.PathProductionPostFile, new DevexpressEngine(), Registry.currentRegistry);
            return new ExportResultOverview<ExportCncRequest> { Request = request, Success = result != null };
        }

        public ExportResultOverview<ExportSawRequest> ExportProjectForSaw(ExportSawRequest request)
        {
            var result = Export.ProcessPostProcessing<Project>(request.PathProjectFile, request.PathMachineFile, request.PathProductionPostFile, new DevexpressEngine(), Registry.currentRegistry);
            return new ExportResultOverview<ExportSawRequest> { Request = request, Success = result != null };
        }

        public ExportResultOverview<ExportProductionStrategyRequest> ExportProjectByStrategy(ExportProductionStrategyRequest request)
        {
            var result = Export.ProcessProductionStrategy(request.PathProjectFile, request.PathProductionStrategy, new DevexpressEngine(), Registry.currentRegistry);
            return new ExportResultOverview<ExportProductionStrategyRequest> { Request = request, Success = result != null };
        }

        public ExportResultOverview<ExportEdgebanderRequest> ExportProjectForEdgebander(ExportEdgebanderRequest request)
        {
            var result = Export.ProcessEdgeBander(request.PathProjectFile, request.PathEdgebander, new DevexpressEngine(), Registry.currentRegistry);
            return new ExportResultOverview<ExportEdgebanderRequest> { Request = request, Success = result != null };
        }
    }
}
