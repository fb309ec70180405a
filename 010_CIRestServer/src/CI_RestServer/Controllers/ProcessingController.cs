using Sydevan.CAM.Licensing;
using Sydevan.CAM.SDK.Entities.Interfaces;
using Sydevan.CAM.SDK.Entities.Requests;
using Sydevan.CAM.SDK.Entities.Result.Export;
using Sydevan.CAM.SDK.Entities.Result.Import;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CI_RestServer.Controllers
{
    ///<summary>
    /// Controller for CAM processing operations including import and export.
    ///</summary>
    [Route("api/[controller]")]
    [ApiController]
    [Produces("application/json")]
    [Consumes("application/json")]
    [Tags("Processing")]
    public class ProcessingController : ControllerBase
    {
        /// <summary>
        /// Supplied by dependency injection and used by every endpoint, so ICamProcessor must be
        /// registered or controller activation fails.
        /// </summary>
        private readonly ICamProcessor processor;

        public ProcessingController(ICamProcessor camProcessor)
        {
            processor = camProcessor;
        }

        /// <summary>
        /// Import an external file into the CAM system.
        /// </summary>
        /// <param name="data">Request containing the external file path to be imported.</param>
        /// <returns>Details about the imported file.</returns>
        [HttpPost("import/file")]
        [ProducesResponseType(typeof(ImportResultOverview), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(500)]
        [DisplayName("Import External File")]
        [Tags("Import Operations")]
        [Description("Imports an external file into the CAM system")]
        public ActionResult<ImportResultOverview> ImportExternalFile([FromBody, Required] ImportByFileRequest data)
        {
            // [ApiController] already answers an invalid model with 400 before the action runs, so
            // this check only takes effect when that automatic response is suppressed. A missing
            // body fails [Required] and is rejected the same way.
            if (!ModelState.IsValid)
                return BadRequest(ModelState);

            // The returned value converts implicitly to ActionResult and is sent as 200.
            // Exceptions thrown by the processor are not caught here, so they leave the action
            // unhandled and the pipeline answers 500.
            return processor.ImportExternalFile(data);
        }

        /// <summary>
        /// Import data based on project information.
        /// </summary>
        /// <param name="data">Request containing the project path to be imported.</param>
        /// <returns>Details about the imported project including parts and label mappings.</returns>
        [HttpPost("import/project")]
        [ProducesResponseType(typeof(ImportByProjectResultOverview), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(500)]
        [DisplayName("Import By Project")]
        [Tags("Import Operations")]
        [Description("Imports data using project information")]
        public ActionResult<ImportByProjectResultOverview> ImportByProject([FromBody, Required] ImportByProjectRequest data)
        {
            // This is the same model-state guard as in ImportExternalFile, and it only matters
            // when the automatic 400 response is off.
            if (!ModelState.IsValid)
                return BadRequest(ModelState);

            return processor.ImportByProject(data);
        }

        /// <summary>
        /// Export a project for CNC (Computer Numerical Control) machining.
        /// </summary>
        /// <param name="data">Request containing the path for CNC output.</param>
        /// <returns>Details about the exported CNC files.</returns>
        [HttpPost("export/cnc")]
        [ProducesResponseType(typeof(ExportResultOverview<ExportCncRequest>), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(500)]
        [DisplayName("Export for CNC")]
        [Tags("Export Operations")]
        [Description("Exports a project for CNC (Computer Numerical Control) machining")]
        public ActionResult<ExportResultOverview<ExportCncRequest>> ExportProjectForCNC([FromBody, Required] ExportCncRequest data)
        {
            // Every export endpoint repeats this guard, so keep them aligned when validation
            // behaviour changes.
            if (!ModelState.IsValid)
                return BadRequest(ModelState);

            // The generic argument ties the result type to the request type, so each export route
            // documents its own response shape in the API description.
            return processor.ExportProjectForCNC(data);
        }

        /// <summary>
        /// Export a project using a specific strategy file.
        /// </summary>
        /// <param name="data">Request containing the path for strategy-based output.</param>
        /// <returns>Details about the exported files using the specified strategy.</returns>
        [HttpPost("export/strategy")]
        [ProducesResponseType(typeof(ExportResultOverview<ExportProductionStrategyRequest>), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(500)]
        [DisplayName("Export By Strategy")]
        [Tags("Export Operations")]
        [Description("Exports a project using a specific strategy file")]
        public ActionResult<ExportResultOverview<ExportProductionStrategyRequest>> ExportByStrategyFile([FromBody, Required] ExportProductionStrategyRequest data)
        {
            if (!ModelState.IsValid)
                return BadRequest(ModelState);

            return processor.ExportProjectByStrategy(data);
        }

        /// <summary>
        /// Export a project for an edgebander machine.
        /// </summary>
        /// <param name="data">Request containing the path for edgebander output.</param>
        /// <returns>Details about the exported files for edgebanding.</returns>
        [HttpPost("export/edgebander")]
        [ProducesResponseType(typeof(ExportResultOverview<ExportEdgebanderRequest>), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(500)]
        [DisplayName("Export for Edgebander")]
        [Tags("Export Operations")]
        [Description("Exports a project for an edgebander machine (applies edge banding to panels)")]
        public ActionResult<ExportResultOverview<ExportEdgebanderRequest>> ExportProjectForEdgebander([FromBody, Required] ExportEdgebanderRequest data)
        {
            if (!ModelState.IsValid)
                return BadRequest(ModelState);

            return processor.ExportProjectForEdgebander(data);
        }
        /// <summary>
        /// Export a project for a panel saw machine.
        /// </summary>
        /// <param name="data">Request containing the path and machine path for saw output.</param>
        /// <returns>Details about the exported files for panel sawing.</returns>
        [HttpPost("export/saw")]
        [ProducesResponseType(typeof(ExportResultOverview<ExportSawRequest>), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(500)]
        [DisplayName("Export for Saw")]
        [Tags("Export Operations")]
        [Description("Exports a project for a panel saw machine")]
        public ActionResult<ExportResultOverview<ExportSawRequest>> ExportProjectForSaw([FromBody, Required] ExportSawRequest data)
        {
            if (!ModelState.IsValid)
                return BadRequest(ModelState);

            return processor.ExportProjectForSaw(data);
        }
    }
}
