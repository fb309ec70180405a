/*
 * Describes a drilling tool as public auto-properties layered on Tool: speeds, feeds, distances,
 * offsets and enum modes, each tied to Resources keys through LocalizedCategory and, all but
 * fixedDepth, through Display and a LinkedFormat list of format names. No property checks or
 * limits its value, so any double, int, string or enum value is stored as given. Clone calls the
 * protected copy constructor, which first passes the source to the base constructor and then
 * copies every property declared here; HingeTool chains to that same constructor to extend the
 * copy.
 */
using Sydevan.CAM.Common.Attributes;
using Sydevan.CAM.Common.Properties;
using Sydevan.CAM.Utilities.Attributes;
using Sydevan.CAM.Utilities.Interfaces;
using Sydevan.Tools.Math2D;

using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;

namespace Sydevan.CAM.Common.Entities.Tooling
{
    /// <summary>
    /// This class represents a drill
    /// </summary>
	public class DrillTool : Tool
	{
		/// <summary>
		/// Speed of the drill
		/// </summary>
		/// 
		[Display(Order = 20, Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_drillSpeed_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_drillSpeed_Description), ResourceType = typeof(Resources))]
		[LocalizedCategory(typeof(Resources), nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_drillSpeed_LocalizedCategory))]
		[Sydevan.CAM.Utilities.Attributes.LinkedFormat(new string[] { "AES", "GCODE", "THERMWOOD", "EXCITECH", "K45", "FANUC", "XCS", "KDT", "TLF", "FMC", "WOODTRON", "ANDERSON", "CIX", "GENERICGCODE", "FORMAT4" })]
		public double drillSpeed { get; set; }
		/// <summary>
		/// Feed of the drill
		/// </summary>
		/// 
		[Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_DrillFeed_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_DrillFeed_Description), ResourceType = typeof(Resources))]
		[LocalizedCategory(typeof(Resources), nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_DrillFeed_LocalizedCategory))]
		[Sydevan.CAM.Utilities.Attributes.LinkedFormat(new string[] { "AES", "GCODE", "THERMWOOD", "EXCITECH", "K45", "FANUC", "XCS", "TPA", "KDT", "TLF", "FMC", "SYNTEC", "WOODTRON", "ANDERSON", "CIX", "GENERICGCODE", "FORMAT4" })]
		public double DrillFeed { get; set; }

		/// <summary>
		/// Entry/Exit distance for Drill operation
		/// </summary>
		/// 
		[Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_LeadInDistance_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_LeadInDistance_Description), ResourceType = typeof(Resources))]
		[LocalizedCategory(typeof(Resources), nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_LeadInDistance_LocalizedCategory))]
		[Sydevan.CAM.Utilities.Attributes.LinkedFormat(new string[] { "AES", "GCODE", "THERMWOOD", "EXCITECH", "K45", "FANUC", "KDT", "SYNTEC", "WOODTRON", "ANDERSON", "GENERICGCODE", "FORMAT4" })]
		public double LeadInDistance { get; set; }

		/// <summary>
		/// Rotation of the drill
		/// </summary>
		/// 
		[Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_Rotation_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_Rotation_Description), ResourceType = typeof(Resources))]
		[LocalizedCategory(typeof(Resources), nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_Rotation_LocalizedCategory))]
		[Sydevan.CAM.Utilities.Attributes.LinkedFormat(new string[] { "AES", "GCODE", "THERMWOOD", "EXCITECH", "K45", "FANUC", "KDT", "TLF", "GENERICGCODE", "FORMAT4" })]
		public DirectionOfRotation Rotation { get; set; }

		/// <summary>
		/// Drill operation mode for MPR
		/// </summary>
		/// 
		[Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_drillMode_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_drillMode_Description), ResourceType = typeof(Resources))]
		[LocalizedCategory(typeof(Resources), nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_drillMode_LocalizedCategory))]
		[Icon("SvgImages/Dashboards/WeightedPies.svg")]
		[Sydevan.CAM.Utilities.Attributes.LinkedFormat(new string[] { "MPR" })]
		public DrillMode drillMode { get; set; }

		/// <summary>
		/// Drill operation on Thw X axis
		/// </summary>
		/// 
		[LocalizedCategory(typeof(Resources), nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_HorDrill_LocalizedCategory))]
		[Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_HorDrill_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_HorDrill_Description), ResourceType = typeof(Resources))]
		[Sydevan.CAM.Utilities.Attributes.LinkedFormat(new string[] { "CIX" })]
		public bool HorDrill { get; set; }

		/// <summary>
		/// Safety Distance
		/// </summary>
		/// 
		[Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_SafetyDistance_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_SafetyDistance_Description), ResourceType = typeof(Resources))]
		[LocalizedCategory(typeof(Resources), nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_SafetyDistance_LocalizedCategory))]
		[Sydevan.CAM.Utilities.Attributes.LinkedFormat(new string[] { "EXCITECH" })]
		public double SafetyDistance { get; set; }

		/// <summary>
		/// Type of Drill
		/// </summary>
		/// 
		[Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_drillType_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_drillType_Description), ResourceType = typeof(Resources))]
		[LocalizedCategory(typeof(Resources), nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_drillType_LocalizedCategory))]
		[Icon("SvgImages/Dashboards/WeightedPies.svg")]
		[Sydevan.CAM.Utilities.Attributes.LinkedFormat(new string[] { "XCS", "SCM", "FORMAT4" })]
		public ToolType drillType { get; set; }

		/// <summary>
		/// Fixed depth
		/// </summary>
		/// 
		[Browsable(false)]
		[LocalizedCategory(typeof(Resources), "Advanced")]
		public double fixedDepth { get; set; }
		/// <summary>
		/// OffSetX
		/// </summary>
		/// 
		[Display(Order = 31, Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_OffSetX_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_OffSetX_Description), ResourceType = typeof(Resources))]
		[LocalizedCategory(typeof(Resources), nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_OffSetX_LocalizedCategory))]
		[Icon("SvgImages/Dashboards/Relations.svg")]
        [Sydevan.CAM.Utilities.Attributes.LinkedFormat(new string[] { "WOODTRON", "ANDERSON", "GENERICGCODE" })]
        public double OffSetX { get; set; }
		/// <summary>
		/// OffSetY
		/// </summary>
		/// 
		[Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_OffSetY_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_OffSetY_Description), ResourceType = typeof(Resources))]
		[LocalizedCategory(typeof(Resources), nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_OffSetY_LocalizedCategory))]
		[Sydevan.CAM.Utilities.Attributes.LinkedFormat(new string[] { "WOODTRON", "ANDERSON", "GENERICGCODE" })]
		public double OffSetY { get; set; }

		/// <summary>
		/// Home Position
		/// </summary>
		/// 
		[Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_HomeZ_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_HomeZ_Description), ResourceType = typeof(Resources))]
		[LocalizedCategory(typeof(Resources), nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_HomeZ_LocalizedCategory))]
		[Sydevan.CAM.Utilities.Attributes.LinkedFormat(new string[] { "AES" })]
		public string HomeZ { get; set; } = "0";
		/// <summary>
		/// Speed mode of the drill
		/// </summary>
		/// 
		[Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_SpeedMode_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_SpeedMode_Description))]
		[LocalizedCategory(typeof(Resources), (nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_SpeedMode_LocalizedCategory)))]
		[Icon("SvgImages/Dashboards/WeightedPies.svg")]
		[Sydevan.CAM.Utilities.Attributes.LinkedFormat(new string[] { "MPR" })]
		public DrillSpeedMode SpeedMode { get; set; } = DrillSpeedMode.Fast;
		/// <summary>
		/// Flag for HOP
		/// </summary>
		/// 
		[Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_Flag_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_Flag_Description), ResourceType = typeof(Resources))]
		[LocalizedCategory(typeof(Resources), nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_Flag_LocalizedCategory))]
		[Sydevan.CAM.Utilities.Attributes.LinkedFormat(new string[] { "HOP" })]
		public int Flag { get; set; } = 10;
		/// <summary>
		/// Lead In/Out for TLF
		/// </summary>
		/// 
		[Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_LeadDrill_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_LeadDrill_Description), ResourceType = typeof(Resources))]
		[LocalizedCategory(typeof(Resources), nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillTool_LeadDrill_LocalizedCategory))]
		[Icon("SvgImages/Dashboards/WeightedPies.svg")]
		[Sydevan.CAM.Utilities.Attributes.LinkedFormat(new string[] { "TLF" })]
		public TlFLeadIn LeadDrill { get; set; } = TlFLeadIn.SlowDownUpstairs;

		/// <summary>
		/// Leaves numeric, bool and enum properties at their type defaults (0, false, the enum's
		/// zero value) except those with initializers: HomeZ starts as the string "0", SpeedMode as
		/// Fast, Flag as 10 and LeadDrill as SlowDownUpstairs.
		/// </summary>
		public DrillTool() { }

		/// <summary>
		/// Protected, so copies are made through Clone or through a derived copy constructor such
		/// as HingeTool's. Property initializers run first, then the base constructor, then this
		/// body, so each default is overwritten here by the source's value; a property added to
		/// this class must also be copied here or a clone will carry its default instead.
		/// </summary>
		protected DrillTool(DrillTool other)
			: base(other)
		{
			// Every value copied in this body is a double, int, bool, enum or immutable string, so the clone shares
			// no mutable state with the source for these settings.
			DrillFeed = other.DrillFeed;
			// SpeedMode and Flag have non-zero initializers, so leaving these out would give the
			// clone Fast and 10 rather than the source's values.
			SpeedMode = other.SpeedMode;
			drillMode = other.drillMode;
			// The this. prefix here and on later lines changes nothing; it refers to the same
			// properties as the unprefixed assignments.
			this.drillSpeed = other.drillSpeed;
			this.LeadInDistance = other.LeadInDistance;
			// Rotation and drillType are enums with no initializer, so until these lines run the
			// clone holds the enum's zero value rather than the source's choice.
			Rotation = other.Rotation;
			HorDrill = other.HorDrill;
			Flag = other.Flag;
			// LeadDrill starts as SlowDownUpstairs, so without this line a clone of a tool set to
			// another value would quietly revert to it.
			LeadDrill = other.LeadDrill;
			SafetyDistance = other.SafetyDistance;
			drillType = other.drillType;
			// fixedDepth is hidden from property browsing by Browsable(false) but is still copied,
			// so a clone keeps a value that was set only through code.
			this.fixedDepth = other.fixedDepth;
			this.OffSetX = other.OffSetX;
			this.OffSetY = other.OffSetY;
			// A source whose HomeZ was set to null passes that null on; the clone does not fall
			// back to the "0" initializer.
			HomeZ = other.HomeZ;
		}
		/// <summary>
		/// Overrides Tool's Clone so that a DrillTool held as a Tool still clones into a DrillTool;
		/// the result is typed object, so callers cast it back.
		/// </summary>
		public override object Clone()
		{
			// Passing this to the protected copy constructor builds the new instance's base part
			// through Tool's constructor and then copies the drill settings; HingeTool overrides
			// Clone again because this line alone would build a plain DrillTool and drop the hinge
			// values.
			return new DrillTool(this);
		}
	}
}
