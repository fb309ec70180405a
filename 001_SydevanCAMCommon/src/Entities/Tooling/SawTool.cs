/*
 * Describes a saw blade as a Tool with settings for rotation, lead-in and lead-out, feeds, safety
 * distance, width, overlap, direction limitation and exploding. Each setting is decorated with
 * localized display metadata, and all except SawWidth also carry a LinkedFormat list of format
 * names. The class has no logic beyond copying. Clone builds a new SawTool through the protected
 * copy constructor, which lets the base Tool copy its own members first and then copies each of
 * the eleven properties declared here.
 */
using System.ComponentModel.DataAnnotations;

using Sydevan.CAM.Common.Attributes;
using Sydevan.CAM.Common.Properties;
using Sydevan.CAM.Utilities.Attributes;

namespace Sydevan.CAM.Common.Entities.Tooling;

public class SawTool : Tool
{
    /// <summary>
    /// Typed by the DirectionOfRotation enum, so a new instance holds that enum's default value
    /// until it is set.
    /// </summary>
    [Display (Name = nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_SawTool_dirRotation_Name), Description = nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_SawTool_dirRotation_Description), ResourceType = typeof (Resources))]
    [LocalizedCategory (typeof (Resources), nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_SawTool_dirRotation_LocalizedCategory))]
    [LinkedFormat ("AES", "GCODE", "THERMWOOD", "TLF", "EXCITECH", "WOODTRON", "GENERICGCODE", "FORMAT4")]
    public DirectionOfRotation dirRotation { get; set; }
    
    #region Add EXCITECH Functions

    #region Rotation

    /// <summary>
    /// Has no initializer, so it reads 0 until set.
    /// </summary>
    [Display (Name = nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_SawTool_RotationSpeed_Name), ResourceType = typeof (Resources), Description = nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_SawTool_RotationSpeed_Description))]
    [LocalizedCategory (typeof (Resources), nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_SawTool_RotationSpeed_LocalizedCategory))]
    [LinkedFormat ("AES", "GCODE", "THERMWOOD", "TPA", "XCS", "CIX", "TLF", "FMC", "EXCITECH", "WOODTRON", "CIX", "GENERICGCODE", "FORMAT4")]
    public double RotationSpeed { get; set; }

    #endregion

    /// <summary>
    /// Uses the same icon as LeadOut.
    /// </summary>
    [Display (Name = nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_SawTool_LeadIn_Name), Description = nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_SawTool_LeadIn_Description), ResourceType = typeof (Resources))]
    [LocalizedCategory (typeof (Resources), nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_SawTool_LeadIn_LocalizedCategory))]
    [Icon("SvgImages/XAF/Action_Inline_New.svg")]
    [LinkedFormat ("AES", "GCODE", "THERMWOOD", "XCS", "TLF", "FMC", "GENERICGCODE")]
    public double LeadIn { get; set; }
        
    /// <summary>
    /// Order = 20 is the only explicit display order among these properties, so editors that honor
    /// Order place it by that value.
    /// </summary>
    [Display (Order = 20, Name = nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_SawTool_MachiningFeed_Name), Description = nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_SawTool_MachiningFeed_Description), ResourceType = typeof (Resources))]
    [LocalizedCategory (typeof (Resources), nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_SawTool_MachiningFeed_LocalizedCategory))]
    [Icon("SvgImages/Dashboards/WeightedPies.svg")]
    [LinkedFormat ("XCS", "MPR", "EXCITECH", "WOODTRON", "CIX", "GENERICGCODE", "FORMAT4")]
    public double MachiningFeed { get; set; }
    
    /// <summary>
    /// Kept separate from MachiningFeed; nothing in this class derives one from the other.
    /// </summary>
    [Display (Name = nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_SawTool_LeadinMachiningFeed_Name), Description = nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_SawTool_LeadinMachiningFeed_Description), ResourceType = typeof (Resources))]
    [LocalizedCategory (typeof (Resources), nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_SawTool_LeadinMachiningFeed_LocalizedCategory))]
    [LinkedFormat ("WOODTRON", "CIX", "TLF", "GENERICGCODE", "FORMAT4")]
    public double LeadinMachiningFeed { get; set; }
    
    /// <summary>
    /// Defaults to false. Its LinkedFormat list matches Overlap's except for FORMAT4, which only
    /// Overlap carries.
    /// </summary>
    [Display (Name = nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_SawTool_Explode_Name), Description = nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_SawTool_Explode_Description), ResourceType = typeof (Resources))]
    [LocalizedCategory (typeof (Resources), nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_SawTool_Explode_LocalizedCategory))]
    [Icon("SvgImages/Dashboards/BandedRows.svg")]
    [LinkedFormat ("DXF", "HOP", "TPA", "CIX", "Thermwood", "XXL", "XCS", "AES", "FMC", "FANUC", "KOCH", "EXCITECH", "K45", "ELIX", "MPRXE", "WOODTRON", "GENERICGCODE")]
    public bool Explode { get; set; }

    /// <summary>
    /// Tagged only for EXCITECH and WOODTRON.
    /// </summary>
    [Display (Name = nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_SawTool_SafetyDistance_Name), Description = nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_SawTool_SafetyDistance_Description), ResourceType = typeof (Resources))]
    [LocalizedCategory (typeof (Resources), nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_SawTool_SafetyDistance_LocalizedCategory))]
    [LinkedFormat ("EXCITECH", "WOODTRON")]
    public double SafetyDistance { get; set; }
    
    [Display (Name = nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_SawTool_LeadOut_Name), Description = nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_SawTool_LeadOut_Description), ResourceType = typeof (Resources))]
    [LocalizedCategory (typeof (Resources), nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_SawTool_LeadOut_LocalizedCategory))]
    [Icon("SvgImages/XAF/Action_Inline_New.svg")]
    [LinkedFormat ("EXCITECH", "GENERICGCODE")]
    public double LeadOut { get; set; }

    /// <summary>
    /// Dirlimitation: Blade can only be used along specific path
    /// </summary>

    [Display (Name = nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_SawTool_DirLimitation_Name), Description = nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_SawTool_DirLimitation_Description), ResourceType = typeof (Resources))]
    [LocalizedCategory (typeof (Resources), nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_SawTool_DirLimitation_LocalizedCategory))]
    [LinkedFormat ("EXCITECH", "GENERICGCODE")]
    public DirectionLimitation DirLimitation { get; set; }

    /// <summary>
    /// Unlike every other property here, it has no LinkedFormat attribute.
    /// </summary>
    [Display (Name = nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_SawTool_SawWidth_Name), Description = nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_SawTool_SawWidth_Description), ResourceType = typeof (Resources))]
    [LocalizedCategory (typeof (Resources), nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_SawTool_SawWidth_LocalizedCategory))]
    public double SawWidth { get; set; }
    
    /// <summary>
    /// The only property with an initializer: a new SawTool starts with Overlap 1, while every
    /// other numeric setting starts at 0.
    /// </summary>
    [Display (Name = nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_SawTool_Overlap_Name), Description = nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_SawTool_Overlap_Description), ResourceType = typeof (Resources))]
    [LocalizedCategory (typeof (Resources), nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_SawTool_Overlap_LocalizedCategory))]
    [LinkedFormat ("DXF", "HOP", "TPA", "CIX", "Thermwood", "XXL", "XCS", "AES", "FMC", "FANUC", "KOCH", "EXCITECH", "K45", "ELIX", "MPRXE", "WOODTRON", "GENERICGCODE", "FORMAT4")]
    public double Overlap { get; set; } = 1;

    #endregion

    #region Implementations

    /// <summary>
    /// Leaves each property at its initializer or default: Overlap is 1, and the rest are zero,
    /// false or the enum default.
    /// </summary>
    public SawTool () : base ()
    { }

    /// <summary>
    /// Copy constructor behind Clone. Every property added to the class has to
    /// be copied here too.
    /// </summary>
    protected SawTool (SawTool other)
    : base (other) 
    {
        // Plain assignments are enough because every property here is a double, bool or enum
        // value, so the copy shares nothing mutable with the source.
        dirRotation = other.dirRotation;
        RotationSpeed = other.RotationSpeed;
        LeadIn = other.LeadIn;
        LeadOut = other.LeadOut;
        SafetyDistance = other.SafetyDistance;
        SawWidth = other.SawWidth;
        Overlap = other.Overlap;
        Explode = other.Explode;
        MachiningFeed = other.MachiningFeed;
        LeadinMachiningFeed = other.LeadinMachiningFeed;
        DirLimitation = other.DirLimitation;
    }
    
    /// <summary>
    /// Because it constructs SawTool explicitly, a derived saw type must override Clone itself, or
    /// its copies come back as plain SawTool.
    /// </summary>
    public override object Clone () => new SawTool (this);

    #endregion
}
