using Sydevan.CAM.Common.Attributes;
using Sydevan.CAM.Common.Properties;
using Sydevan.CAM.Utilities.Attributes;
using Sydevan.CAM.Utilities.Processing;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Sydevan.CAM.Common.Entities.Tooling
{
    /// <summary>
    /// Tools used in milling process.
    /// </summary>
    public class CustomMillingTool : MillingTool
    {
        //----------------------------------------------------------------------
        /// Initializes a new instance of the <see cref="CustomMillingTool"/> class.
        public CustomMillingTool() { }

        //----------------------------------------------------------------------

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomMillingTool"/> class.
        /// </summary>
        /// <param name="other">Other.</param>
        protected CustomMillingTool(CustomMillingTool other) : base(other)
        {
            // The lead lists and their lead draws are cloned, so the clone and the original do not
            // share the same lists or rows.
            LeadInDefinition = other.LeadInDefinition.CloneCollection<List<LeadDraw>, LeadDraw>();
            LeadOutDefinition = other.LeadOutDefinition.CloneCollection<List<LeadDraw>, LeadDraw>();
            CustomMillingDir = other.CustomMillingDir;
        }
        //----------------------------------------------------------------------

        /// <summary>
        /// Clone this instance.
        /// </summary>
        public override object Clone()
        {
            return new CustomMillingTool(this);
        }
        
        /// <summary>
        ///     Lead-in definition
        /// </summary>
        [Display(Order = 31,
            Name = "Sydevan_CAM_Common_Entities_Tooling_CustomMillingTool_LeadInDefinition_Name",
            Description = "Sydevan_CAM_Common_Entities_Tooling_CustomMillingTool_LeadInDefinition_Description",
            ResourceType = typeof(Resources))]
        [LocalizedCategory(
            typeof(Resources),
            "Sydevan_CAM_Common_Entities_Tooling_CustomMillingTool_LeadInDefinition_LocalizedCategory")]
        [Icon("SvgImages/XAF/Action_Inline_New.svg")]
        [Browsable(false)]
        public List<LeadDraw> LeadInDefinition { get; set; } = new List<LeadDraw>();
        
        /// <summary>
        ///     Lead-out definition
        /// </summary>
        [Display(Order = 32,
            Name = "Sydevan_CAM_Common_Entities_Tooling_CustomMillingTool_LeadOutDefinition_Name",
            Description = "Sydevan_CAM_Common_Entities_Tooling_CustomMillingTool_LeadOutDefinition_Description",
            ResourceType = typeof(Resources))]
        [LocalizedCategory(
            typeof(Resources),
            "Sydevan_CAM_Common_Entities_Tooling_CustomMillingTool_LeadOutDefinition_LocalizedCategory")]
        [Icon("SvgImages/XAF/Action_Inline_New.svg")]
        [Browsable(false)]
        public List<LeadDraw> LeadOutDefinition { get; set; } = new List<LeadDraw>();

        /// <summary>
        ///     Custom milling direction
        /// </summary>
        [Display(Order = 30,
            Name = "Sydevan_CAM_Common_Entities_Tooling_CustomMillingTool_CustomMillingDir_Name",
            Description = "Sydevan_CAM_Common_Entities_Tooling_CustomMillingTool_CustomMillingDir_Description",
            ResourceType = typeof(Resources))]
        [LocalizedCategory(
            typeof(Resources),
            "Sydevan_CAM_Common_Entities_Tooling_CustomMillingTool_CustomMillingDir_LocalizedCategory")]
        [Icon("SvgImages/XAF/Action_Inline_New.svg")]
        public CustomMillingDirection CustomMillingDir { get; set; } = CustomMillingDirection.ClockWise;
    }
}
