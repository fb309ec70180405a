using Sydevan.CAM.Common;
using Sydevan.CAM.Common.Entities.Custom;
using Sydevan.CAM.Common.Entities.HeaderFooter;
using Sydevan.CAM.CommonExport.Entities.EntitySettings;
using Sydevan.CAM.CommonExport.Interfaces;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UI.ExpressionEditorEnt;
using UI.infoFiles;

namespace UI
{
    public abstract class InfoGeneralProductionPost : INotifyPropertyChanged, IInfoFile
    {

        #region Properties

        /// <summary>
        /// One shared list for the whole process. loadAll replaces its contents in place instead of
        /// assigning a new collection, so bindings to this instance stay valid.
        /// </summary>
        public static ObservableCollection<InfoGeneralProductionPost> AllProductionPosts { get; private set; } = new ObservableCollection<InfoGeneralProductionPost>();

        public string Path { get; set; }


        /// <summary>
        /// Gets the name of the card
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Gets the relative path to the local image.
        /// </summary>
        public abstract string Image { get; }

        /// <summary>
        /// Gets the description of the card
        /// </summary>
        public abstract string Description { get; }

        /// <summary>
        /// Gets the header of the card
        /// </summary>
        public abstract string Group { get; }

        /// <summary>
        /// Gets boolean that represents if the template is dirty
        /// </summary>
        public abstract bool IsDirty { get; }

        /// <summary>
        /// Gets boolean that represents if the template is the default postprocessor
        /// </summary>
        public abstract bool IsDefault { get; }

        /// <summary>
        /// Gets boolean that represents if the template is a nesting postprocessor
        /// </summary>
        public abstract bool IsNesting { get; }

        /// <summary>
        /// Gets a boolean that indicates if the template is a nonCobinable nesting postprocessor
        /// </summary>
        public abstract bool IsNotCombinedNesting { get; }

        /// <summary>
        /// Gets expressioncontext of the postprocessor.
        /// </summary>
        public abstract ExpressionContext ExpressionContext { get; }

        /// <summary>
        /// Gets settings of the postprocessor.
        /// </summary>
        public abstract object Settings { get; }

        /// <summary>
        /// Gets general settings of the postprocessor.
        /// </summary>
        /// <value>MutualGenSettings of the postprocessor.</value>
        public abstract MutualGenSettings GeneralSettings { get; }

        #region Postprocessor Filters
        public abstract System.Collections.ObjectModel.ObservableCollection<Sydevan.CAM.CommonExport.Entities.ProductionPosts.Filters.LayoutFilter> LayoutFilters { get; }
        public abstract System.Collections.ObjectModel.ObservableCollection<Sydevan.CAM.CommonExport.Entities.ProductionPosts.Filters.PartLevelFilter> PartFilters { get; }
        public abstract System.Collections.ObjectModel.ObservableCollection<Sydevan.CAM.CommonExport.Entities.ProductionPosts.Filters.OperationLevelFilter> OperationFilters { get; }
        #endregion

        /// <summary>
        /// Gets the rules
        /// </summary>
        /// <value>GroupingRules.</value>
        public abstract Sydevan.CAM.CommonExport.Entities.ProductionPosts.Grouping.GroupingRules GroupingRules { get; }

        public abstract HeaderInfos HeaderFooter { get; }

        /// <summary>
        /// Gets the DefaultMapping
        /// </summary>
        /// <value>DefaultMappings.</value>
        public abstract Sydevan.CAM.CommonExport.Entities.ProductionPosts.DefaultMap.DefaultMappings DefaultMapping { get; }

        /// <summary>
        /// Gets the PreCalc
        /// </summary>
        public abstract IPreCalculation PreCalc { get; }

        /// <summary>
        /// Null when PreCalc is null; otherwise whatever pocket calculation PreCalc returns,
        /// computed again on every read.
        /// </summary>
        public IPocketCalc PocketSettings
        {
            get
            {
                // Goes through PreCalc each time, so replacing PreCalc changes the result without
                // any extra notification.
                return PreCalc?.GetPocketCalculation();
            }
        }

        public abstract bool ShouldShowLayoutPockets { get; }

        #endregion Properties

        #region Constructors

        public InfoGeneralProductionPost()
        {
        }

        /// <summary>
        /// Sets Path before starting the load, because loadProductionPost runs on a worker thread
        /// and may read Path at once. The constructor returns before loading finishes.
        /// </summary>
        public InfoGeneralProductionPost(string path)
        {
            Path = path;
            preloadProductionPost();
        }

        #endregion Constructors

        #region Public Methods
        /// <summary>
        /// Delete postprocessor.
        /// </summary>
        /// <returns>bool.</returns>
        public bool Delete()
        {
            // When the file exists, only the file is removed and the entry stays in
            // AllProductionPosts until the next Refresh. When the file is already gone, only the
            // entry is removed and false is returned.
            if (File.Exists(Path))
            {
                File.Delete(Path);
                return true;
            }
            else
            {
                AllProductionPosts.Remove(this);
                return false;
            }
        }

        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With CallerMemberName, a call from a property setter passes that property's name without
        /// writing it out.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion PropertyChanged

        /// <summary>
        /// Gets all production posts
        /// </summary>
        /// <returns>ObservableCollection&lt;InfoGeneralProductionPost&gt;.</returns>
        public static ObservableCollection<InfoGeneralProductionPost> GetAll()
        {
            // Returns the live shared collection, not a copy, so later Refresh and Delete calls
            // show up in what the caller holds.
            return AllProductionPosts;
        }


        /// <summary>
        /// Loads all product templates
        /// </summary>
        private static void loadAll()
        {
            Serilog.Log.Debug("Loading all production posts");
            var folder = CustomSettings.Settings.TemplateFolder;
            // Stop when the folder does not exist
            if (!Directory.Exists(folder ?? ""))
            {
                return;
            }
            // Clears only after the folder check passes, so a missing or unset TemplateFolder
            // leaves the previously loaded list in place.
            AllProductionPosts.Clear();

            // Each matching file starts its own background load as soon as its wrapper is created,
            // and AddRange enumerates the query once. "*.ppj" files become InfoProductionPost and
            // "*.tppj" files become InfoProductionPostTrueShape.
            IEnumerable<InfoProductionPost> productTemplates = Directory.GetFiles(folder, "*.ppj")?.Select(x => new InfoProductionPost(x));
            IEnumerable<InfoProductionPostTrueShape> trueShapeTemplates = Directory.GetFiles(folder, "*.tppj")?.Select(x => new InfoProductionPostTrueShape(x));
            // All .ppj templates are added before all .tppj templates, each group in the order
            // Directory.GetFiles returns them.
            if (productTemplates is object)
                AllProductionPosts.AddRange(productTemplates);
            if (trueShapeTemplates is object)
                AllProductionPosts.AddRange(trueShapeTemplates);
        }
        #endregion Public Methods

        /// <summary>
        /// Rereads the template folder and rebuilds AllProductionPosts.
        /// </summary>
        internal static void Refresh()
        {
            loadAll();
        }

        private void preloadProductionPost()
        {
            // Runs loadProductionPost on the thread pool and keeps the task so subclasses can wait
            // for it before reading loaded data. An exception thrown while loading stays inside
            // this task until something awaits or observes it.
            loadProductionPostTask = System.Threading.Tasks.Task.Run(() => loadProductionPost());
        }

        protected System.Threading.Tasks.Task loadProductionPostTask { get; private set; }

        protected abstract void loadProductionPost();

        #region IInfoFile methods

        /// <summary>
        /// Used to create a new information file from a context
        /// </summary>
        /// <returns></returns>
        public abstract object GetContext();

        /// <summary>
        /// Saves the file
        /// </summary>
        /// <returns></returns>
        public abstract bool Save();

        /// <summary>
        /// Checks that the file is valid
        /// </summary>
        /// <returns></returns>
        public abstract bool Validate();

        public abstract void Init();

        #endregion
    }
}
