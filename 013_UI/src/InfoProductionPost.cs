/*
 * Wraps a loaded production strategy (.ppj) for the UI. Almost every property delegates, through
 * null-conditional access, to the ProductionPost returned by the ProductionStrategy getter. That
 * getter does not load anything itself: when no post is held yet and Path names an existing file,
 * it blocks on the inherited load task, whose work is done by the loadProductionPost override at
 * the bottom. A post can also be supplied directly through With. Description, Group and the
 * Visibility properties derive the labels and license-gated controls that the UI shows from the
 * post's settings and the registry.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Sydevan.CAM.Common.Entities.Custom;
using Sydevan.Common.helper;
using Sydevan.CAM.Common.Entities.HeaderFooter;
using Sydevan.CAM.CommonExport.Entities.EntitySettings;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.DefaultMap;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.Filters;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.Generic;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.Grouping;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PostProcMapping;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.DefaultConvert;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.FixChips;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.Flipping;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.Mirroring;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.OnionSkins;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.Rotations;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.Scrapping;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.SplitFiles;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.Translations;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.ThroughMaterial;
using Sydevan.CAM.CommonExport.Interfaces;
using Sydevan.CAM.Licensing;
using Serilog;
using UI.ExpressionEditorEnt;
using UI.infoFiles;

namespace UI
{
    public class InfoProductionPost : InfoGeneralProductionPost
    {
        public ProductionPost ProductionStrategy
        {
            get
            {
                // The wait happens only when no post is held, Path is non-empty and the file
                // exists. If the task is null or has already finished, the getter returns whatever
                // _ProductionStrategy holds, which may still be null.
                if (_ProductionStrategy == null && !string.IsNullOrEmpty(Path) && File.Exists(Path))
                {
                    Log.Debug("Waiting on reading productionpost from path " + Path);
                    // Wait blocks the calling thread until loadProductionPost has assigned the
                    // backing property, so every delegating member below can stall on first
                    // access.
                    loadProductionPostTask?.Wait();
                }

                return _ProductionStrategy;
            }
        }

        private ProductionPost _ProductionStrategy { get; set; }

        public string ImagePath => ProductionStrategy?.Settings.generalSettings.pathToImage;

        public bool IsDowel => ProductionStrategy?.Settings.PreCalcSettings.IsDowel == true;

        public bool IsWops => ProductionStrategy?.Settings.PreCalcSettings.IsWops == true;

        public bool IsImplementation => ProductionStrategy?.Settings.PreCalcSettings.IsImplementation == true;
        /// <summary>
        /// Unlike the TrueShape variant, Name never returns null; ToString and Validate both rely
        /// on it.
        /// </summary>
        public override string Name => ProductionStrategy?.Settings?.Name ?? "<not identified>";

        public string ImageBase64 => ProductionStrategy?.Settings?.generalSettings?.ImageBase64;
        public override string Image => this.ImageBase64;

        /// <summary>
        /// The checks are ordered, so the first match wins. A dowel post is always "Dowel". For
        /// nesting, WOPS takes precedence over Implementation: with IsNesting, IsWops and
        /// IsImplementation all true, the result is "Nesting WOPS". Non-nesting posts ignore
        /// IsImplementation and yield either "PTP WOPS" or "PTP".
        /// </summary>
        public override string Description
        {
            get
            {
                if (IsDowel)
                    return "Dowel";
                if (IsNesting)
                    return IsWops ? "Nesting WOPS" : IsImplementation ? "Nesting Implementation" : "Nesting";
                else
                    return IsWops ? "PTP WOPS" : "PTP";
            }
        }

        /// <summary>
        /// Grouping reuses Description, so posts are grouped by the same kind labels.
        /// </summary>
        public override string Group
        {
            get { return Description; }
        }

        public override bool IsNesting => ProductionStrategy?.Settings.PreCalcSettings.IsNesting == true;
        public override bool IsNotCombinedNesting => ProductionStrategy?.PreCalc?.HorizontalSplitNesting.IsNotCombinedNesting == true;

        public override bool IsDefault
        {
            // The default is identified by an exact, case-sensitive string comparison between the
            // stored standard strategy path and this Path. A path that differs only in letter case
            // or separators is therefore not treated as the default.
            get { return !string.IsNullOrEmpty(CustomSettings.Settings.stdProductionStrat) && CustomSettings.Settings.stdProductionStrat.Equals(Path); }
        }

        public override bool IsDirty => ProductionStrategy?.isDirtyExternal ?? false;

        public override ExpressionContext ExpressionContext => ExpressionContext.R41;

        public override object Settings => ProductionStrategy?.Settings;

        public override MutualGenSettings GeneralSettings => ProductionStrategy?.Settings?.generalSettings;

        public override ObservableCollection<LayoutFilter> LayoutFilters => ProductionStrategy?.LayoutFilters;

        public override ObservableCollection<PartLevelFilter> PartFilters => ProductionStrategy?.PartFilters.partLevelFilters;

        public override ObservableCollection<OperationLevelFilter> OperationFilters => ProductionStrategy?.OperationFilters.operationLevelFilter;

        public override GroupingRules GroupingRules => ProductionStrategy?.GroupingSorting.groupingRules;

        public override HeaderInfos HeaderFooter => ProductionStrategy?.HeaderOverride.HeaderInfos;

        public override DefaultMappings DefaultMapping => ProductionStrategy?.DefaultMappings;

        public override IPreCalculation PreCalc => ProductionStrategy?.PreCalc;

        public PostProcessorMappings PostProcessingMapping => ProductionStrategy?.mappingConvert?.conversions;

        public PostProcessorMappings PostProcessingExtension => ProductionStrategy?.MappingExtension?.conversions;

        public ImplementationMapping Implementation => ProductionStrategy?.ImplementationMapping;

        // only PreCalc Stuff
        private Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.PreCalc _preCalc => ProductionStrategy?.PreCalc;

        public DrawConversion DrawConversion => _preCalc?.DrawConversion;
        public ConversionSteps DrawConversionSteps => _preCalc?.DrawConversion?.Steps;

        public ThroughMaterialOperationPtp ThroughMaterialOperationPtp => _preCalc?.ThroughMaterialOperationPtp;

        public ThroughMaterialOperation ThroughMaterialOperationNesting => ProductionStrategy?.PreCalc.ThroughMaterialOperation;

        public Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.Bridging.BridgeSettings Bridges => ProductionStrategy?.PreCalc.ThroughMaterialOperation.Bridges;

        public SkeletonScrapCutting Skeleton => ProductionStrategy?.PreCalc.ThroughMaterialOperation.skeleton;

        public OnionSkinning OnionSkinning => ProductionStrategy?.PreCalc.ThroughMaterialOperation.OnionSkinning;

        public System.Collections.Generic.List<Sydevan.CAM.CommonExport.Entities.Dowels.DowelFileSettings> DowelSteps => ProductionStrategy?.PreCalc.DowelSettings;

        public HorizontalSplit HorizontalSplitPtp => _preCalc?.HorizontalSplit;
        public HorizontalSplitNesting HorizontalSplitNesting => _preCalc?.HorizontalSplitNesting;

        public MirrorCheck MirrorCheck => _preCalc?.MirrorCheck;

        public RotationCheck RotationCheck => _preCalc?.RotationCheck;

        public TranslationCheck TranslationCheck => _preCalc?.TranslationCheck;

        public FixChip FixChip => _preCalc?.FixChip;

        public FlipSettings FlipSettings => _preCalc?.FlipSettings;

        public Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.IntelligentMilling.IntelligentMillingProcessing IntelligentMillingProcessing =>
            _preCalc?.IntelligentMilling;

        /// <summary>
        /// Layout pockets are shown only for a nesting post whose skeleton scrap cutting is
        /// enabled. With the old skeleton version, at least one enabled step must also have
        /// PocketScrap set; a null step list gives false. With the new version, the answer is true
        /// without checking the steps.
        /// </summary>
        public override bool ShouldShowLayoutPockets
        {
            get
            {
                if (ProductionStrategy != null)
                {
                    if (ProductionStrategy.Settings.PreCalcSettings.IsNesting == true && ProductionStrategy.PreCalc.ThroughMaterialOperation.skeleton.Enable)
                    {
                        if (!ProductionStrategy.PreCalc.ThroughMaterialOperation.skeleton.UseNewVersion)
                        {
                            return ProductionStrategy.PreCalc.ThroughMaterialOperation.steps
                                                     ?.Any(x => x.Enable && x.PocketScrap) == true;
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
                return false;

            }
        }

        /// <summary>
        /// A null registry collapses the control rather than throwing.
        /// </summary>
        public System.Windows.Visibility ShowStaydown =>
          (MainWindow.Registry?.isAllowed("STAYDOWN", licType.EXPERT) ?? false) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

        /// <summary>
        /// Bridges use the same STAYDOWN license gate as stay-down.
        /// </summary>
        public System.Windows.Visibility ShowBridges => ShowStaydown;

        /// <summary>
        /// Shown only when a post is loaded and the CC_FIXCHIP expert license is granted.
        /// </summary>
        public System.Windows.Visibility ShowFixChip =>
            ProductionStrategy != null && MainWindow.Registry.isAllowed("CC_FIXCHIP", licType.EXPERT) ? System.Windows.Visibility.Visible :
            System.Windows.Visibility.Collapsed;

        public InfoProductionPost()
        {
        }

        public InfoProductionPost(string PathToFile) : base(PathToFile)
        {
        }

        /// <summary>
        /// Injects an already built post and returns this for chaining. Because the getter skips
        /// its wait once the backing value is non-null, a post set here is returned without waiting
        /// on any file load.
        /// </summary>
        public InfoProductionPost With(ProductionPost ProductionStrategy)
        {
            _ProductionStrategy = ProductionStrategy;
            return this;
        }

        public override string ToString() => Name;

        public static string GetFilterExtension() =>
            "Production Strategy (*.ppj)|*.ppj|All files (*.*)|*.*";

        public void updateStateIsDefault()
        {
            // Raises a change notification under the name "isDefault". IsDefault is computed on
            // every read, so this notification is the only signal this class sends when the
            // default changes.
            OnPropertyChanged("isDefault");
        }

        public override bool Validate()
        {
            // Dereferences ProductionStrategy without a null check, so Validate requires a loaded
            // post. Both the name check and the path check against the template folder must return
            // true.
            string Extension = ProductionStrategy.GetFileExtension();
            return Name?.CheckName() == true && CustomSettings.Settings.TemplateFolder?.CheckPath(Name, Extension) == true;
        }

        public override bool Save()
        {
            // The post is saved into the template folder, and Path is then taken from the post's
            // own path so that later loads and the IsDefault comparison use the saved location.
            // The method returns true even when no post exists.
            ProductionStrategy?.Save(CustomSettings.Settings.TemplateFolder);
            if (ProductionStrategy != null)
                this.Path = ProductionStrategy.path;
            return true;
        }

        /// <summary>
        /// Requires a loaded post; the Settings object serves as the expression context.
        /// </summary>
        public override object GetContext() => ProductionStrategy.Settings;

        public override void Init()
        {
            // Reading the getter once may block on the load. UiHelper.Init runs only when a post
            // is available.
            var post = ProductionStrategy;
            if (post != null)
                UiHelper.Init(post);
        }

        protected override void loadProductionPost()
        {
            // This is the override that the inherited load task runs. Assigning the backing
            // property here is what releases the getter's wait with a value.
            _ProductionStrategy = Sydevan.CAM.CommonExport.Entities.Component.Load<ProductionPost>(this.Path);
        }
    }
}
