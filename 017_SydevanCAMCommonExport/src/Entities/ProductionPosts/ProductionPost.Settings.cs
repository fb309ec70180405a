/*
 * A ProductionPost holds every section of a post, and each section starts as a new object. Its
 * file name is Settings.Name with the extension "ppj". IsNesting reads
 * Settings.PreCalcSettings.IsNesting, which the ProductionPost(bool) constructor sets.
 * PostSettings.LabelSettings is what LabelMigrator copies to a machine before switching it off.
 */
using System.Collections.ObjectModel;
using Sydevan.CAM.Common.Entities.HeaderFooter;
using Sydevan.CAM.CommonExport.Entities.EntitySettings;
using Sydevan.CAM.CommonExport.Entities.Machines;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.DefaultMap;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.Filters;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.Grouping;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.Generic;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PostProcMapping;

namespace Sydevan.CAM.CommonExport.Entities.ProductionPosts
{
    public partial class ProductionPost
    {
        public PostSettings Settings { get; set; } = new PostSettings();

        public PreCalculation.PreCalc PreCalc { get; set; } = new PreCalculation.PreCalc();

        public GroupingSorting GroupingSorting { get; set; } = new GroupingSorting();

        public ObservableCollection<LayoutFilter> LayoutFilters { get; set; } = new ObservableCollection<LayoutFilter>();

        public PartFilters PartFilters { get; set; } = new PartFilters();

        public OperationFilters OperationFilters { get; set; } = new OperationFilters();

        public HeaderOverride HeaderOverride { get; set; } = new HeaderOverride();

        public DefaultMappings DefaultMappings { get; set; } = new DefaultMappings();

        public MappingConvert mappingConvert { get; set; } = new MappingConvert();

        /// <summary>
        /// Same type as mappingConvert but a separate instance, so the two lists do not share
        /// entries.
        /// </summary>
        public MappingConvert MappingExtension { get; set; } = new MappingConvert();

        public ImplementationMapping ImplementationMapping { get; set; } = new ImplementationMapping();

        public override string GetFileExtension() => "ppj";

        /// <summary>
        /// Null when Settings is null, while IsNesting needs both Settings and PreCalcSettings to
        /// be set.
        /// </summary>
        protected override string GetFileName() => Settings?.Name;

        public bool IsNesting() => Settings.PreCalcSettings.IsNesting;
    }

    /// <summary>
    /// The settings of a production post; the part labels moved from here to the machine (see LabelMigrator).
    /// </summary>
    public class PostSettings
    {
        /// <summary>
        /// Reads and writes generalSettings.Name, so replacing generalSettings also replaces the
        /// name.
        /// </summary>
        public string Name { get => generalSettings.Name; set => generalSettings.Name = value; }

        public MutualGenSettings generalSettings { get; set; } = new MutualGenSettings();

        public PreCalcFileSettings PreCalcSettings { get; set; } = new PreCalcFileSettings();

        /// <summary>
        /// LabelMigrator copies Enable, LabelTemplate and SubPartLabels.Enable to the machine,
        /// using false when SubPartLabels is null, and then sets Enable here to false.
        /// </summary>
        public PartLabelSettings LabelSettings { get; set; } = new PartLabelSettings();
    }

    /// <summary>
    /// What kind of post it is: nesting or point to point, and which files it writes.
    /// </summary>
    public class PreCalcFileSettings
    {
        public bool IsNesting { get; set; }

        /// <summary>
        /// These are separate booleans, and nothing in this class keeps IsNesting, IsDowel, IsWops
        /// and IsImplementation exclusive.
        /// </summary>
        public bool IsDowel { get; set; }

        public bool IsWops { get; set; }

        public bool IsImplementation { get; set; }
    }

    /// <summary>
    /// The header and footer lines that replace the machine's own.
    /// </summary>
    public class HeaderOverride
    {
        /// <summary>
        /// Starts as a new HeaderInfos rather than null.
        /// </summary>
        public HeaderInfos HeaderInfos { get; set; } = new HeaderInfos();
    }
}
