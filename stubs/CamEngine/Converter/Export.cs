// Stand-in for the post-processors and converters (Sydevan.CAM.Converter.Export, Conversion, ImportWops). They read the
// files they are given, or take them as loaded, and hand back what they read; no CNC or saw program is written.
using System;
using System.IO;
using System.Text.Json;
using System.Xml.Linq;
using Sydevan.ASF.Manufacturing;
using Sydevan.CAM.Common.Interfaces;
using Sydevan.CAM.CommonExport.Entities;
using Sydevan.CAM.CommonExport.Entities.EdgeBanders;
using Sydevan.CAM.CommonExport.Entities.Machines;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts;
using Sydevan.CAM.Licensing;
using Sydevan.CAM.R41;
using Sydevan.CAM.R41.Entities.R41;
using Sydevan.Common;
using Sydevan.XML;

namespace Sydevan.CAM.Converter
{
    public static partial class Export
    {
        /// <summary>
        /// Reads the project, the machine and the production post, and gives the project as a T (an R41 PartFile or a
        /// saw Project).
        /// </summary>
        public static T ProcessPostProcessing<T>(string pathProject, string pathMachine, string pathPost, IExpressionEvaluator engine, Registry registry) where T : class
        {
            var project = SydevanOptimizerProject.FromXML(XDocument.Load(pathProject));
            using (var machine = new StreamReader(pathMachine))
            using (var post = new StreamReader(pathPost))
                return ProcessPostProcessing<T>(project, Component.Load<Machine>(machine), Component.Load<ProductionPost>(post), engine, registry);
        }

        /// <summary>
        /// The same, with the project, the machine and the production post as they were loaded.
        /// </summary>
        public static T ProcessPostProcessing<T>(SydevanOptimizerProject project, Machine machine, ProductionPost post, IExpressionEvaluator engine, Registry registry) where T : class
        {
            var partFile = R41File.Read(project, OriginPosition.BOTTOM_LEFT, false, false);
            if (typeof(T) == typeof(PartFile))
                return partFile as T;
            if (typeof(T) == typeof(Project))
                return new Project { Keys = partFile.Keys } as T;
            throw new NotSupportedException($"No post-processing to {typeof(T).Name}");
        }

        /// <summary>
        /// Reads the project and the production strategy (JSON), and gives the project back.
        /// </summary>
        public static SydevanOptimizerProject ProcessProductionStrategy(string pathProject, string pathStrategy, IExpressionEvaluator engine, Registry registry)
        {
            var project = SydevanOptimizerProject.FromXML(XDocument.Load(pathProject));
            using (JsonDocument.Parse(File.ReadAllText(pathStrategy)))
                return project;
        }

        /// <summary>
        /// Reads the project and the edge bander, and gives the project back.
        /// </summary>
        public static SydevanOptimizerProject ProcessEdgeBander(string pathProject, string pathEdgeBander, IExpressionEvaluator engine, Registry registry)
        {
            var project = SydevanOptimizerProject.FromXML(XDocument.Load(pathProject));
            using (var reader = new StreamReader(pathEdgeBander))
                return ProcessEdgeBander(project, EdgeBander.Read(reader), engine, registry);
        }

        /// <summary>
        /// The same, with the project and the edge bander as they were loaded.
        /// </summary>
        public static SydevanOptimizerProject ProcessEdgeBander(SydevanOptimizerProject project, EdgeBander edgeBander, IExpressionEvaluator engine, Registry registry)
        {
            return project;
        }

        public static T GetTypedMachine<T>(StreamReader reader, out bool converted) where T : Component
        {
            converted = false;
            return Component.Load<T>(reader);
        }
    }

    public static class Conversion
    {
        public static B ConvertAToB<A, B>(string path) where A : PartLineFile, new() where B : PartLineFile, new()
        {
            var source = new A();
            source.Read(path);
            return new B { Parts = source.Parts };
        }
    }

    public static class ImportWops
    {
        /// <summary>
        /// Gives the project as it is read; no CNC program is found for its parts.
        /// </summary>
        public static SydevanOptimizerProject ImportCNCPrgs(string pathProject, string pathTemplate, IExpressionEvaluator engine, Registry registry, bool overwrite)
        {
            return SydevanOptimizerProject.FromXML(XDocument.Load(pathProject));
        }
    }
}
