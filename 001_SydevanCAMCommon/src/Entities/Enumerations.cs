/*
 * Shared enumerations for the entities: rotation steps, variable and value kinds, quadrants,
 * turning direction, units, part sides, header and footer sections, call kinds, SQL export and
 * execution modes, and tool kinds. Most members carry a Display attribute whose Name and
 * Description are keys into Resources, so the text users see comes from resources and not from the
 * member name. Members without an explicit number take 0, 1, 2 and so on in declaration order, so
 * reordering them changes their numeric values.
 */
namespace Sydevan.CAM.Common.Entities
{
    using System.ComponentModel.DataAnnotations;
    using Sydevan.CAM.Common.Properties;

    /// <summary>
    /// The number stored is the position 0 to 3, not the angle in degrees. Casting oneEighty to int
    /// gives 2, not 180.
    /// </summary>
    public enum RotationAngle
    {
        [Display(Name = "Sydevan_CAM_Common_Entities_RotationAngle_none_Name", ResourceType = typeof(Resources), Description = "Sydevan_CAM_Common_Entities_RotationAngle_none_Description")]
        none = 0,

        [Display(Name = "Sydevan_CAM_Common_Entities_RotationAngle_ninety_Name",     ResourceType = typeof(Resources), Description = "Sydevan_CAM_Common_Entities_RotationAngle_ninety_Description")]
        ninety = 1,

        [Display(Name = "Sydevan_CAM_Common_Entities_RotationAngle_oneEighty_Name",  ResourceType = typeof(Resources), Description = "Sydevan_CAM_Common_Entities_RotationAngle_oneEighty_Description")]
        oneEighty = 2,

        [Display(Name = "Sydevan_CAM_Common_Entities_RotationAngle_twoSeventy_Name", ResourceType = typeof(Resources), Description = "Sydevan_CAM_Common_Entities_RotationAngle_twoSeventy_Description")]
        twoSeventy = 3
    }

    /// <summary>
    /// No explicit values, so UnKnown is 0 and also the default of an unset field. UserDefined is
    /// 4.
    /// </summary>
    public enum VariableType
    {
        UnKnown,
        IsExpression,
        IsConstant,
        Text,
        UserDefined
    }

    /// <summary>
    /// Each member name equals the name of the matching System type, so ToString on Int32 gives
    /// "Int32", the same as typeof(int).Name. IConstant.TypeName uses this enum to describe the
    /// type of a constant's string Value.
    /// </summary>
    public enum SupportedTypes
    {
        Boolean,
        Int32,
        Double,
        Char,
        String,
        DateTime
    }

    /// <summary>
    /// The numbers run None 0, LeftBottom 1, RightBottom 2, UpperRight 3, UpperLeft 4, FromParent
    /// 5. The angles noted on the members do not rise with these numbers.
    /// </summary>
    public enum Quadrant  // Towards regarding the piece origin
    {
        [Display(ResourceType = typeof(Resources),   Name = "Sydevan_CAM_Common_Entities_Quadrant_None_Name",          Description = "Sydevan_CAM_Common_Entities_Quadrant_None_Description")]
        None,
        [Display(ResourceType = typeof(Resources),   Name = "Sydevan_CAM_Common_Entities_Quadrant_LeftBottom_Name",    Description = "Sydevan_CAM_Common_Entities_Quadrant_LeftBottom_Description")]
        LeftBottom,                  // Towards X value negative side, Y negative side, than 0°
        [Display(ResourceType = typeof(Resources),   Name = "Sydevan_CAM_Common_Entities_Quadrant_RightBottom_Name",   Description = "Sydevan_CAM_Common_Entities_Quadrant_RightBottom_Description")]
        RightBottom,                 // Towards X value positive side, Y negative side, than 270°
        [Display(ResourceType = typeof(Resources),   Name = "Sydevan_CAM_Common_Entities_Quadrant_UpperRight_Name",    Description = "Sydevan_CAM_Common_Entities_Quadrant_UpperRight_Description")]
        UpperRight,                  // Towards X value positive side, Y positive side, than 180°
        [Display(ResourceType = typeof(Resources),   Name = "Sydevan_CAM_Common_Entities_Quadrant_UpperLeft_Name",     Description = "Sydevan_CAM_Common_Entities_Quadrant_UpperLeft_Description")]
        UpperLeft,                   // Towards X value negative side, Y positive side, than 90°
        [Display(ResourceType = typeof(Resources),   Name = "Sydevan_CAM_Common_Entities_Quadrant_FromParent_Name",    Description = "Sydevan_CAM_Common_Entities_Quadrant_FromParent_Description")]
        FromParent
    }
    /// <summary>
    /// Defined is 0, so a new or unset Rotation field reads as Defined, not as a direction.
    /// </summary>
    public enum Rotation
    {
        [Display(ResourceType = typeof(Resources),   Name = "Sydevan_CAM_Common_Entities_Rotation_Defined_Name",              Description = "Sydevan_CAM_Common_Entities_Rotation_Defined_Description")]
        Defined,
        [Display(ResourceType = typeof(Resources),   Name = "Sydevan_CAM_Common_Entities_Rotation_ClockWise_Name",            Description = "Sydevan_CAM_Common_Entities_Rotation_ClockWise_Description")]
        ClockWise,
        [Display(ResourceType = typeof(Resources),   Name = "Sydevan_CAM_Common_Entities_Rotation_CounterClockwise_Name",     Description = "Sydevan_CAM_Common_Entities_Rotation_CounterClockwise_Description")]
        CounterClockwise,
    }

    /// <summary>
    /// MM is 0 and so is the default value. NA is 2.
    /// </summary>
    public enum Unit
    {       
        [Display(ResourceType = typeof(Resources), Name = "Sydevan_CAM_Common_Entities_Unit_MM_Name",         Description = "Sydevan_CAM_Common_Entities_Unit_MM_Description")]
        MM,
        [Display(ResourceType = typeof(Resources), Name = "Sydevan_CAM_Common_Entities_Unit_Inch_Name",       Description = "Sydevan_CAM_Common_Entities_Unit_Inch_Description")]
        Inch,
        [Display(ResourceType = typeof(Resources), Name = "Sydevan_CAM_Common_Entities_Unit_NA_Name",         Description = "Sydevan_CAM_Common_Entities_Unit_NA_Description")]
        NA
    }
    /// <summary>
    /// The numbers are explicit, 0 to 6, so they stay fixed even if members are reordered.
    /// </summary>
    public enum Side
    {
        [Display(ResourceType = typeof(Resources), Name = "Sydevan_CAM_Common_Entities_Side_MainFace_Name",         Description = "Sydevan_CAM_Common_Entities_Side_MainFace_Description")]
        MainFace = 0,
        [Display(ResourceType = typeof(Resources), Name = "Sydevan_CAM_Common_Entities_Side_TopEdge_Name",          Description = "Sydevan_CAM_Common_Entities_Side_TopEdge_Description")]
        TopEdge = 1,
        [Display(ResourceType = typeof(Resources), Name = "Sydevan_CAM_Common_Entities_Side_RightEdge_Name",        Description = "Sydevan_CAM_Common_Entities_Side_RightEdge_Description")]
        RightEdge = 2,
        [Display(ResourceType = typeof(Resources), Name = "Sydevan_CAM_Common_Entities_Side_BottomEdge_Name",       Description = "Sydevan_CAM_Common_Entities_Side_BottomEdge_Description")]
        BottomEdge = 3,
        [Display(ResourceType = typeof(Resources), Name = "Sydevan_CAM_Common_Entities_Side_LeftEdge_Name",         Description = "Sydevan_CAM_Common_Entities_Side_LeftEdge_Description")]
        LeftEdge = 4,
        [Display(ResourceType = typeof(Resources), Name = "Sydevan_CAM_Common_Entities_Side_BackFace_Name",         Description = "Sydevan_CAM_Common_Entities_Side_BackFace_Description")]
        BackFace = 5,                  // Surface on the backside of the mainface (through operation)

        /// <summary>
        /// With AutoGenerateField set to false, UI generators that honour DisplayAttribute create
        /// no field for Parent. It also has no resource keys, unlike the other sides.
        /// </summary>
        [Display(AutoGenerateField = false)]
        Parent = 6
    }

    /// <summary>
    /// Header is 0 and therefore the default. NA is 2.
    /// </summary>
    public enum Sections
    {
        [Display(ResourceType = typeof(Resources), Name = "Sydevan_CAM_Common_Entities_Sections_Header_Name", Description = "Sydevan_CAM_Common_Entities_Sections_Header_Description")]
        Header = 0,
        [Display(ResourceType = typeof(Resources), Name = "Sydevan_CAM_Common_Entities_Sections_Footer_Name", Description = "Sydevan_CAM_Common_Entities_Sections_Footer_Description")]
        Footer = 1,
        [Display(ResourceType = typeof(Resources), Name = "Sydevan_CAM_Common_Entities_Sections_NA_Name", Description = "Sydevan_CAM_Common_Entities_Sections_NA_Description")]
        NA = 2
    }

    /// <summary>
    /// The numbers skip 1, so casting 1 to TypeOfCall gives a value with no name, and
    /// Enum.IsDefined returns false for it.
    /// </summary>
    public enum TypeOfCall
    {
        [Display(ResourceType = typeof(Resources), Name = "Sydevan_CAM_Common_Entities_TypeOfCall_CallToComponent_Name", Description = "Sydevan_CAM_Common_Entities_TypeOfCall_CallToComponent_Description")]
        CallToComponent = 0,
        [Display(ResourceType = typeof(Resources), Name = "Sydevan_CAM_Common_Entities_TypeOfCall_CallToCall_Name", Description = "Sydevan_CAM_Common_Entities_TypeOfCall_CallToCall_Description")]
        CallToCall = 2,
        [Display(ResourceType = typeof(Resources), Name = "Sydevan_CAM_Common_Entities_TypeOfCall_NoCall_Name", Description = "Sydevan_CAM_Common_Entities_TypeOfCall_NoCall_Description")]
        NoCall = 3
    }

    /// <summary>
    /// There is no Flags attribute, and All is its own value 2, not Database | File, which would be
    /// 1. Code must test for All directly, not combine bits.
    /// </summary>
    public enum SqlExportType
    {
        [Display(ResourceType = typeof(Resources), Name = "Sydevan_CAM_Common_Entities_SqlExportType_Database_Name", Description = "Sydevan_CAM_Common_Entities_SqlExportType_Database_Description")]
        Database = 0,
        [Display(ResourceType = typeof(Resources), Name = "Sydevan_CAM_Common_Entities_SqlExportType_File_Name", Description = "Sydevan_CAM_Common_Entities_SqlExportType_File_Description")]
        File = 1,
        [Display(ResourceType = typeof(Resources), Name = "Sydevan_CAM_Common_Entities_SqlExportType_All_Name", Description = "Sydevan_CAM_Common_Entities_SqlExportType_All_Description")]
        All = 2
    }

    /// <summary>
    /// Insert is the only member and also the default value.
    /// </summary>
    public enum SqlExecutionType
    {
        [Display(ResourceType = typeof(Resources), Name = "Sydevan_CAM_Common_Entities_SqlExecutionType_Insert_Name", Description = "Sydevan_CAM_Common_Entities_SqlExecutionType_Insert_Description")]
        Insert = 0
    }

    namespace Tooling
    {
        /// <summary>
        /// It is declared in the nested Tooling namespace, so its full name is
        /// Sydevan.CAM.Common.Entities.Tooling.ToolType. None is 0 and therefore the default.
        /// </summary>
        public enum ToolType
        {
            [Display(ResourceType = typeof(Resources), Name = "Sydevan_CAM_Common_Entities_Tooling_ToolType_None_Name", Description = "Sydevan_CAM_Common_Entities_Tooling_ToolType_None_Description")]
            None = 0,

            [Display(ResourceType = typeof(Resources), Name = "Sydevan_CAM_Common_Entities_Tooling_ToolType_Blind_Name", Description = "Sydevan_CAM_Common_Entities_Tooling_ToolType_Blind_Description")]
            Blind = 1,

            [Display(ResourceType = typeof(Resources), Name = "Sydevan_CAM_Common_Entities_Tooling_ToolType_Through_Name", Description = "Sydevan_CAM_Common_Entities_Tooling_ToolType_Through_Description")]
            Through = 2,

            [Display(ResourceType = typeof(Resources), Name = "Sydevan_CAM_Common_Entities_Tooling_ToolType_SpotFacingDrill_Name", Description = "Sydevan_CAM_Common_Entities_Tooling_ToolType_SpotFacingDrill_Description")]
            SpotFacingDrill = 3,

            [Display(ResourceType = typeof(Resources), Name = "Sydevan_CAM_Common_Entities_Tooling_ToolType_CountersinkDrill_Name", Description = "Sydevan_CAM_Common_Entities_Tooling_ToolType_CountersinkDrill_Description")]
            CountersinkDrill = 4
        }
    }
}
