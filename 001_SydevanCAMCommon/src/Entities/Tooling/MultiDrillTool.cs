/*
 * Describes a multi-spindle drilling tool as a DrillTool with extra settings, each decorated for a
 * localized property editor and tagged with format names through LinkedFormat. Sub-drills live in
 * a SubDrillTools collection that can be filled directly or, during JSON deserialization, from a
 * semicolon-separated ToolList string. IsAllowed decides whether a hole of a given diameter,
 * requested under a given tool name, may be drilled with this tool. Clone goes through a protected
 * copy constructor that rebuilds SubDrills through CloneCollection rather than assigning it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.Json.Serialization;

using Sydevan.CAM.Common.Attributes;
using Sydevan.CAM.Common.Properties;
using Sydevan.CAM.Utilities.Attributes;
using Sydevan.CAM.Utilities.Processing;

namespace Sydevan.CAM.Common.Entities.Tooling;

public class MultiDrillTool : DrillTool
{
    /// <summary>
    /// When false, IsAllowed accepts a request only if its tool name matches Name.
    /// </summary>
    [LocalizedCategory (typeof (Resources), nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_UseByDefault_LocalizedCategory))]
    [Display (Order = 30, Name = nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_UseByDefault_Name), ResourceType = typeof (Resources), Description = nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_UseByDefault_Description))]
    [LinkedFormat ("AES", "EXCITECH", "WOODTRON", "ANDERSON")]
    public bool UseByDefault { get; set; }

    [LocalizedCategory (typeof (Resources), nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_NumberOfDrills_LocalizedCategory))]
    [Display (Name = nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_NumberOfDrills_Name), ResourceType = typeof (Resources), Description = nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_NumberOfDrills_Description))]
    [Icon("SvgImages/Chart/ChartType_RangeBar.svg")]
    [LinkedFormat ("AES", "EXCITECH")]
    public int NumberOfDrills { get; set; }

    [Display (AutoGenerateField = false)]
    [LocalizedCategory (typeof (Resources), nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_ReplacementTool_LocalizedCategory))]
    [LinkedFormat ("AES", "EXCITECH")]
    public string? ReplacementTool { get; set; }
    
    /// <summary>
    /// Having no getter, this is only ever written, and JsonInclude lets a deserializer set it.
    /// Non-empty input replaces SubDrills with one sub-drill per ';'-separated piece: "A;B" gives
    /// two entries named A and B, and "A;;B" gives three, the middle one with an empty name. Null
    /// or empty input leaves SubDrills untouched.
    /// </summary>
    [Display (Name = nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_ToolList_Name), ResourceType = typeof (Resources), Description = nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_ToolList_Description))]
    [LocalizedCategory (typeof (Resources), nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_ToolList_LocalizedCategory))]
    [LinkedFormat ("AES", "EXCITECH")]
    [Browsable (false)]
    [JsonInclude]
    public string? ToolList
    {
        set
        {
            if (!String.IsNullOrEmpty (value))
            {
                string [] subs = value.Split (new [] {';'});
                SubDrills = new (subs?.Select (x => new SubDrillTool () { Name = x }));
            }
        }
    }
    
    [Display (Name = nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_Dir_Name), ResourceType = typeof (Resources), Description = nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_Dir_Description))]
    [LocalizedCategory (typeof (Resources), nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_Dir_LocalizedCategory))]
    [LinkedFormat ("AES", "EXCITECH", "WOODTRON", "ANDERSON")]
    public Orientation Dir { get; set; }

    [LocalizedCategory (typeof (Resources), nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_Spacing_LocalizedCategory))]
    [Display (Name = nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_Spacing_Name), ResourceType = typeof (Resources), Description = nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_Spacing_Description))]
    [LinkedFormat ("AES", "EXCITECH", "WOODTRON", "ANDERSON")]
    public double Spacing { get; set; } = 32;

    [LocalizedCategory (typeof (Resources), nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_Tolerance_LocalizedCategory))]
    [Display (Name = nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_Tolerance_Name), ResourceType = typeof (Resources), Description = nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_Tolerance_Description))]
    [LinkedFormat ("AES", "EXCITECH", "WOODTRON", "ANDERSON")]
    public double Tolerance { get; set; } = 0.000001;
    
    /// <summary>
    /// Starts as an empty collection, so it is not null on a fresh instance. The ToolList setter
    /// and the copy constructor replace the whole instance rather than editing it, so code holding
    /// the old collection sees no change events.
    /// </summary>
    [Display (Description = nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_SubDrills_Description), Name = nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_SubDrills_Name), ResourceType = typeof (Resources))]
    [LocalizedCategory (typeof (Resources), nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_SubDrills_LocalizedCategory))]
    [LinkedFormat ("WOODTRON", "AES", "EXCITECH", "ANDERSON")]
    public SubDrillTools SubDrills { get; set; } = new ();

    [Display (Description = nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_UseAsBlock_Description), Name = nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_UseAsBlock_Name), ResourceType = typeof (Resources))]
    [LocalizedCategory (typeof (Resources), nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_UseAsBlock_LocalizedCategory))]
    [LinkedFormat ("WOODTRON", "ANDERSON")]
    public bool UseAsBlock { get; set; } = true;

    public MultiDrillTool () : base () 
    { }
    
    /// <summary>
    /// Copies each settable MultiDrillTool property after the base copy. ToolList has no getter and
    /// is not copied; its effect is already in SubDrills.
    /// </summary>
    protected MultiDrillTool (MultiDrillTool other)
    : base (other) 
    {
        UseByDefault = other.UseByDefault;
        NumberOfDrills = other.NumberOfDrills;
        Spacing = other.Spacing;
        Tolerance = other.Tolerance;
        ReplacementTool = other.ReplacementTool;
        Dir = other.Dir;
        SubDrills = other.SubDrills.CloneCollection <SubDrillTools, SubDrillTool> ();
        UseAsBlock = other.UseAsBlock;
    }

    /// <summary>
    /// Checks the name first. The diameter is then multiplied by unitConversionFactor and must
    /// either equal Diameter exactly or lie strictly between minDiameter and maxDiameter. A null
    /// toolName makes toolName?.Equals yield null, which is not true, so it is rejected unless
    /// UseByDefault is set. Example: 0.25 × 25.4 = 6.35; with Diameter 5, minDiameter 6 and
    /// maxDiameter 7 the range test accepts it, but a scaled value of exactly 6 or 7 is rejected.
    /// </summary>
    public bool IsAllowed (double diameter, string? toolName, double unitConversionFactor)
    {
        if (!UseByDefault && toolName?.Equals (Name) != true) return false;
        if (diameter * unitConversionFactor == Diameter) return true;
        if (diameter * unitConversionFactor > minDiameter && diameter * unitConversionFactor < maxDiameter) return true;
        
        return false; 
    }
    
    /// <summary>
    /// Because it constructs MultiDrillTool explicitly, a derived type must override Clone to be
    /// copied as its own type.
    /// </summary>
    public override object Clone () => new MultiDrillTool (this);
}

/// <summary>
/// The constructor that takes a sequence passes it straight to ObservableCollection, which throws
/// ArgumentNullException when given null.
/// </summary>
public class SubDrillTools : ObservableCollection<SubDrillTool>
{
    public SubDrillTools () : base ()
    { }
    
    public SubDrillTools (IEnumerable<SubDrillTool>? subdrills)
    : base (subdrills)
    { }

    /// <summary>
    /// Fixed text for the collection as a whole, regardless of its contents.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public override string ToString () => "Define subdrills";
}

public class SubDrillTool : ICloneable
{
    public string? Name { get; set; }

    public SubDrillTool () : base ()
    { }
    
    protected SubDrillTool (SubDrillTool subdrilltool)
    : base ()
    { 
        Name = subdrilltool.Name;
    }

    public object Clone () => new SubDrillTool (this);
    
    /// <summary>
    /// Falls back to "Defined subdrills" only when Name is null; an empty name is returned as is.
    /// </summary>
    public override string ToString () => this.Name ?? "Defined subdrills";
}
