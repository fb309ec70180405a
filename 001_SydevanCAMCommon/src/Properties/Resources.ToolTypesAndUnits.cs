/*
 * Exposes localized strings for tools, tool types, call types, units and tool direction
 * limitations as static read-only properties. There is also one binary resource. Each property
 * calls ResourceManager on every read, using resourceCulture as the culture and nameof of the
 * property itself as the key. A renamed property therefore looks up a renamed key, and the
 * matching resource entry must be renamed with it. Most keys follow a Namespace_Type_Member_Suffix
 * pattern with Name, Description or LocalizedCategory suffixes, so attributes elsewhere can
 * reference them by nameof.
 */
namespace Sydevan.CAM.Common.Properties;

public partial class Resources
{
    /// <summary>
    /// Holds the longer description for the SlowDownUpstairs member of TlFLeadIn. If no entry with
    /// this key exists for the culture or its fallbacks, GetString returns null instead of
    /// throwing.
    /// </summary>
    public static string Sydevan_CAM_Common_Entities_Tooling_TlFLeadIn_SlowDownUpstairs_Description =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_TlFLeadIn_SlowDownUpstairs_Description), resourceCulture);

    /// <summary>
    /// Name and Description keys come in pairs, one short label and one longer text for the same
    /// member.
    /// </summary>
    public static string Sydevan_CAM_Common_Entities_Tooling_TlFLeadIn_SlowDownUpstairs_Name =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_TlFLeadIn_SlowDownUpstairs_Name), resourceCulture);

    /// <summary>
    /// The Tool members each have three keys: Description, LocalizedCategory and Name. Every one is
    /// a separate lookup, so a missing entry affects only that one string.
    /// </summary>
    public static string Sydevan_CAM_Common_Entities_Tooling_Tool_Comment_Description =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Tool_Comment_Description), resourceCulture);

    /// <summary>
    /// LocalizedCategory holds the category label for the member. Nothing is stored in this class,
    /// so a change to resourceCulture shows up on the next read.
    /// </summary>
    public static string Sydevan_CAM_Common_Entities_Tooling_Tool_Comment_LocalizedCategory =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Tool_Comment_LocalizedCategory), resourceCulture);

    /// <summary>
    /// Only the key differs between these accessors, so a new member is added by copying the
    /// pattern and adding an entry with exactly this name.
    /// </summary>
    public static string Sydevan_CAM_Common_Entities_Tooling_Tool_Comment_Name =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Tool_Comment_Name), resourceCulture);

    /// <summary>
    /// Diameter uses the same three-key pattern as Comment.
    /// </summary>
    public static string Sydevan_CAM_Common_Entities_Tooling_Tool_Diameter_Description =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Tool_Diameter_Description), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Tooling_Tool_Diameter_LocalizedCategory =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Tool_Diameter_LocalizedCategory), resourceCulture);

    /// <summary>
    /// The key string must match the resource entry exactly, because ResourceManager matches
    /// case-sensitively by default.
    /// </summary>
    public static string Sydevan_CAM_Common_Entities_Tooling_Tool_Diameter_Name =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Tool_Diameter_Name), resourceCulture);

    /// <summary>
    /// GroupId follows the Description, LocalizedCategory and Name pattern.
    /// </summary>
    public static string Sydevan_CAM_Common_Entities_Tooling_Tool_GroupId_Description =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Tool_GroupId_Description), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Tooling_Tool_GroupId_LocalizedCategory =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Tool_GroupId_LocalizedCategory), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Tooling_Tool_GroupId_Name =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Tool_GroupId_Name), resourceCulture);

    /// <summary>
    /// ID keeps its uppercase spelling in the key, so the resource entry must be spelled ID as
    /// well.
    /// </summary>
    public static string Sydevan_CAM_Common_Entities_Tooling_Tool_ID_Description =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Tool_ID_Description), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Tooling_Tool_ID_LocalizedCategory =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Tool_ID_LocalizedCategory), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Tooling_Tool_ID_Name =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Tool_ID_Name), resourceCulture);

    /// <summary>
    /// IdOnMachine keeps its mixed casing in the key.
    /// </summary>
    public static string Sydevan_CAM_Common_Entities_Tooling_Tool_IdOnMachine_Description =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Tool_IdOnMachine_Description), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Tooling_Tool_IdOnMachine_LocalizedCategory =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Tool_IdOnMachine_LocalizedCategory), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Tooling_Tool_IdOnMachine_Name =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Tool_IdOnMachine_Name), resourceCulture);

    /// <summary>
    /// maxDiameter keeps its lowercase first letter in the key. Under the default case-sensitive
    /// lookup, an entry spelled MaxDiameter would not be found.
    /// </summary>
    public static string Sydevan_CAM_Common_Entities_Tooling_Tool_maxDiameter_Description =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Tool_maxDiameter_Description), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Tooling_Tool_maxDiameter_LocalizedCategory =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Tool_maxDiameter_LocalizedCategory), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Tooling_Tool_maxDiameter_Name =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Tool_maxDiameter_Name), resourceCulture);

    /// <summary>
    /// minDiameter has the same lowercase spelling rule as maxDiameter.
    /// </summary>
    public static string Sydevan_CAM_Common_Entities_Tooling_Tool_minDiameter_Description =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Tool_minDiameter_Description), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Tooling_Tool_minDiameter_LocalizedCategory =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Tool_minDiameter_LocalizedCategory), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Tooling_Tool_minDiameter_Name =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Tool_minDiameter_Name), resourceCulture);

    /// <summary>
    /// The final segment Name_Description reads oddly, but it is simply the Name member of Tool
    /// followed by the Description suffix.
    /// </summary>
    public static string Sydevan_CAM_Common_Entities_Tooling_Tool_Name_Description =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Tool_Name_Description), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Tooling_Tool_Name_LocalizedCategory =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Tool_Name_LocalizedCategory), resourceCulture);

    /// <summary>
    /// Here the Name member and the Name suffix combine into Name_Name.
    /// </summary>
    public static string Sydevan_CAM_Common_Entities_Tooling_Tool_Name_Name =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Tool_Name_Name), resourceCulture);

    /// <summary>
    /// RetractMode has all three keys, like the other Tool members.
    /// </summary>
    public static string Sydevan_CAM_Common_Entities_Tooling_Tool_RetractMode_Description =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Tool_RetractMode_Description), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Tooling_Tool_RetractMode_LocalizedCategory =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Tool_RetractMode_LocalizedCategory), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Tooling_Tool_RetractMode_Name =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Tool_RetractMode_Name), resourceCulture);

    /// <summary>
    /// Side has the three-key pattern too.
    /// </summary>
    public static string Sydevan_CAM_Common_Entities_Tooling_Tool_Side_Description =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Tool_Side_Description), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Tooling_Tool_Side_LocalizedCategory =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Tool_Side_LocalizedCategory), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Tooling_Tool_Side_Name =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Tool_Side_Name), resourceCulture);

    /// <summary>
    /// Spindle has the three-key pattern too.
    /// </summary>
    public static string Sydevan_CAM_Common_Entities_Tooling_Tool_Spindle_Description =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Tool_Spindle_Description), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Tooling_Tool_Spindle_LocalizedCategory =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Tool_Spindle_LocalizedCategory), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Tooling_Tool_Spindle_Name =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Tool_Spindle_Name), resourceCulture);

    /// <summary>
    /// ToolTypology has its own set of three keys, separate from the Type keys below.
    /// </summary>
    public static string Sydevan_CAM_Common_Entities_Tooling_Tool_ToolTypology_Description =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Tool_ToolTypology_Description), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Tooling_Tool_ToolTypology_LocalizedCategory =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Tool_ToolTypology_LocalizedCategory), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Tooling_Tool_ToolTypology_Name =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Tool_ToolTypology_Name), resourceCulture);

    /// <summary>
    /// Type has its own Description, LocalizedCategory and Name keys, distinct from the ToolType
    /// and Types groups that follow.
    /// </summary>
    public static string Sydevan_CAM_Common_Entities_Tooling_Tool_Type_Description =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Tool_Type_Description), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Tooling_Tool_Type_LocalizedCategory =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Tool_Type_LocalizedCategory), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Tooling_Tool_Type_Name =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Tool_Type_Name), resourceCulture);

    /// <summary>
    /// The ToolType group has only Name and Description keys, with no LocalizedCategory.
    /// </summary>
    public static string Sydevan_CAM_Common_Entities_Tooling_ToolType_Blind_Description =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_ToolType_Blind_Description), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Tooling_ToolType_Blind_Name =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_ToolType_Blind_Name), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Tooling_ToolType_CountersinkDrill_Description =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_ToolType_CountersinkDrill_Description), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Tooling_ToolType_CountersinkDrill_Name =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_ToolType_CountersinkDrill_Name), resourceCulture);

    /// <summary>
    /// None has its own Name and Description, so a caller that displays the None value gets
    /// localized text too.
    /// </summary>
    public static string Sydevan_CAM_Common_Entities_Tooling_ToolType_None_Description =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_ToolType_None_Description), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Tooling_ToolType_None_Name =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_ToolType_None_Name), resourceCulture);

    /// <summary>
    /// SpotFacingDrill has a Name and Description pair like the other ToolType members.
    /// </summary>
    public static string Sydevan_CAM_Common_Entities_Tooling_ToolType_SpotFacingDrill_Description =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_ToolType_SpotFacingDrill_Description), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Tooling_ToolType_SpotFacingDrill_Name =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_ToolType_SpotFacingDrill_Name), resourceCulture);

    /// <summary>
    /// Through is the last ToolType member here, with a Name and Description pair.
    /// </summary>
    public static string Sydevan_CAM_Common_Entities_Tooling_ToolType_Through_Description =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_ToolType_Through_Description), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Tooling_ToolType_Through_Name =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_ToolType_Through_Name), resourceCulture);

    /// <summary>
    /// The Types group also pairs Name and Description only. Its member list is separate from the
    /// ToolType group.
    /// </summary>
    public static string Sydevan_CAM_Common_Entities_Tooling_Types_CustomMilling_Description =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Types_CustomMilling_Description), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Tooling_Types_CustomMilling_Name =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Types_CustomMilling_Name), resourceCulture);

    /// <summary>
    /// Drill has a Name and Description pair like the other members of the Types group.
    /// </summary>
    public static string Sydevan_CAM_Common_Entities_Tooling_Types_Drill_Description =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Types_Drill_Description), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Tooling_Types_Drill_Name =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Types_Drill_Name), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Tooling_Types_Hinge_Description =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Types_Hinge_Description), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Tooling_Types_Hinge_Name =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Types_Hinge_Name), resourceCulture);

    /// <summary>
    /// HyperboloidMill has a Name and Description pair like the rest of the group.
    /// </summary>
    public static string Sydevan_CAM_Common_Entities_Tooling_Types_HyperboloidMill_Description =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Types_HyperboloidMill_Description), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Tooling_Types_HyperboloidMill_Name =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Types_HyperboloidMill_Name), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Tooling_Types_Milling_Description =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Types_Milling_Description), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Tooling_Types_Milling_Name =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Types_Milling_Name), resourceCulture);

    /// <summary>
    /// MultiDrill is a separate member from Drill, with its own pair of keys.
    /// </summary>
    public static string Sydevan_CAM_Common_Entities_Tooling_Types_MultiDrill_Description =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Types_MultiDrill_Description), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Tooling_Types_MultiDrill_Name =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Types_MultiDrill_Name), resourceCulture);

    /// <summary>
    /// Saw is the last member of the Types group.
    /// </summary>
    public static string Sydevan_CAM_Common_Entities_Tooling_Types_Saw_Description =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Types_Saw_Description), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Tooling_Types_Saw_Name =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Tooling_Types_Saw_Name), resourceCulture);

    /// <summary>
    /// The TypeOfCall group gives a Name and Description for each of its four members:
    /// CallIterative, CallToCall, CallToComponent and NoCall.
    /// </summary>
    public static string Sydevan_CAM_Common_Entities_TypeOfCall_CallIterative_Description =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_TypeOfCall_CallIterative_Description), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_TypeOfCall_CallIterative_Name =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_TypeOfCall_CallIterative_Name), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_TypeOfCall_CallToCall_Description =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_TypeOfCall_CallToCall_Description), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_TypeOfCall_CallToCall_Name =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_TypeOfCall_CallToCall_Name), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_TypeOfCall_CallToComponent_Description =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_TypeOfCall_CallToComponent_Description), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_TypeOfCall_CallToComponent_Name =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_TypeOfCall_CallToComponent_Name), resourceCulture);

    /// <summary>
    /// NoCall has text of its own, so a caller that displays this value gets a localized label too.
    /// </summary>
    public static string Sydevan_CAM_Common_Entities_TypeOfCall_NoCall_Description =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_TypeOfCall_NoCall_Description), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_TypeOfCall_NoCall_Name =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_TypeOfCall_NoCall_Name), resourceCulture);

    /// <summary>
    /// The Unit group covers Inch, MM and NA, each with a Name and Description pair.
    /// </summary>
    public static string Sydevan_CAM_Common_Entities_Unit_Inch_Description =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Unit_Inch_Description), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Unit_Inch_Name =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Unit_Inch_Name), resourceCulture);

    /// <summary>
    /// MM keeps its uppercase spelling in the key.
    /// </summary>
    public static string Sydevan_CAM_Common_Entities_Unit_MM_Description =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Unit_MM_Description), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Unit_MM_Name =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Unit_MM_Name), resourceCulture);

    /// <summary>
    /// NA is a member with its own pair of keys, like Inch and MM.
    /// </summary>
    public static string Sydevan_CAM_Common_Entities_Unit_NA_Description =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Unit_NA_Description), resourceCulture);

    public static string Sydevan_CAM_Common_Entities_Unit_NA_Name =>
        ResourceManager.GetString(nameof(Sydevan_CAM_Common_Entities_Unit_NA_Name), resourceCulture);

    /// <summary>
    /// This is the only non-string resource here. GetObject returns object, and the cast gives null
    /// when the entry is missing, but throws InvalidCastException if the stored resource is not a
    /// byte array.
    /// </summary>
    public static byte[] defaultSettings =>
        (byte[])ResourceManager.GetObject(nameof(defaultSettings), resourceCulture);

    /// <summary>
    /// The Tool_DirectionLimitation keys use a shorter naming pattern: the bare key holds the
    /// label, and a _Descr suffix holds the description instead of _Description.
    /// </summary>
    public static string Tool_DirectionLimitation_HLTR =>
        ResourceManager.GetString(nameof(Tool_DirectionLimitation_HLTR), resourceCulture);

    public static string Tool_DirectionLimitation_HLTR_Descr =>
        ResourceManager.GetString(nameof(Tool_DirectionLimitation_HLTR_Descr), resourceCulture);

    /// <summary>
    /// HRTL follows the same label and _Descr pairing as HLTR.
    /// </summary>
    public static string Tool_DirectionLimitation_HRTL =>
        ResourceManager.GetString(nameof(Tool_DirectionLimitation_HRTL), resourceCulture);

    public static string Tool_DirectionLimitation_HRTL_Descr =>
        ResourceManager.GetString(nameof(Tool_DirectionLimitation_HRTL_Descr), resourceCulture);

    /// <summary>
    /// NA has its own pair of keys in this group, separate from the Unit NA keys above.
    /// </summary>
    public static string Tool_DirectionLimitation_NA =>
        ResourceManager.GetString(nameof(Tool_DirectionLimitation_NA), resourceCulture);

    public static string Tool_DirectionLimitation_NA_Descr =>
        ResourceManager.GetString(nameof(Tool_DirectionLimitation_NA_Descr), resourceCulture);

    /// <summary>
    /// VBTT is paired with its _Descr key below.
    /// </summary>
    public static string Tool_DirectionLimitation_VBTT =>
        ResourceManager.GetString(nameof(Tool_DirectionLimitation_VBTT), resourceCulture);

    public static string Tool_DirectionLimitation_VBTT_Descr =>
        ResourceManager.GetString(nameof(Tool_DirectionLimitation_VBTT_Descr), resourceCulture);

    /// <summary>
    /// VTTB is the last label in the direction-limitation group.
    /// </summary>
    public static string Tool_DirectionLimitation_VTTB =>
        ResourceManager.GetString(nameof(Tool_DirectionLimitation_VTTB), resourceCulture);

    /// <summary>
    /// This is the description paired with VTTB. A missing entry yields null, as with every
    /// GetString lookup in this class.
    /// </summary>
    public static string Tool_DirectionLimitation_VTTB_Descr =>
        ResourceManager.GetString(nameof(Tool_DirectionLimitation_VTTB_Descr), resourceCulture);
}
