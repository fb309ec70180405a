using Sydevan.CAM.Common;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.Converter;
using Sydevan.CAM.Expressions.Engines.Devexpress;
using Sydevan.CAM.OPTIMIZER.STKX;
using System;
using System.IO;
using System.Linq;
using Serilog;

namespace SelfHost
{
    /// <summary>
    /// method to deserialize the import cad incoming request
    /// </summary>
    public class ImportCADData
    {
        /// <summary>
        /// The given stored BTLX file
        /// </summary>
        public string pathXML { get; set; }

        /// <summary>
        /// The template machine to use
        /// </summary>
        public string pathTempl { get; set; }

        /// <summary>
        /// Folder where the given STKX file will reside
        /// </summary>
        public string destFolder { get; set; }

        /// <summary>
        /// Method to import CAD
        /// </summary>
        /// <returns></returns>
        public bool ImportCAD(out string stkxpath)
        {
            try
            {

                // If the file type cannot be detected, the enum's default value is used rather
                // than failing here.
                ImportFileType type = Import.GetFileTypeFromFile(pathXML).GetValueOrDefault();
                var result =
                    Import.ConvertToPartFile<STKXfile>(pathXML, new DevexpressEngine(), pathTempl, type.ToString(), CIController.DefaultRegistry, true, null);

                if (result != null)
                {
                    Log.Debug($"imported CAD");
                    // Only the first converted file is saved. An empty result gives null here, and
                    // the resulting exception is caught below, so the call returns false.
                    var stkx = result.FirstOrDefault();
                    // The file name comes from the converted file, not from pathXML. destFolder
                    // must already exist for Save to succeed.
                    stkxpath = Path.Combine(destFolder, stkx.FileName);
                    stkx.Save(stkxpath);
                    return true;
                }

                Log.Warning("imported CAD was empty");
                stkxpath = null;
                return false;
            }
            catch(Exception e)
            {
                // The exception is only logged, never returned, so the caller gets false with no
                // error text.
                stkxpath = null;
                var error = "Failed to import CAD";
                Log.Error(e, error);
                return false;
            }
        }
    }
}
