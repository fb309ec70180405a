using System.Collections.ObjectModel;

namespace Sydevan.CAM.CommonExport.Entities.ProductionPosts.DefaultMap
{
    /// <summary>
    /// Maps a draw type of the project onto the machine's operation of that kind.
    /// </summary>
    public class DefaultMapping
    {
        public string drawType { get; set; }

        public string machineObject { get; set; }
    }

    public class DefaultMappings : ObservableCollection<DefaultMapping>
    {
    }
}

namespace Sydevan.CAM.CommonExport.Entities.ProductionPosts.PostProcMapping
{
    /// <summary>
    /// Turns the operations of a draw type that meet the condition into another machine object.
    /// </summary>
    public class PostProcessorMapping
    {
        public string drawType { get; set; }

        public string Condition { get; set; }

        public string machineObject { get; set; }

        public ObservableCollection<ExtendedMapping> ExtendedMappings { get; set; } = new ObservableCollection<ExtendedMapping>();
    }

    /// <summary>
    /// A parameter of the mapped machine object and the expression that gives its value.
    /// </summary>
    public class ExtendedMapping
    {
        public string Parameter { get; set; }

        public string Expression { get; set; }
    }

    public class PostProcessorMappings : ObservableCollection<PostProcessorMapping>
    {
    }

    public class MappingConvert
    {
        public PostProcessorMappings conversions { get; set; } = new PostProcessorMappings();
    }
}

namespace Sydevan.CAM.CommonExport.Entities.ProductionPosts.Generic
{
    /// <summary>
    /// How the operations of a nesting post are handed to an implementation export.
    /// </summary>
    public class ImplementationMapping
    {
        public bool Enable { get; set; }

        public DefaultMap.DefaultMappings Mappings { get; set; } = new DefaultMap.DefaultMappings();
    }
}
