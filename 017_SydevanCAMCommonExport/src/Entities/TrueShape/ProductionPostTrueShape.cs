/*
 * Describes a TrueShape production post template that is saved with the tppj extension. Each of
 * its sections starts out as a new object: settings, pre-calculation, grouping, layout, part and
 * operation filters, header override and default mappings. The pre-calculation holds a
 * through-material setup (onion skinning, stay-down, scrap cutting and steps) and a pocket
 * calculation. It hands the pocket calculation out through the interface that all pre-calculations
 * share. Whether the post nests comes from its settings, and those default to nesting.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Sydevan.CAM.CommonExport.Entities.EntitySettings;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.DefaultMap;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.Filters;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.Pockets;
using Sydevan.CAM.CommonExport.Entities.TrueShape.Post;
using Sydevan.CAM.CommonExport.Interfaces;

namespace Sydevan.CAM.CommonExport.Entities.TrueShape
{
    /// <summary>
    /// A production post for TrueShape machines (.tppj).
    /// </summary>
    public class ProductionPostTrueShape : Component
    {
        public PostTrueShapeSettings Settings { get; set; } = new PostTrueShapeSettings();

        public PreCalculationTS PreCalculation { get; set; } = new PreCalculationTS();

        public GroupingSorting GroupingSorting { get; set; } = new GroupingSorting();

        public ObservableCollection<LayoutFilter> LayoutFilters { get; set; } = new ObservableCollection<LayoutFilter>();

        public PartFilters PartFilters { get; set; } = new PartFilters();

        public OperationFilters OperationFilters { get; set; } = new OperationFilters();

        public HeaderOverride HeaderOverride { get; set; } = new HeaderOverride();

        public DefaultMappings DefaultMappings { get; set; } = new DefaultMappings();

        public override string GetFileExtension() => "tppj";

        protected override string GetFileName() => Settings?.GeneralSettings?.Name;

        /// <summary>
        /// Settings is read without a null check, so a post whose Settings was set to null throws
        /// here.
        /// </summary>
        public bool IsNesting() => Settings.IsNesting;
    }

    public class PostTrueShapeSettings
    {
        public MutualGenSettings GeneralSettings { get; set; } = new MutualGenSettings();

        /// <summary>
        /// A new post nests unless this flag is cleared.
        /// </summary>
        public bool IsNesting { get; set; } = true;
    }
}

namespace Sydevan.CAM.CommonExport.Entities.TrueShape.Post
{
    public class PreCalculationTS : IPreCalculation
    {
        public ThroughMaterialOperationTS ThroughMatOperationNesting { get; set; } = new ThroughMaterialOperationTS();

        public PocketCalculation PocketSettings { get; set; } = new PocketCalculation();

        /// <summary>
        /// Callers that know only IPreCalculation can reach the pocket settings through this
        /// method, without knowing that the post is a TrueShape one.
        /// </summary>
        public IPocketCalc GetPocketCalculation() => PocketSettings;
    }

    /// <summary>
    /// How a TrueShape post mills through the sheet.
    /// </summary>
    public class ThroughMaterialOperationTS
    {
        /// <summary>
        /// The full ProductionPosts.PreCalculation prefixes are needed because this file has no
        /// using directive for the OnionSkins or Scrapping namespaces.
        /// </summary>
        public ProductionPosts.PreCalculation.OnionSkins.OnionSkinning OnionSkinning { get; set; } = new ProductionPosts.PreCalculation.OnionSkins.OnionSkinning();

        public ProductionPosts.PreCalculation.OnionSkins.StayDownNesting StayDownNesting { get; set; } = new ProductionPosts.PreCalculation.OnionSkins.StayDownNesting();

        public ProductionPosts.PreCalculation.Scrapping.SkeletonScrapCutting ScrapCutting { get; set; } = new ProductionPosts.PreCalculation.Scrapping.SkeletonScrapCutting();

        /// <summary>
        /// The list starts empty, because the parameterless Steps constructor adds no pass, while
        /// Steps(enable, isRIsNew) adds one.
        /// </summary>
        public ProductionPosts.PreCalculation.OnionSkins.Steps<OnionStepNestingTS> Steps { get; set; } = new ProductionPosts.PreCalculation.OnionSkins.Steps<OnionStepNestingTS>();
    }

    public class OnionStepNestingTS : ProductionPosts.PreCalculation.OnionSkins.OnionStepNesting
    {
    }
}
