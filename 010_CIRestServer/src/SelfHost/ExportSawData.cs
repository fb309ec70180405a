using Sydevan.ASF.Manufacturing;
using Sydevan.CAM.Common;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.Common.Entities.Custom;
using Sydevan.CAM.Converter;
using Sydevan.CAM.Expressions.Engines.Javascript;
using Sydevan.Common.helper;
using System;
using System.Collections.Generic;
using System.Linq;
using Serilog;

namespace SelfHost
{
    /// <summary>
    /// Request body for the saw export, with optional per-request overrides of the configured
    /// JavaScript constants.
    /// </summary>
    public class ExportSawData
    {
        /// <summary>
        /// The given stored XML file
        /// </summary>
        public string pathXML { get; set; }

        /// <summary>
        /// The template machine to use
        /// </summary>       
        public string pathMach { get; set; }

        /// <summary>
        /// The template postProcessor to use
        /// </summary>
        public string pathPP { get; set; }

        /// <summary>
        /// May be null or empty. Each name must already exist in the configured constant values.
        /// </summary>
        public List<JavaScriptConstantData> constants { get; set; }

        /// <summary>
        /// Method to export CAD
        /// </summary>
        /// <returns></returns>
        public bool Solve(out string resultPath, out string errors)
        {
            try
            {
                //copy, we don't want to update constant values for all jobs we just want to this one to have a specific value
                List<JavaScriptConstant> values = CustomSettings.Settings.ConstantValues.CloneCollection().ToList();
                // Using "is true" also treats a null list as having no overrides.
                if (constants?.Any() is true)
                {
                    Log.Debug($"Received {constants.Count} constants: {string.Join(Environment.NewLine, constants)}");

                    foreach (var constant in constants)
                    {
                        // Names are matched case-sensitively, and configured entries without a
                        // name are skipped. An unknown name throws, and the catch below returns
                        // its message. Because the overrides went into the copy, they leave no
                        // trace. When a name repeats, the last value wins.
                        var js = values.FirstOrDefault(js => js.Name?.Equals(constant.Name) ?? false)
                                 ?? throw new ArgumentNullException($"Only constants defined in CAM CENTER are supported, which {constant.Name} was not");
                            js.Value = constant.Value;
                        
                    }
                }

                // The engine is built after the overrides so it sees the per-request values.
                var engine = new JavascriptEngine().AddConstants(values);

                var result = Sydevan.CAM.Converter.Export.ProcessPostProcessing<Project>(pathXML, pathMach, pathPP, engine, CIController.DefaultRegistry);
                if (result != null)
                {
                    // The input path is reported as the result path.
                    resultPath = pathXML;
                    errors = null;
                    return true;
                }

                resultPath = null;
                errors = "CI Saw post-processing failed";
                return false;
            }
            catch (Exception e)
            {
                resultPath = null;
                errors = e.Message;
                return false;
            }
        }

    }
}
