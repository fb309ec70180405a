/*
 * Implements ILiquidSolvable by carrying export settings (path, input, nesting flag, export file
 * and header) and by naming, through ToRegister, the export and optimizer result types it exposes.
 */
using Sydevan.CAM.Common.Entities.InputOpti;
using Sydevan.CAM.Common.Interfaces;
using Sydevan.XML;
using System;
using System.Collections.Generic;
using System.IO;

namespace UI.Expressions
{
    /// <summary>
    /// Support class to register the Cnc Export Result Objects
    /// </summary>
    public class ExportResultCncMock : ILiquidSolvable
    {
        public string Path { get; set; }
        public object input { get; set; }
        public bool IsNesting { get; set; }
        public IExportFile Export { get; set; }
        public string Header { get; set; }

        /// <summary>
        /// Builds a new list on each call with fourteen types. These are the CNC export result
        /// closed over Part and Draw, the plain and edge export results, two optimizer result types
        /// and nine optimizer project types.
        /// </summary>
        public List<Type> ToRegister()
        {
            return new List<Type>()
            {
                typeof(Sydevan.CAM.ExportLogic.Entities.ExportResultCNC<Sydevan.CAM.R41.Entities.R41.Part, Sydevan.CAM.R41.Entities.Operations.Draw>),
                typeof(Sydevan.CAM.ExportLogic.Entities.ExportResult),
                typeof(Sydevan.CAM.ExportLogic.Entities.ExportResultEdge),
                typeof(ResultOptimizerLayout),
                typeof(ResultOptimizerPart),
                typeof(SydevanOptimizerProjectResultPart),
                typeof(SydevanOptimizerProjectResultLayoutStrip),
                typeof(SydevanOptimizerProjectResultPartFileProperties),
                typeof(SydevanOptimizerProjectResultLayoutLayPart),
                typeof(SydevanOptimizerProjectResultEdge),
                typeof(SydevanOptimizerProjectResultSheet),
                typeof(SydevanOptimizerProjectResultLayout),
                typeof(SydevanOptimizerProject),
                typeof(SydevanOptimizerProjectResultSheetFileProperties)
            };
        }
    }
}
