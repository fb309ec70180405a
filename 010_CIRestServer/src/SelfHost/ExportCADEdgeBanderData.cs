using Sydevan.CAM.Converter;
using Sydevan.CAM.Expressions.Engines.Devexpress;
using System;

namespace SelfHost
{
    /// <summary>
    /// Data to process when the Rst api gets a valid request
    /// </summary>
    public class ExportCADEdgeBanderData
    {
        /// <summary>
        /// The given stored XML file
        /// </summary>
        public string pathXML { get; set; }

        /// <summary>
        /// The edge bander to use
        /// </summary>
        public string pathEdgeBander { get; set; }

        /// <summary>
        /// Method to export CAD for an edge bander
        /// </summary>
        /// <returns></returns>
        public bool Solve(out string errors)
        {
            try
            {
                var result = Export.ProcessEdgeBander(pathXML, pathEdgeBander, new DevexpressEngine(), CIController.DefaultRegistry);
                if (result != null)
                {
                    errors = null;
                    return true;
                }

                errors = "CI edgebander post-processing failed";
                return false;
            }
            catch (Exception e)
            {
                errors = e.Message;
                return false;
            }
        }
    }
}
