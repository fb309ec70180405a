/*
 * Declares the enumerations used for operation settings: lead-in kind, orientation, label
 * placement, level, mirroring, operation side, operation type and line-break style. Every member
 * except those of LineBreak carries a Display attribute whose Name and Description are property
 * names on the resource class. A consumer that reads the attribute can therefore show localized
 * text taken from those resources. The nameof expressions make a renamed or removed resource
 * property a compile error instead of a failed lookup at run time. No member has an explicit
 * value, so each type numbers its members from zero in declaration order.
 */
using System.ComponentModel.DataAnnotations;
using System.Data.SqlTypes;

namespace Sydevan.CAM.Common.Entities
{
    /// <summary>
    /// Lead-in kinds, with members named TAN, SEI, SEN, NOCHECK and IGNORE as they stand. With
    /// implicit numbering TAN is 0 and IGNORE is 4, so inserting a member before IGNORE would shift
    /// IGNORE's integer value.
    /// </summary>
    public enum LeadInType
    {
        /// <summary>
        /// Given a ResourceType, DisplayAttribute.GetName and GetDescription read the static string
        /// properties with these names on Properties.Resources and return their current localized
        /// values. Adding a member in this style needs both a Name and a Description resource
        /// entry, or the nameof expressions will not compile.
        /// </summary>
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_LeadInType_TAN_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_LeadInType_TAN_Description))]
        TAN,
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_LeadInType_SEI_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_LeadInType_SEI_Description))]
        SEI,
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_LeadInType_SEN_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_LeadInType_SEN_Description))]
        SEN,
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_LeadInType_NOCHECK_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_LeadInType_NOCHECK_Description))]
        NOCHECK,
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_LeadInType_IGNORE_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_LeadInType_IGNORE_Description))]
        IGNORE
    }

    /// <summary>
    /// Horizontal is 0 and Vertical is 1, so default(Orientation), which is what an unassigned
    /// field of this type holds, is Horizontal.
    /// </summary>
    public enum Orientation
    {
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Orientation_Horizontal_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Orientation_Horizontal_Description))]
        Horizontal,
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Orientation_Vertical_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Orientation_Vertical_Description))]
        Vertical
    }

    /// <summary>
    /// Two label-placement choices. MainWhenNoneOnBack is member 0 and is therefore the default
    /// value of an unassigned field.
    /// </summary>
    public enum LabelOptions
    {
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_LabelOptions_MainWhenNoneOnBack_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_LabelOptions_MainWhenNoneOnBack_Description))]
        MainWhenNoneOnBack,
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_LabelOptions_BackWhenNoneOnMain_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_LabelOptions_BackWhenNoneOnMain_Description))]
        BackWhenNoneOnMain
    }
    /// <summary>
    /// Part is 0 and Layout is 1. As with every enum here, casting any other integer still compiles
    /// and gives an unnamed value, for which Enum.IsDefined returns false and no Display attribute
    /// can be found.
    /// </summary>
    public enum Level
    {
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Level_Part_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Level_Part_Description))]
        Part,
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Level_Layout_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Level_Layout_Description))]
        Layout
    }

    /// <summary>
    /// Not marked [Flags], so XY is its own value 2 and not a combination: x | y gives 0 | 1 = 1,
    /// which is y. The mixed-case names x, y and XY matter wherever members are parsed from text,
    /// since Enum.Parse is case-sensitive unless told otherwise.
    /// </summary>
    public enum Mirrors
    {
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Mirrors_x_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Mirrors_x_Description))]
        x,
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Mirrors_y_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Mirrors_y_Description))]
        y,
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Mirrors_XY_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_Mirrors_XY_Description))]
        XY
    }
    /// <summary>
    /// Left is 0, Right is 1 and Center is 2. The trailing comma after Center is legal C# and adds
    /// no member.
    /// </summary>
    public enum OperationSide
    {
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationSide_Left_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationSide_Left_Description))]
        Left,
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationSide_Right_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationSide_Right_Description))]
        Right,
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationSide_Center_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationSide_Center_Description))]
        Center,
    }

    /// <summary>
    /// Eighteen operation kinds, numbered from None at 0 to EvaluatedPocket at 17. None is the
    /// value of a zeroed or unassigned field. Inserting a member in the middle renumbers everything
    /// after it; for example, an entry placed before Hole would move Hole from 10 to 11.
    /// </summary>
    public enum OperationType
    {
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationType_None_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationType_None_Description))]
        None,
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationType_Mill_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationType_Mill_Description))]
        Mill,
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationType_InternalPocket_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationType_InternalPocket_Description))]
        InternalPocket,
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationType_ExternalPocket_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationType_ExternalPocket_Description))]
        ExternalPocket,
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationType_Contour_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationType_Contour_Description))]
        Contour,
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationType_Dowel_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationType_Dowel_Description))]
        Dowel,
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationType_BiscuitJoint_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationType_BiscuitJoint_Description))]
        BiscuitJoint,
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationType_Nail_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationType_Nail_Description))]
        Nail,
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationType_Screw_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationType_Screw_Description))]
        Screw,
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationType_Edge_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationType_Edge_Description))]
        Edge,
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationType_Hole_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationType_Hole_Description))]
        Hole,
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationType_Chamfer_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationType_Chamfer_Description))]
        Chamfer,
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationType_Fillet_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationType_Fillet_Description))]
        Fillet,
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationType_EdgeRounding_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationType_EdgeRounding_Description))]
        EdgeRounding,
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationType_Notch_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationType_Notch_Description))]
        Notch,
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationType_FlushTrimming_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationType_FlushTrimming_Description))]
        FlushTrimming,
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationType_Outline_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationType_Outline_Description))]
        Outline,
        /// <summary>
        /// Last member, value 17. A member added after it leaves every existing number unchanged.
        /// </summary>
        [Display(Name = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationType_EvaluatedPocket_Name), ResourceType = typeof(Properties.Resources), Description = nameof(Properties.Resources.Sydevan_CAM_Common_Entities_OperationType_EvaluatedPocket_Description))]
        EvaluatedPocket,
    }

    /// <summary>
    /// Unlike the other enums, these members have no Display attribute. A DisplayAttribute lookup
    /// on them returns nothing, so code reading display text must handle that case.
    /// </summary>
    public enum LineBreak
    {
        /// <summary>
        /// Default is 0 and is what an unset LineBreak field holds. The remaining names spell out
        /// character order, such as CarriageReturnLineFeed for CR then LF and
        /// LineFeedCarriageReturn for LF then CR.
        /// </summary>
        Default,
        LineFeed,
        CarriageReturn,
        CarriageReturnLineFeed,
        LineFeedCarriageReturn,
    }
}
