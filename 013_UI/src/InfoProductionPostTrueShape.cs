/*
 * Wraps a TrueShape nesting production post for the same UI as the regular strategy wrapper,
 * exposing its filters, grouping, header, mappings and pre-calculation through the shared base
 * members. A post comes either from Path, loaded by the inherited task that runs
 * loadProductionPost, or directly from the constructor that takes a post. The ProductionPost
 * getter blocks on that task when it has no post yet and the file exists. Kind, dirty state and
 * default state are fixed constants rather than being read from the post.
 */
using System.Collections.ObjectModel;
using System.IO;
using Sydevan.CAM.Common.Entities.Custom;
using Sydevan.Common.helper;
using Sydevan.CAM.Common.Entities.HeaderFooter;
using Sydevan.CAM.CommonExport.Entities;
using Sydevan.CAM.CommonExport.Entities.EntitySettings;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.DefaultMap;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.Filters;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.Grouping;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.Bridging;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.FixChips;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.Flipping;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.IntelligentMilling;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.Mirroring;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.Rotations;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.Scrapping;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.Translations;
using Sydevan.CAM.CommonExport.Entities.TrueShape;
using Sydevan.CAM.CommonExport.Entities.TrueShape.Post;
using Sydevan.CAM.CommonExport.Interfaces;
using Serilog;
using UI.ExpressionEditorEnt;
using UI.infoFiles;

namespace UI
{
    public class InfoProductionPostTrueShape : InfoGeneralProductionPost
    {
        /// <summary>
        /// The getter waits only when no post is held and Path names an existing file. Otherwise,
        /// or once a null or finished task returns, it yields the current backing value, which may
        /// be null.
        /// </summary>
        public ProductionPostTrueShape
            ProductionPost
        {
            get
            {
                if (_productionPost == null && !string.IsNullOrEmpty(Path) && File.Exists(Path))
                {
                    Log.Debug("Waiting on reading productionpost from path " + Path);
                    loadProductionPostTask?.Wait();
                }

                return _productionPost;
            }
        }

        private ProductionPostTrueShape _productionPost { get; set; }

        /// <summary>
        /// There is no fallback text here, so Name is null when no post is loaded. In that case
        /// Validate fails on the name check.
        /// </summary>
        public override string Name => ProductionPost?.Settings.GeneralSettings.Name;

        public override string Image => ProductionPost?.Settings.GeneralSettings.ImageBase64;

        /// <summary>
        /// Every TrueShape post reports the same label and group, and is always nesting and not
        /// combined. It is never dirty and never the default, regardless of its settings.
        /// </summary>
        public override string Description => "Trueshape Nesting";
        public override string Group => "TrueShape";
        public override bool IsDirty => false;

        public override bool IsDefault => false;

        public override bool IsNesting => true;
        public override bool IsNotCombinedNesting => true;

        public override ExpressionContext ExpressionContext => ExpressionContext.ASF_TS;

        public override object Settings => ProductionPost?.Settings;

        public override MutualGenSettings GeneralSettings => ProductionPost?.Settings?.GeneralSettings;

        public override ObservableCollection<LayoutFilter> LayoutFilters => ProductionPost?.LayoutFilters;

        public override ObservableCollection<PartLevelFilter> PartFilters => ProductionPost?.PartFilters.partLevelFilters;

        public override ObservableCollection<OperationLevelFilter> OperationFilters => ProductionPost?.OperationFilters.operationLevelFilter;

        public override GroupingRules GroupingRules => ProductionPost?.GroupingSorting.groupingRules;

        public override HeaderInfos HeaderFooter => ProductionPost?.HeaderOverride.HeaderInfos;

        public override DefaultMappings DefaultMapping => ProductionPost?.DefaultMappings;

        public override IPreCalculation PreCalc => ProductionPost?.PreCalculation;

        public ThroughMaterialOperationTS ThroughMaterial => ProductionPost?.PreCalculation?.ThroughMatOperationNesting;

        /// <summary>
        /// Pockets are shown only when a post is loaded, it reports nesting, and scrap cutting is
        /// enabled on its nesting through-material operation.
        /// </summary>
        public override bool ShouldShowLayoutPockets => ProductionPost != null && ProductionPost.IsNesting() && ProductionPost.PreCalculation.ThroughMatOperationNesting.ScrapCutting.Enable;

        public InfoProductionPostTrueShape()
        {

        }

        public InfoProductionPostTrueShape(string path) : base(path)
        {
        }

        /// <summary>
        /// Wraps an in-memory post without setting Path, so the getter returns it directly and
        /// never waits on a load.
        /// </summary>
        public InfoProductionPostTrueShape(ProductionPostTrueShape post)
        {
            _productionPost = post;
        }

        /// <summary>
        /// Requires a loaded post; it dereferences without a null check.
        /// </summary>
        public override object GetContext() => 
            ProductionPost.Settings;

        /// <summary>
        /// Path is copied after Save runs, so it takes the post's path from after saving. The
        /// method always reports success.
        /// </summary>
        public override bool Save()
        {
            ProductionPost?.Save(CustomSettings.Settings.TemplateFolder);
            // When no post exists, the existing Path is kept instead of being cleared.
            this.Path = ProductionPost?.path ?? this.Path;

            return true;
        }

        public override bool Validate()
        {
            // Dereferences ProductionPost without a null check, so Validate requires a loaded post
            // before the name and template-folder checks run.
            string Extension = ProductionPost.GetFileExtension();

            return Name?.CheckName() == true && CustomSettings.Settings.TemplateFolder?.CheckPath(Name, Extension) == true;

        }

        public override void Init()
        {
            var post = ProductionPost;
            // UiHelper.Init runs only when the possibly blocking getter produced a post.
            if (post != null)
                UiHelper.Init(post);
        }

        /// <summary>
        /// This is the load hook run by the inherited task. Assigning the backing property lets
        /// waiting getters return the loaded post.
        /// </summary>
        protected override void loadProductionPost() => _productionPost = Sydevan.CAM.CommonExport.Entities.Component.Load<ProductionPostTrueShape>(Path);
	}
}
