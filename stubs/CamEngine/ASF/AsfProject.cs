// Stand-in for the saw optimizer's project format (Sydevan.ASF, .ASFJ files), its reader, the converter from the
// optimizer's XML project (Sydevan.Creator) and the mapper to the manufacturing project (Sydevan.ASF.Mapper): only the
// settings and the parts by material are carried; the optimizer's layouts are not known here.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Sydevan.ASF.Common;
using Sydevan.ASF.Manufacturing;
using Sydevan.XML;

namespace Sydevan.ASF
{
    public class Project
    {
        public ProjectSettings Settings { get; set; } = new ProjectSettings();

        public List<ProjectPart> Parts { get; set; } = new List<ProjectPart>();

        /// <summary>
        /// Reads the project from its JSON file.
        /// </summary>
        public static Project FromJsonFile(string path, ASFDataType dataType)
        {
            return JsonSerializer.Deserialize<Project>(File.ReadAllText(path), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }
    }

    public class ProjectPart
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Material { get; set; }
    }
}

namespace Sydevan.ASF.Common
{
    /// <summary>
    /// What an ASF file holds.
    /// </summary>
    public enum ASFDataType
    {
        Project
    }
}

namespace Sydevan.Creator
{
    public static class GeneralFactory
    {
        /// <summary>
        /// The ASF project of an optimizer XML project: its parts, by key. The two flags are the converter's options;
        /// with no layouts to convert they change nothing here.
        /// </summary>
        public static Sydevan.ASF.Project XMLToASF(SydevanOptimizerProject project, bool option1, bool option2)
        {
            return new Sydevan.ASF.Project
            {
                Parts = (project?.PartCollection ?? new SydevanOptimizerProjectPartFile[0])
                    .SelectMany(x => x.PartList ?? new SydevanOptimizerProjectPartFilePart[0])
                    .Select(x => new Sydevan.ASF.ProjectPart { Id = x.Key, Name = x.Key.ToString(), Material = string.Empty })
                    .ToList()
            };
        }
    }
}

namespace Sydevan.ASF.Mapper
{
    public static class MapperASFToASFMANU
    {
        /// <summary>
        /// The manufacturing project of an ASF project: its settings, and its parts grouped by material.
        /// </summary>
        public static Manufacturing.Project Map(Sydevan.ASF.Project project)
        {
            var result = new Manufacturing.Project { Settings = project.Settings };
            foreach (var material in project.Parts.GroupBy(x => x.Material ?? string.Empty))
            {
                result.Materials.Sheet[material.Key] = new Material { Parts = material.Select(x => new Part { Id = x.Id, Name = x.Name }).ToList() };
                result.Keys.AddRange(material.Select(x => x.Id));
            }
            return result;
        }
    }
}
