// Stand-in for the import converters' templates (Sydevan.CAM.ConvertDXF, ConvertHOP, ConvertMPR, ConvertCIX, ConvertXXL):
// each keeps the rules, variables and custom classes of an import template (017's Template), but knows none of its
// format's CAD object types, as the format readers are not here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Sydevan.CAM.CommonImport;
using Sydevan.CAM.CommonImport.Entities;
using Sydevan.CAM.ConvertCIX;
using Sydevan.CAM.ConvertDXF;
using Sydevan.CAM.ConvertHOP;
using Sydevan.CAM.ConvertMPR;
using Sydevan.CAM.ConvertXXL;

namespace Sydevan.CAM.Converter
{
    public static partial class Import
    {
        private static readonly Dictionary<string, Type> templates = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            ["DXF"] = typeof(Template_Dxf),
            ["HOP"] = typeof(Template_Hop),
            ["MPR"] = typeof(Template_MPR),
            ["CIX"] = typeof(Template_CIX),
            ["XXL"] = typeof(Template_XXL)
        };

        /// <summary>
        /// A new template for the file type; its header names the type.
        /// </summary>
        public static ITemplate GetNewTemplate(string fileType)
        {
            if (fileType == null || !templates.TryGetValue(fileType, out var type))
                throw new NotSupportedException($"No import template for {fileType}");
            var template = (ITemplate)Activator.CreateInstance(type);
            template.Header.type = fileType.ToUpperInvariant();
            return template;
        }

        /// <summary>
        /// Reads the template file, as the template of the type its header names.
        /// </summary>
        public static ITemplate GetTemplate(string path)
        {
            string fileType;
            using (var document = JsonDocument.Parse(File.ReadAllText(path)))
                fileType = document.RootElement.TryGetProperty(nameof(ITemplate.Header), out var header) && header.TryGetProperty("type", out var value) ? value.GetString() : null;
            if (fileType == null || !templates.TryGetValue(fileType, out var type))
                throw new NotSupportedException($"No import template for {fileType} ({path})");
            return (ITemplate)JsonSerializer.Deserialize(File.ReadAllText(path), type, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }
    }
}

namespace Sydevan.CAM.ConvertDXF
{
    /// <summary>
    /// Maps a DXF object type onto the operation types it may become.
    /// </summary>
    public class Mapping
    {
        public string objectType { get; set; }

        public List<string> sydevanType { get; set; } = new List<string>();
    }

    public class Rule_Dxf : Rule
    {
        /// <summary>
        /// The template the rule belongs to.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public ITemplate parent { get; set; }

        public string selection { get; set; }

        public override IOrderedEnumerable<string> GetTypeNames() =>
            (Template_Dxf.MappingDxfSydevan.FirstOrDefault(x => string.Equals(x.objectType, objectType, StringComparison.InvariantCultureIgnoreCase))?.sydevanType ?? new List<string>()).OrderBy(x => x);

        public override object GetObjectInstance() => null;
    }

    public class Template_Dxf : Template<Rule_Dxf>
    {
        /// <summary>
        /// The standard mappings of DXF object types; none are known here.
        /// </summary>
        public static List<Mapping> MappingDxfSydevan { get; } = new List<Mapping>();

        public static bool IsStandardMapping(string cadType, string sydevanType) =>
            MappingDxfSydevan.Any(x => string.Equals(x.objectType, cadType, StringComparison.InvariantCultureIgnoreCase)
                && x.sydevanType.Contains(sydevanType, StringComparer.InvariantCultureIgnoreCase));

        public override Dictionary<string, Type> GetAllTypes() => new Dictionary<string, Type>();

        public override string GetFileExtension() => "dxf";

        public override bool SupportsCustomClasses() => true;

        public override bool SupportsGeoPath() => true;
    }
}

namespace Sydevan.CAM.ConvertHOP
{
    public class Rule_Hop : Rule
    {
        public override IOrderedEnumerable<string> GetTypeNames() => Enumerable.Empty<string>().OrderBy(x => x);

        public override object GetObjectInstance() => null;
    }

    public class Template_Hop : Template<Rule_Hop>
    {
        /// <summary>
        /// How the operations of a HOP file are grouped.
        /// </summary>
        public GroupElementList Groupings { get; set; } = new GroupElementList();

        public override Dictionary<string, Type> GetAllTypes() => new Dictionary<string, Type>();

        public override string GetFileExtension() => "hop";

        public override bool SupportsVar() => true;

        public override bool SupportsGrouping() => true;
    }
}

namespace Sydevan.CAM.ConvertMPR
{
    public class Rule_MPR : Rule
    {
        public override IOrderedEnumerable<string> GetTypeNames() => Enumerable.Empty<string>().OrderBy(x => x);

        public override object GetObjectInstance() => null;
    }

    public class Template_MPR : Template<Rule_MPR>
    {
        public override Dictionary<string, Type> GetAllTypes() => new Dictionary<string, Type>();

        public override string GetFileExtension() => "mpr";

        public override bool SupportsVar() => true;

        public override bool SupportsCustomClasses() => true;
    }
}

namespace Sydevan.CAM.ConvertCIX
{
    public class Rule_CIX : Rule
    {
        public override IOrderedEnumerable<string> GetTypeNames() => Enumerable.Empty<string>().OrderBy(x => x);

        public override object GetObjectInstance() => null;
    }

    public class Template_CIX : Template<Rule_CIX>
    {
        public override Dictionary<string, Type> GetAllTypes() => new Dictionary<string, Type>();

        public override string GetFileExtension() => "cix";

        public override bool SupportsCustomClasses() => true;
    }
}

namespace Sydevan.CAM.ConvertXXL
{
    /// <summary>
    /// The XXL versions the writer knows; the writer is not here, so none.
    /// </summary>
    public enum XxlVersion
    {
    }

    public class Rule_XXL : Rule
    {
        public override IOrderedEnumerable<string> GetTypeNames() => Enumerable.Empty<string>().OrderBy(x => x);

        public override object GetObjectInstance() => null;
    }

    public class Template_XXL : Template<Rule_XXL>
    {
        public XxlVersion Version { get; set; }

        public override Dictionary<string, Type> GetAllTypes() => new Dictionary<string, Type>();

        public override string GetFileExtension() => "xxl";
    }
}
