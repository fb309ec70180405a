using System.Collections.Generic;
using Sydevan.CAM.CommonExport.Entities.Dowels;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.DefaultConvert;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.FixChips;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.Flipping;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.Mirroring;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.Pockets;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.Rotations;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.SplitFiles;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.Translations;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.ThroughMaterial;
using Sydevan.CAM.CommonExport.Interfaces;

namespace Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation
{
    /// <summary>
    /// What a CNC production post works out before the programs are written.
    /// </summary>
    public class PreCalc : IPreCalculation
    {
        public DrawConversion DrawConversion { get; set; } = new DrawConversion();

        public ThroughMaterialOperationPtp ThroughMaterialOperationPtp { get; set; } = new ThroughMaterialOperationPtp();

        public ThroughMaterialOperation ThroughMaterialOperation { get; set; } = new ThroughMaterialOperation();

        public HorizontalSplit HorizontalSplit { get; set; } = new HorizontalSplit();

        public HorizontalSplitNesting HorizontalSplitNesting { get; set; } = new HorizontalSplitNesting();

        public MirrorCheck MirrorCheck { get; set; } = new MirrorCheck();

        public RotationCheck RotationCheck { get; set; } = new RotationCheck();

        public TranslationCheck TranslationCheck { get; set; } = new TranslationCheck();

        public FixChip FixChip { get; set; } = new FixChip();

        public FlipSettings FlipSettings { get; set; } = new FlipSettings();

        public IntelligentMilling.IntelligentMillingProcessing IntelligentMilling { get; set; } = new IntelligentMilling.IntelligentMillingProcessing();

        public List<DowelFileSettings> DowelSettings { get; set; } = new List<DowelFileSettings>();

        public DrillRepetition DrillRepetition { get; set; } = new DrillRepetition();

        public PocketCalculation castPockets { get; set; } = new PocketCalculation();

        /// <summary>
        /// The values written back into the optimizer's results.
        /// </summary>
        public List<FeedbackOpti> OptimizerFeedback { get; set; } = new List<FeedbackOpti>();

        public IPocketCalc GetPocketCalculation() => castPockets;
    }

    /// <summary>
    /// Repeats the drillings that meet the condition.
    /// </summary>
    public class DrillRepetition
    {
        public bool Enable { get; set; }

        public string Condition { get; set; }
    }
}

namespace Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.Pockets
{
    /// <summary>
    /// The tool and depth (expressions) a part pocket is milled with.
    /// </summary>
    public class PartPocket
    {
        public bool Enable { get; set; } = true;

        public string Condition { get; set; }

        public string Tool { get; set; }

        public string Depth { get; set; }
    }

    public class PocketCalculation : IPocketCalc
    {
        public List<PartPocket> PartPockets { get; set; } = new List<PartPocket>();
    }
}

namespace Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.SplitFiles
{
    /// <summary>
    /// Splits the horizontal operations of a part into their own file.
    /// </summary>
    public class HorizontalSplit
    {
        public bool Enable { get; set; }

        public string Condition { get; set; }

        public string FileName { get; set; }
    }

    public class HorizontalSplitNesting : HorizontalSplit
    {
        /// <summary>
        /// The horizontal operations of a nested sheet get one file per part instead of one for the sheet.
        /// </summary>
        public bool IsNotCombinedNesting { get; set; }
    }
}

namespace Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.Mirroring
{
    public class MirrorCheck
    {
        public bool Enable { get; set; }

        public string Condition { get; set; }
    }
}

namespace Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.Rotations
{
    public class RotationCheck
    {
        public bool Enable { get; set; }

        public string Condition { get; set; }
    }
}

namespace Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.Translations
{
    public class TranslationCheck
    {
        public bool Enable { get; set; }

        public string Condition { get; set; }
    }
}

namespace Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.FixChips
{
    /// <summary>
    /// Fix-chip (hold-down) settings: small parts keep a chip to the sheet.
    /// </summary>
    public class FixChip
    {
        public bool Enable { get; set; }

        public string Condition { get; set; }

        public double Length { get; set; }
    }
}

namespace Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.Flipping
{
    /// <summary>
    /// When a part is turned over so that its bottom side is machined.
    /// </summary>
    public class FlipSettings
    {
        public bool Enable { get; set; }

        public string Condition { get; set; }
    }
}

namespace Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.IntelligentMilling
{
    public class IntelligentMillingProcessing
    {
        public bool Enable { get; set; }
    }
}

namespace Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.Bridging
{
    /// <summary>
    /// Bridges keep a small part joined to the sheet while its contour is milled.
    /// </summary>
    public class BridgeSettings
    {
        public bool Enable { get; set; }

        public string Condition { get; set; }

        public double Length { get; set; }

        public double Height { get; set; }
    }
}

namespace Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.Scrapping
{
    /// <summary>
    /// Cuts the skeleton (the scrap left around the nested parts) into pieces.
    /// </summary>
    public class SkeletonScrapCutting
    {
        public bool Enable { get; set; }

        /// <summary>
        /// The new version cuts all scrap itself; the old one needs steps with PocketScrap.
        /// </summary>
        public bool UseNewVersion { get; set; }
    }
}
