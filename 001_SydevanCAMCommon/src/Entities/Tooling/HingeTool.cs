/*
 * Extends the drilling tool with the geometry of a hinge (butterfly) cutter: two radii, two
 * deltas, four machine IDs keyed by angle, and a Tolerance that defaults to 0.01. IsValid compares
 * the four geometry values against requested ones, each within Tolerance, so a caller can tell
 * whether this tool matches a required hinge shape. Cloning reuses the DrillTool chain: Clone
 * calls the protected copy constructor, which hands the source to DrillTool's copy constructor
 * before copying the hinge values.
 */
using Sydevan.CAM.Common.Attributes;
using Sydevan.CAM.Common.Properties;
using Sydevan.CAM.Utilities.Attributes;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Sydevan.CAM.Common.Entities.Tooling
{
    /// <summary>
    /// This class represents a butterfly tool
    /// </summary>
    public class HingeTool : DrillTool, ICloneable
    {
        /// <summary>
        /// Small radius of the butterfly
        /// </summary>
        /// 
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_HingeTool_SmallRadius_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_HingeTool_SmallRadius_Description), ResourceType = typeof(Resources))]
        [Icon("SvgImages/XAF/ModelEditor_Action_Modules.svg")]
        [Sydevan.CAM.Utilities.Attributes.LinkedFormat(new string[] { "WOODTRON" })]
        [LocalizedCategory(typeof(Resources), nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_HingeTool_SmallRadius_LocalizedCategory))]
        public double SmallRadius { get; set; }
        /// <summary>
        /// Big radius of the butterfly
        /// </summary>
        /// 
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_HingeTool_BigRadius_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_HingeTool_BigRadius_Description), ResourceType = typeof(Resources))]
        [LocalizedCategory(typeof(Resources), nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_HingeTool_BigRadius_LocalizedCategory))]
        public double BigRadius { get; set; }


        /// <summary>
        /// Delta of the small radius
        /// </summary>
        /// 
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_HingeTool_DeltaSmall_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_HingeTool_DeltaSmall_Description), ResourceType = typeof(Resources))]
        [LocalizedCategory(typeof(Resources), nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_HingeTool_DeltaSmall_LocalizedCategory))]
        public double DeltaSmall { get; set; }
        /// <summary>
        /// Delta between the big and the small radius
        /// </summary>
        /// 
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_HingeTool_DeltaBigSmall_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_HingeTool_DeltaBigSmall_Description), ResourceType = typeof(Resources))]
        [LocalizedCategory(typeof(Resources), nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_HingeTool_DeltaBigSmall_LocalizedCategory))]
        public double DeltaBigSmall { get; set; }


        /// <summary>
        /// ID pf the hinge on the 0° side
        /// </summary>
        /// 
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_HingeTool_IdOnMachine0_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_HingeTool_IdOnMachine0_Description), ResourceType = typeof(Resources))]
        [Icon("SvgImages/Dashboards/GaugeStyleFullCircular.svg")]
        [Sydevan.CAM.Utilities.Attributes.LinkedFormat(new string[] { "WOODTRON" })]
        [LocalizedCategory(typeof(Resources), nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_HingeTool_IdOnMachine0_LocalizedCategory))]
        public string IdOnMachine0 { get; set; }
        /// <summary>
        /// ID pf the hinge on the 90° side
        /// </summary>
        /// 
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_HingeTool_IdOnMachine90_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_HingeTool_IdOnMachine90_Description), ResourceType = typeof(Resources))]
        [Sydevan.CAM.Utilities.Attributes.LinkedFormat(new string[] { "WOODTRON" })]
        [LocalizedCategory(typeof(Resources), nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_HingeTool_IdOnMachine90_LocalizedCategory))]
        public string IdOnMachine90 { get; set; }
        /// <summary>
        /// ID pf the hinge on the 180° side
        /// </summary>
        /// 
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_HingeTool_IdOnMachine180_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_HingeTool_IdOnMachine180_Description), ResourceType = typeof(Resources))]
        [Sydevan.CAM.Utilities.Attributes.LinkedFormat(new string[] { "WOODTRON" })]
        [LocalizedCategory(typeof(Resources), nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_HingeTool_IdOnMachine180_LocalizedCategory))]
        public string IdOnMachine180 { get; set; }
        /// <summary>
        /// ID pf the hinge on the 270° side
        /// </summary>
        /// 
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_HingeTool_IdOnMachine270_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_HingeTool_IdOnMachine270_Description), ResourceType = typeof(Resources))]
        [Sydevan.CAM.Utilities.Attributes.LinkedFormat(new string[] { "WOODTRON" })]
        [LocalizedCategory(typeof(Resources), nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_HingeTool_IdOnMachine270_LocalizedCategory))]
        public string IdOnMachine270 { get; set; }

        /// <summary>
        /// Tolérance qui permet de vérifier une outillage (0.01 par défaut)
        /// </summary>
        /// 
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_HingeTool_Tolerance_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_HingeTool_Tolerance_Description), ResourceType = typeof(Resources))]
        [LocalizedCategory(typeof(Resources), nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_HingeTool_Tolerance_LocalizedCategory))]
        public double Tolerance { get; set; } = 0.01;

        /// <summary>
        /// Leaves radii and deltas at 0, the four IDs null and Tolerance at 0.01, so a fresh
        /// instance passes IsValid only when every requested value lies within 0.01 of zero.
        /// </summary>
        public HingeTool() { }

        /// <summary>
        /// DrillTool's protected copy constructor runs first and copies the drill settings; this
        /// body then adds the hinge-only values, so a property added to this class needs its own
        /// line here or clones will lose it.
        /// </summary>
        protected HingeTool(HingeTool hingetool)
            : base(hingetool)
        {
            SmallRadius = hingetool.SmallRadius;
            BigRadius = hingetool.BigRadius;
            DeltaSmall = hingetool.DeltaSmall;
            DeltaBigSmall = hingetool.DeltaBigSmall;
            // The IDs are strings, so the clone holds the same string instances as the source; IDs
            // that are null stay null.
            IdOnMachine0 = hingetool.IdOnMachine0;
            IdOnMachine90 = hingetool.IdOnMachine90;
            IdOnMachine180 = hingetool.IdOnMachine180;
            IdOnMachine270 = hingetool.IdOnMachine270;
            // Copying Tolerance matters for IsValid: without it the clone would fall back to 0.01
            // and could accept or reject shapes differently from its source.
            Tolerance = hingetool.Tolerance;
        }

        /// <summary>
        /// Vérifie si ce outillage est en accord avec un outillage défini
        /// </summary>
        /// <param name="smallRadius"></param>
        /// <param name="bigRadius"></param>
        /// <param name="deltaSmall"></param>
        /// <param name="deltaBig"></param>
        /// <returns></returns>
        public bool IsValid(double smallRadius, double bigRadius, double deltaSmall, double deltaBig)
        {
            // All four differences must be strictly less than Tolerance, and the && chain stops at
            // the first that is not. Example with Tolerance 0.01: SmallRadius 17.5 against 17.505
            // differs by 0.005 and passes, but BigRadius 35 against 35.02 differs by 0.02 and the
            // call returns false. A Tolerance of 0 or less, or any NaN argument, makes the call
            // return false. The deltaBig argument is compared with DeltaBigSmall.
            return Math.Abs(SmallRadius - smallRadius) < Tolerance
                && Math.Abs(BigRadius - bigRadius) < Tolerance
                && Math.Abs(DeltaSmall - deltaSmall) < Tolerance
                && Math.Abs(DeltaBigSmall - deltaBig) < Tolerance;
        }

        /// <summary>
        /// Overrides DrillTool's Clone; without it, cloning a HingeTool would run DrillTool's
        /// version and return a plain DrillTool with no hinge values.
        /// </summary>
        public override object Clone()
        {
            // The copy runs through the base constructor, then DrillTool's and then HingeTool's
            // assignments, so the result carries both drill and hinge settings.
            return new HingeTool(this);
        }
    }
}
