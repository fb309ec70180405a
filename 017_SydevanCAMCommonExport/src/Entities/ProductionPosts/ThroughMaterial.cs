using System.Collections.ObjectModel;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.Bridging;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.OnionSkins;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.Scrapping;

namespace Sydevan.CAM.CommonExport.Entities.ProductionPosts.ThroughMaterial
{
    /// <summary>
    /// How a nesting post mills through the sheet: in steps, with onion skin, stay-down, bridges and skeleton cutting.
    /// </summary>
    public class ThroughMaterialOperation
    {
        public OnionSkinning OnionSkinning { get; set; } = new OnionSkinning();

        public StayDownNesting StayDownNesting { get; set; } = new StayDownNesting();

        public SkeletonScrapCutting skeleton { get; set; } = new SkeletonScrapCutting();

        public BridgeSettings Bridges { get; set; } = new BridgeSettings();

        public Steps<OnionStepNesting> steps { get; set; } = new Steps<OnionStepNesting>();
    }

    /// <summary>
    /// How a point to point post mills through the part.
    /// </summary>
    public class ThroughMaterialOperationPtp
    {
        public OnionSkinning OnionSkinning { get; set; } = new OnionSkinning();

        public Steps<OnionStepPTP> steps { get; set; } = new Steps<OnionStepPTP>();
    }
}

namespace Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.OnionSkins
{
    /// <summary>
    /// A thin skin is left at the bottom of a cut and removed in a last pass.
    /// </summary>
    public class OnionSkinning
    {
        public bool Enabled { get; set; }

        public double Thickness { get; set; }
    }

    /// <summary>
    /// Small parts are cut while the tool stays down.
    /// </summary>
    public class StayDownNesting
    {
        public bool Enabled { get; set; }
    }

    /// <summary>
    /// One pass of a through-material cut and what it takes part in.
    /// </summary>
    public class OnionStep
    {
        public bool Enable { get; set; }

        public string Condition { get; set; }

        public double Depth { get; set; }

        public bool EnableForOnionSkinning { get; set; }

        /// <summary>
        /// The second flag a new step list is made with (Steps(enable, isRIsNew)).
        /// </summary>
        public bool IsRNew { get; set; }
    }

    public class OnionStepPTP : OnionStep
    {
    }

    public class OnionStepNesting : OnionStep
    {
        public bool EnableForStayDown { get; set; }

        public bool EnableForScrapCutting { get; set; }

        public bool PocketScrap { get; set; }
    }

    /// <summary>
    /// The passes of a through-material cut; a new list holds one pass as given.
    /// </summary>
    public class Steps<T> : ObservableCollection<T> where T : OnionStep, new()
    {
        public Steps()
        {
        }

        public Steps(bool enable, bool isRIsNew)
        {
            Add(new T { Enable = enable, IsRNew = isRIsNew });
        }
    }
}
