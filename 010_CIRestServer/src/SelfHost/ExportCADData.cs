using Sydevan.CAM.Common;
using Sydevan.CAM.Converter;
using Sydevan.CAM.Expressions.Engines.Devexpress;
using Sydevan.CAM.R41.Entities.R41;
using System;

namespace SelfHost
{
    /// <summary>
    /// Data to process when the Rst api gets a valid request
    /// </summary>
    public class ExportCADData
    {
        /// <summary>
        /// The given stored XML file
        /// </summary>
        public string pathXML { get; set; }

        /// <summary>
        /// The template machine to use
        /// </summary>       
        public string templMach { get; set; }

        /// <summary>
        /// The template postProcessor to use
        /// </summary>
        public string templPP { get; set; }

        /// <summary>
        /// Method to export CAD
        /// </summary>
        /// <returns></returns>
        public bool Solve(out string resultpath, out string errors)
        {
            // Every exception becomes the errors text, so the caller's own catch is rarely
            // reached.
            try
            {
                // A null result counts as failure. On success the input path itself is reported as
                // the result path.
                var result = Export.ProcessPostProcessing<PartFile>(pathXML, templMach, templPP, new DevexpressEngine(), CIController.DefaultRegistry);
                if (result != null)
                {
                    resultpath = pathXML;
                    errors = null;
                    return true;
                }

                resultpath = null;
                errors = "CI post-processing failed";
                return false;
            }
            catch (Exception e)
            {
                resultpath = null;
                errors = e.Message;
                return false;
            }
        }
    }
}
