/*
 * Exposes the CI REST endpoints. Each POST action takes a deserialized request object and lets it
 * do the CAD export, import or conversion. It then wraps the outcome in a response object,
 * returned with status 200 on success or 500 with the same body on failure, so clients always get
 * the error text. The static DefaultRegistry is shared by every request and by ConvertCADData, is
 * created lazily on first use, and refuses access without an active key. The GET actions report
 * the assembly version and the licence content, and one of them shuts down the process after
 * disposing the registry.
 */
using Sydevan.CAM.BTLX;
using Sydevan.CAM.Common;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.Common.Entities.Custom;
using Sydevan.CAM.Common.Interfaces;
using Sydevan.CAM.Converter;
using Sydevan.CAM.Expressions.Engines.Devexpress;
using Sydevan.CAM.Expressions.Engines.Javascript;
using Sydevan.CAM.Licensing;
using Sydevan.CAM.OPTIMIZER.STKX;
using Sydevan.CAM.R41;
using Sydevan.CAM.XYZ;
using Sydevan.Common.helper;
using Sydevan.XML;
using CI_RestServer.Entities.Legacy;
using Microsoft.AspNetCore.Mvc;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.AspNetCore.Http;
using System.Security.Cryptography;
using System.Text;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace SelfHost
{
    /// <summary>
    /// The [controller] token drops the Controller suffix, so the routes are CI/ExportSAW,
    /// CI/ImportCAD, CI/killme and so on.
    /// </summary>
    [ApiController]
    [Route("[controller]")]
    public class CIController : ControllerBase
    {
        /// <summary>
        /// A default Registry that will initialize to discover any present keys
        /// </summary>
        public static Registry DefaultRegistry
        {
            // The registry is created with Registry(true) on the first read and then checked with
            // HasActiveKey(10_000) on every read, so callers never receive a registry without an
            // active key. They get an InvalidDataException instead, which the export and licence
            // actions turn into error responses or failure objects.
            get
            {
                if (_defaultRegistry == null)
                    _defaultRegistry = new Registry(true);

                if(!_defaultRegistry.HasActiveKey(10_000))
                    throw new InvalidDataException("No active key is present");

                return _defaultRegistry;
            }

            // Assigning null makes the next read build a fresh Registry(true).
            set => _defaultRegistry = value;

        }

        /// <summary>
        /// A backing variable for the static Registry property <see cref="DefaultRegistry"/>
        /// </summary>
        private static Registry _defaultRegistry { get; set; }

        /// <summary>
        /// Method to export CAD file with Scm Optimizer
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [Route("ExportSAW")]
        [HttpPost]
        [ProducesResponseType(typeof(ResponseObjectOptimizerExport), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        [Consumes("application/json", "application/xml")]
        [Produces("application/json", "application/xml")]
        public ActionResult<ResponseObjectOptimizerExport> GetSawExport([FromBody] ExportSawData data)
        {
            // Both outputs stay null unless Solve assigns them; a null body or an exception leaves
            // success false and yields a 500.
            string resultpath = null, errors = null;
            bool success = false;
            if (data != null)
            {
                try
                {
                    success = data.Solve(out resultpath, out errors);
                }
                catch (Exception e)
                {
                    // The response carries only the outer exception message, while the log line
                    // prefers the inner one when present.
                    errors = e?.Message;
                    var error = $"Error when exporting CAD: {e.InnerException?.Message ?? e.Message}";
                    Log.Error(e, error);
                }
            }
            else
            {
                errors = "Invalid arguments";
                var error = "Invalid arguments when importing CAD";
                Log.Error(error);
            }
            // The response is built on every path so the 500 reply still carries path and errors,
            // e.g. a null body gives success false, path null and errors "Invalid arguments".
            ResponseObjectOptimizerExport result = new()
            {
                success = success,
                path = resultpath,
                errors = errors
            };

            if (success)
            {
                return Ok(result);
            }
            else
            {
                return StatusCode(500, result);
            }
        }

        /// <summary>
        /// Method to export CAD file with the DevExpress criteria engine
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [Route("ExportCAD")]
        [HttpPost]
        [ProducesResponseType(typeof(ResponseObjectOptimizerExport), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        [Consumes("application/json","application/xml")]
        [Produces("application/json", "application/xml")]
        public ActionResult<ResponseObjectOptimizerExport> GetCadExport([FromBody] ExportCADData data)
        {
            string resultpath = null, errors = null;
            bool success = false;
            if (data != null)
            {
                try
                {
                    // This follows the same flow as GetSawExport, with ExportCADData doing the
                    // work; only the request type and log text differ.
                    success = data.Solve(out resultpath, out errors);
                }
                catch (Exception e)
                {
                    errors = e?.Message;
                    var error = $"Error when exporting CAD: {e.InnerException?.Message ?? e.Message}";
                    Log.Error(e, error);
                }
            }
            else
            {
                errors = "Invalid arguments";
                var error = "Invalid arguments when importing CAD";
                Log.Error(error);
            }
            ResponseObjectOptimizerExport result = new()
            {
                success = success,
                path = resultpath,
                errors = errors
            };

            if (success)
            {
                return Ok(result);
            }
            else
            {
                return StatusCode(500, result);
            }
        }

        /// <summary>
        /// Method to export strategy CAD file with the DevExpress criteria engine
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [Route("ExportCADStrategy")]
        [HttpPost]
        [ProducesResponseType(typeof(ResponseObjectOptimizerExport), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        [Consumes("application/json","application/xml")]
        [Produces("application/json", "application/xml")]
        public ActionResult<ResponseObjectOptimizerExport> GetCadExportStrategy([FromBody] ExportCADProductionStrategyData data)
        {
            string errors = null;
            bool success = false;
            if (data != null)
            {
                try
                {
                    // This Solve yields no output path, so the response echoes the request's
                    // pathXML instead, or null when the body was null.
                    success = data.Solve(out errors);
                }
                catch (Exception e)
                {
                    errors = e?.Message;
                    var error = $"Error when exporting strategy CAD: {e.InnerException?.Message ?? e.Message}";
                    Log.Error(e, error);
                }
            }
            else
            {
                errors = "Invalid arguments";
                var error = "Invalid arguments when importing CAD";
                Log.Error(error);
            }
            ResponseObjectOptimizerExport result = new()
            {
                success = success,
                path = data?.pathXML,
                errors = errors
            };

            if (success)
            {
                return Ok(result);
            }
            else
            {
                return StatusCode(500, result);
            }
        }

        /// <summary>
        /// Method to export CAD file with the DevExpress criteria engine
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [Route("ExportCADEdgeBander")]
        [HttpPost]
        [ProducesResponseType(typeof(ResponseObjectOptimizerExport), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        [Consumes("application/json","application/xml")]
        [Produces("application/json", "application/xml")]
        public ActionResult<ResponseObjectOptimizerExport> GetExportCADEdgeBander([FromBody] ExportCADEdgeBanderData data)
        {
            string errors = null;
            bool success = false;
            if (data != null)
            {
                try
                {
                    // This is identical to the strategy export apart from the request type and log
                    // text, and path again echoes pathXML.
                    success = data.Solve(out errors);
                }
                catch (Exception e)
                {
                    errors = e?.Message;
                    var error = $"Error when exporting edgebander CAD: {e.InnerException?.Message ?? e.Message}";
                    Log.Error(e, error);
                }
            }
            else
            {
                errors = "Invalid arguments";
                var error = "Invalid arguments when importing CAD";
                Log.Error(error);
            }
            ResponseObjectOptimizerExport result = new()
            {
                success = success,
                path = data?.pathXML,
                errors = errors
            };

            if (success)
            {
                return Ok(result);
            }
            else
            {
                return StatusCode(500, result);
            }
        }

        /// <summary>
        /// Method to import CAD file
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [Route("ImportCAD")]
        [HttpPost]
        [ProducesResponseType(typeof(ResponseObjectOptimizerImport), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        [Consumes("application/json","application/xml")]
        [Produces("application/json", "application/xml")]
        public ActionResult<ResponseObjectOptimizerImport> ImportCAD([FromBody] ImportCADData data)
        {
            // stkxpath holds the import's output path and stays null unless ImportCAD sets it.
            string stkxpath = null, errors = null;
            bool success = false;
            if (data != null)
            {
                try
                {
                    // ImportCAD reports only the STKX path, so a false return without an exception
                    // produces a 500 whose errors field is null.
                    success = data.ImportCAD(out stkxpath);
                }
                catch (Exception e)
                {
                    errors = e?.Message;
                    var error = $"Error when importing CAD: {e.InnerException?.Message ?? e.Message}";
                    Log.Error(e, error);
                }
            }
            else
            {
                errors = "Invalid arguments";
                var error = "Invalid arguments when importing CAD";
                Log.Error(error);
            }

            ResponseObjectOptimizerImport result = new()
            {
                success = success,
                stkxpath = stkxpath,
                errors = errors
            };

            if (success)
            {
                return Ok(result);
            }
            else
            {
                return StatusCode(500, result);
            }
        }

        /// <summary>
        /// Method to convert CAD files and export with Cam Center
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [Route("ConvertCAD")]
        [HttpPost]
        [ProducesResponseType(typeof(ResponseObjectOptimizerConvert), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        [Consumes("application/json", "application/xml")]
        [Produces("application/json", "application/xml")]
        public ActionResult<ResponseObjectOptimizerConvert> ConvertCAD([FromBody] ConvertCADData data)
        {
            string exportPath = null;
            // Convert replaces this list with its own when a body arrives, so the parsing message
            // below appears only for a null body.
            List<string> errors = new List<string>();
            bool success = false;
            if (data is null)
            {
                errors.Add("Error when parsing body to ConvertCADDAta object");
                Log.Warning("converted CAD was empty");
            }
            else
                success = data.Convert(out exportPath, out errors);

            ResponseObjectOptimizerConvert result = new()
            {
                success = success,
                exportPath = exportPath,
                errors = errors
            };

            if (success)
            {
                return Ok(result);
            }
            else
            {
                return StatusCode(500, result);
            }
        }


        [Route("ImportCADXML")]
        [HttpPost]
        [ProducesResponseType(typeof(ResponseObjectOptimizerExport), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        [Consumes("application/json", "application/xml")]
        [Produces("application/json", "application/xml")]
        public ActionResult<ResponseObjectOptimizerExport> ImportXmlCNC([FromBody] ImportCadXml input)
        {
            string errors = null;
            bool success = false;
            // Unlike the other POST actions, a missing path throws instead of returning a 500
            // response object.
            if(input.pathXML == null)
                throw new ArgumentNullException(nameof(input), "No input was given for import of XML cnc");

            // The CNC programs are read using the template path, a DevExpress expression engine
            // and the shared registry, and reading DefaultRegistry throws if no key is active.
            SydevanOptimizerProject import = ImportWops.ImportCNCPrgs(input.pathXML, input.pathTempl, new DevexpressEngine(), DefaultRegistry, true);
            if (import != null)
            {
                // The project is saved to the same pathXML it was read from, and that path is
                // returned to the client.
                Log.Information($"Saving solution to {input.pathXML}");
                import.Save(input.pathXML);
                success = true;
            }
                

            // errors is never assigned here, so a null import returns 500 with errors null.
            ResponseObjectOptimizerExport result = new()
            {
                success = success,
                path = input.pathXML,
                errors = errors
            };

            if (success)
            {
                return Ok(result);
            }
            else
            {
                return StatusCode(500, result);
            }
        }

        [Route("killme")]
        [HttpGet]
        public string killMe()
        {
            // The background task disposes the registry, waits one second so the returned message
            // can reach the client, and then ends the process with exit code 0.
            _ = Task.Factory.StartNew(() => {
                              DefaultRegistry.Dispose();
                              Thread.Sleep(1000);
                              Environment.Exit(0);
                          });
            return "Shutting down in 1 sec...";
        }

        [Route("GetVersion")]
        [HttpGet]
        public string GetVersion()
        {
            // This reads the version of the assembly that holds this controller.
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        [Route("GetLicense")]
        [Obsolete("Use License controller")]
        [HttpGet]
        public string GetLicense()
        {
            // This throws when no key is active, because DefaultRegistry refuses access.
            return DefaultRegistry?.Alx_Content.GetHtml();
        }

        [Route("GetLicenseInfo")]
        [HttpGet]
        [Obsolete("Use License controller")]
        public object GetLicenseInfo(int? LicenseType)
        {
            // A missing query value yields null rather than a failure object.
            if(LicenseType is null)
                return null;

            try
            {
                // Only values that name a licType member are cast, so a number with no member gets
                // success false and an InvalidCastException in errors. Failures in the registry,
                // including a missing active key, fall to the catch.
                if (Enum.IsDefined(typeof(licType), LicenseType))
                {
                    licType type = (licType)LicenseType;
                    // The empty errors list keeps the same shape as the failure replies, so
                    // clients can always read success, data and errors.
                    return new { success = true, data = DefaultRegistry.Alx_Content.GetSupported(type), errors = new List<Exception>() };
                }
                else
                {
                    return new
                           {
                               success = false, data = new List<string>(),
                               errors = new List<Exception> { new InvalidCastException($"value {LicenseType} is not a valid licenseType") }
                           };
                }
            }
            catch (Exception e)
            {
                // Exceptions are returned in the body here without being logged, unlike in
                // GetExtensions.
                return new { success = false, data = new List<string>(), errors = new List<Exception>{ e}};
            }
        }

        [Route("GetExtensions")]
        [HttpGet]
        [Obsolete("Use License controller")]
        public object GetExtensions()
        {
            try
            {
                // This asks for the supported items of the licType whose value is 0.
                licType type = 0;
                return new { success = true, data = DefaultRegistry.Alx_Content.GetSupported(type), errors = new List<Exception>() };
            }
            catch (Exception e)
            {
                Log.Error(e, $"Error when getting extensions: {e.InnerException?.Message ?? e.Message}");
                return new { success = false, data = new List<string>(), errors = new List<Exception> { e } };
            }
        }

        [Route("SetLicenseInfo")]
        [HttpPost]
        [Obsolete("Use License controller")]
        public object SetLicenseInfo([FromBody] LicenseSettings licenseSettings)
        {
            // A null body yields null rather than a failure object.
            if (licenseSettings is null)
                return null;

            try
            {
                // UpdateLicense decides success; a false return becomes a failure object, and
                // exceptions are returned in errors.
                if (licenseSettings.UpdateLicense())
                    return new {success = true, errors = new List<Exception>()};

                return new
                       {
                           success = false, data = new List<string>(),
                           errors = new List<Exception> { new InvalidCastException($"value {licenseSettings} is not a valid licenseType") }
                       };
            }
            catch (Exception e)
            {
                return new { success = false, data = new List<string>(), errors = new List<Exception> { e } };
            }
        }
        
    }
}
