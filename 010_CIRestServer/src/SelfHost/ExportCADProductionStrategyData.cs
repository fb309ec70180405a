using Sydevan.CAM.Converter;
using Sydevan.CAM.Expressions.Engines.Devexpress;
using System;

namespace SelfHost
{
    /// <summary>
    /// Data to process when the Rst api gets a valid request
    /// </summary>
    public class ExportCADProductionStrategyData
    {
        /// <summary>
        /// The given stored XML file
        /// </summary>
        public string pathXML { get; set; }

        /// <summary>
        /// The production strategy to use
        /// </summary>
        public string pathStrategy { get; set; }

        /// <summary>
        /// Method to export CAD by a production strategy
        /// </summary>
        /// <returns></returns>
        public bool Solve(out string errors)
        {
            try
            {
                var result = Export.ProcessProductionStrategy(pathXML, pathStrategy, new DevexpressEngine(), CIController.DefaultRegistry);
                if (result != null)
                {
                    errors = null;
                    return true;
                }

                errors = "CI strategy post-processing failed";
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
