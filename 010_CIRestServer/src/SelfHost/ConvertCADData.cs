/*
 * Converts a BTLX file named by pathXML into an XYZ file in destFolder for the ConvertCAD
 * endpoint. It first checks that the destination's parent directory exists, that a path was given,
 * that the requested type is XYZ, and that the shared CIController registry licenses BTLX export.
 * The outcome comes back through out parameters: the written path on success, or a list of error
 * lines that always ends with the three request diagnostics on failure. Loader failures are logged
 * in detail and rethrown, while every other exception becomes an error line.
 */
using Sydevan.CAM.Common;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.BTLX;
using Sydevan.CAM.Licensing;
using Sydevan.CAM.XYZ;
using System.Collections.Generic;
using System.IO;
using Serilog;

namespace SelfHost
{
    /// <summary>
    /// Object to deserialize the convert cad incoming request
    /// </summary>
    public class ConvertCADData : ImportCADData
    {
        /// <summary>
        /// The type to export to
        /// </summary>
        public ExportType ExportType { get; set; }

        /// <summary>
        /// Method to convert CNC programs
        /// </summary>
        /// <param name="exportPath"></param>
        /// <param name="errors"></param>
        /// <returns></returns>
        public bool Convert(out string exportPath, out List<string> errors)
        {
            errors = new List<string>();
            // Only the parent of destFolder is tested, not destFolder itself, and any failed
            // condition skips straight to the diagnostic lines below without a more specific
            // message.
            if (Directory.Exists(Path.GetDirectoryName(destFolder)) && !string.IsNullOrEmpty(pathXML)
                                                                    && ExportType == ExportType.XYZ)
            {
                try
                {
                    Log.Information("Setting the language to en-GB");
                    CommonHelper.SetCulture();

                    // DefaultRegistry throws when no active key is present, so a missing key lands
                    // in the general catch as an error line rather than as a false licence result.
                    if(!(CIController.DefaultRegistry?.isAllowed("BTLX", licType.exporter) ?? false))
                        throw new System.Exception($"You do not have the license to do this action converting {pathXML} to {ExportType}");

                    XyzFile xyzFile = Sydevan.CAM.Converter.Conversion.ConvertAToB<BtlxFile, XyzFile>(pathXML);
                    if (xyzFile != null)
                    {
                        // The output keeps the input's base name inside destFolder, e.g. pathXML
                        // C:\in\beam.btlx with destFolder D:\out gives D:\out\beam.xyz.
                        exportPath = Path.Combine(destFolder, Path.GetFileNameWithoutExtension(pathXML) + ".xyz");
                        xyzFile.Export(exportPath);
                        return true;
                    }
                    else
                    {
                        errors.Add("Failed casting given " + Path.GetFileName(pathXML) + " to XYZ");
                    }
                }
                catch (System.Reflection.ReflectionTypeLoadException e1)
                {
                    Log.Error(e1, "Exception was a ReflectionTypeLoadException with exceptions");
                    foreach (var ex in e1.LoaderExceptions)
                        Log.Error(ex, "loader exceptions:");
                    throw;
                }
                catch(System.Exception e)
                {
                    errors.Add($"Failed to convert the file with error { e.InnerException?.Message ?? e.Message }");
                    Log.Error(e, "Failed when using convert endpoint");
                }
            }
            exportPath = null;
            errors.Add($"Directory exist: {Directory.Exists(Path.GetDirectoryName(destFolder))}");
            errors.Add("File give is: " + pathXML);
            errors.Add($"Export type given is: {ExportType}");

            return false;
        }

        
    }
}
