using System.Collections.ObjectModel;
using System.IO;
using System.Text.Json;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.Utilities.IO;

namespace Sydevan.CAM.Converter.ExportEntities
{
    /// <summary>
    /// A production strategy (.psj): the steps (CNC, saw, edge bander, TrueShape) a project is exported through.
    /// </summary>
    public class ProductionStrategy
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { WriteIndented = true, PropertyNameCaseInsensitive = true };

        public string Name { get; set; }

        public string pathImage { get; set; }

        /// <summary>
        /// Whether the strategy works on optimizer XML projects or on ASF projects.
        /// </summary>
        public SydevanFileType InternalType { get; set; }

        public ProductionSteps steps { get; set; } = new ProductionSteps();

        public static ProductionStrategy Read(string path)
        {
            return JsonSerializer.Deserialize<ProductionStrategy>(File.ReadAllText(path), options);
        }

        public bool Save(string path)
        {
            File.WriteAllText(path, JsonSerializer.Serialize(this, options));
            return true;
        }
    }

    public class ProductionSteps : ObservableCollection<ProductionStep>
    {
    }

    /// <summary>
    /// A step of a production strategy; stored with the name of its class.
    /// </summary>
    [System.Text.Json.Serialization.JsonConverter(typeof(PolymorphicSystemJsonConverter<ProductionStep>))]
    public abstract class ProductionStep : ITypeDiscriminator
    {
        public string Type => GetType().Name;

        public string Name { get; set; }

        public bool Enable { get; set; } = true;

        /// <summary>
        /// Makes the step's relative file paths absolute against the folder of the strategy file.
        /// </summary>
        public void CheckRelativePath(string strategyFile)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(strategyFile));
            ResolvePaths(path => string.IsNullOrEmpty(path) || Path.IsPathRooted(path) ? path : Path.GetFullPath(Path.Combine(folder, path)));
        }

        protected abstract void ResolvePaths(System.Func<string, string> resolve);
    }

    /// <summary>
    /// A step through a CNC machine and its production post.
    /// </summary>
    public class ProductionStepCNC : ProductionStep
    {
        public string PathMachine { get; set; }

        public string PathProductionPost { get; set; }

        protected override void ResolvePaths(System.Func<string, string> resolve)
        {
            PathMachine = resolve(PathMachine);
            PathProductionPost = resolve(PathProductionPost);
        }
    }

    /// <summary>
    /// A step through a TrueShape machine and its production post.
    /// </summary>
    public class ProductionStepTS : ProductionStepCNC
    {
    }

    /// <summary>
    /// A step through a saw machine and its production post.
    /// </summary>
    public class ProductionStepSaw : ProductionStepCNC
    {
    }

    /// <summary>
    /// A step through an edge bander.
    /// </summary>
    public class ProductionStepEdgeBander : ProductionStep
    {
        public string PathEdgeBander { get; set; }

        protected override void ResolvePaths(System.Func<string, string> resolve)
        {
            PathEdgeBander = resolve(PathEdgeBander);
        }
    }
}
