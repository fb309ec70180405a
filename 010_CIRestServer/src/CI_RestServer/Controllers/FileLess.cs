/*
 * Exposes three multipart upload endpoints that turn uploaded CAM files into one optimizer
 * document or run an export against an uploaded project. ImportBulk detects the format of the
 * uploads and converts them all in one call. When several documents come back, it merges their
 * part lists into the first one before serializing it. ExportBulk and ExportEdgebander both load
 * the project from the single .xml upload and read a machine plus production post, or an
 * edgebander, from the other uploads. They run the export with the current licence registry and
 * hand the result to exported for the reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Sydevan.CAM.OPTIMIZER.STKX;
using Sydevan.CAM.Converter;
using Sydevan.CAM.OPTIMIZER;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.Common;
using Sydevan.Common;
using Sydevan.CAM.Licensing;
using Sydevan.CAM.Expressions.Engines.Devexpress;
using Sydevan.CAM.R41.Entities.R41;
using CI_RestServer.Entities.Legacy;

namespace CI_RestServer.Controllers
{
    [ApiController]
    [Route("[controller]")]
    public class FileLess : Controller
    {
        [Route("ImportBulk")]
        [HttpPost]
        public object ImportMultipart()
        {
            var files = HttpContext.Request.Form.Files?.ToList();
            var optimizers = new List<STKXfile>() { };
            if (files != null)
            {
                // The optional ajson upload is found by its form field name, not its file name,
                // and is taken out of the list so that only the files to convert remain.
                var stkxFile = files?.FirstOrDefault(x => x.Name?.EndsWith("ajson") ?? false);
                if (stkxFile != null)
                {
                    files.Remove(stkxFile);
                }

                var firstFile = files?.FirstOrDefault();
                // The format of the first remaining file decides the format for the whole batch; a
                // null detection result falls back to the enum's default value.
                var fileType = Import.GetFileType(firstFile.FileName, firstFile.OpenReadStream()).GetValueOrDefault();
                if (fileType != ImportFileType.None)
                {
                    // Each upload becomes a (file name, stream) pair, and these go into one
                    // conversion call together with the ajson stream (null when none was sent) and
                    // the format's name.
                    optimizers = files?.Select(x => new Tuple<string, Stream>(x.FileName, x.OpenReadStream()))?.ToList().ConvertBulkFileContent<STKXfile>(stkxFile?.OpenReadStream(), fileType.ToString(), Registry.currentRegistry);
                }
                else
                {
                    throw new Exception("Invalid file type " + firstFile.FileName);
                }
            }

            // With several results, every part list is concatenated onto the first document, a
            // missing list counting as empty, and keys are reassigned from 1 in list order; for
            // example, results with 3 and 2 parts give one list of 5 parts keyed 1 to 5.
            if (optimizers?.Count > 1)
            {
                var mainOptimizer = optimizers?.FirstOrDefault().PartFile;
                mainOptimizer.PartList = optimizers?.Select(x => x?.PartFile?.PartList ?? new Sydevan.XML.SydevanOptimizerProjectPartFilePart[0])
                                                  .SelectMany(i => i).ToArray();
                int counter = 1;
                optimizers?.FirstOrDefault().PartFile.PartList?.ToList().ForEach(x => x.Key = counter++);
            }

            // With no uploads the list stays empty, so nothing is serialized and the returned
            // content is null.
            return Content(optimizers?.FirstOrDefault()?.Serialize());
        }

        [Route("ExportBulk")]
        [HttpPost]
        public object ExportMultipart()
        {
            var files = HttpContext.Request.Form.Files?.ToList();

            // The extension is upper-cased before comparing, so .xml in any letter case is
            // accepted, and the first match is taken as the project.
            var projFile = files.FirstOrDefault(x => ".XML".Equals(Path.GetExtension(x.FileName)?.ToUpper()));
            if (projFile == null)
            {
                throw new Exception("No xml file found in data");
            }
            var project = Sydevan.XML.SydevanOptimizerProject.FromXML(System.Xml.Linq.XDocument.Load(projFile.OpenReadStream()));

            //not supporting production since ppj is updated only with MME logic - not sufficiant
            var strategyFile = files.FirstOrDefault(x => ".psj".Equals(Path.GetExtension(x.FileName)));
            if (strategyFile != null)
            {
                throw new NotImplementedException("Production strategy is not supported at the moment");
            }
            // These extensions are compared exactly as written, without case folding, and the
            // request fails unless both a machine file and a production post file are present.
            var machFile = files.FirstOrDefault(x => ".mj".Equals(Path.GetExtension(x.FileName)));
            var ppFile = files.FirstOrDefault(x => ".ppj".Equals(Path.GetExtension(x.FileName)));

            if (machFile == null || ppFile == null)
            {
                throw new InvalidDataException($"No machine: {machFile == null} or No ppj is given {ppFile == null}");
            }


            var machine = Export.GetTypedMachine<Sydevan.CAM.CommonExport.Entities.Machines.Machine>(new StreamReader(machFile.OpenReadStream()), out bool _);
            var prodPost = Sydevan.CAM.CommonExport.Entities.Component.Load<Sydevan.CAM.CommonExport.Entities.ProductionPosts.ProductionPost>(new StreamReader(ppFile.OpenReadStream()));

            // exported only checks the export output for null; the reply carries the project's
            // file name, not the output itself.
            return exported(Export.ProcessPostProcessing<PartFile>(project, machine, prodPost, new DevexpressEngine(), Registry.currentRegistry), projFile);
        }

        [Route("ExportEdgebander")]
        [HttpPost]
        public object ExportEdgebanderMultipart()
        {
            var files = HttpContext.Request.Form.Files?.ToList();

            var projFile = files.FirstOrDefault(x => ".XML".Equals(Path.GetExtension(x.FileName)?.ToUpper()));
            if (projFile == null)
            {
                throw new Exception("No xml file found in data");
            }

            var project = Sydevan.XML.SydevanOptimizerProject.FromXML(System.Xml.Linq.XDocument.Load(projFile.OpenReadStream()));
            var r41Project = Sydevan.CAM.R41.R41File.Read(project,OriginPosition.BOTTOM_LEFT,false,false);

            // Only an extension written exactly as .EBJ matches, because it is compared without
            // case folding.
            var edbFile = files.FirstOrDefault(x => ".EBJ".Equals(Path.GetExtension(x.FileName)));
            if (edbFile == null)
            {
                throw new InvalidDataException($"No edgebander: {edbFile == null} is given");
            }
            var edgebander = Sydevan.CAM.CommonExport.Entities.EdgeBanders.EdgeBander.Read(new StreamReader(edbFile.OpenReadStream()));

            return exported(Export.ProcessEdgeBander(project, edgebander, new DevexpressEngine(), Registry.currentRegistry), projFile);
        }

        /// <summary>
        /// Answers as the CI export routes do, with the uploaded project's name as the path; an export that gives
        /// nothing is an error.
        /// </summary>
        private object exported(object result, IFormFile projFile)
        {
            if (result == null)
            {
                throw new Exception("Error when solving machine and production post");
            }
            return Ok(new ResponseObjectOptimizerExport { success = true, path = projFile.FileName });
        }
    }
}
