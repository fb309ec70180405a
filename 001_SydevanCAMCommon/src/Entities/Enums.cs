/*
 * Declares the enumerations shared across the CAM settings: machining options such as lead-in and
 * lead-out styles, rotation directions and approach modes, plus the file formats for import and
 * export. Many members carry a Display attribute whose Name and Description name properties of the
 * Resources class, so DisplayAttribute readers show localized text while the code keeps the member
 * name. Members without explicit values are numbered from zero in declaration order, and the first
 * member is each enum's default value.
 */
using Sydevan.CAM.Common.Entities.Custom;
using Sydevan.CAM.Common.Extensions;
using Sydevan.CAM.Common.Properties;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Text.Json;
using System.Text.Json.Serialization;


namespace Sydevan.CAM.Common.Entities
{
    /// <summary>
    /// ThreeAxis is 0 and FiveAxis is 1, so default(AxisType) is ThreeAxis, and inserting a member
    /// above FiveAxis would change what a stored integer maps to. There are no Display attributes,
    /// so DisplayAttribute lookups find nothing for these members.
    /// </summary>
    public enum AxisType
    {
        ThreeAxis,
        FiveAxis,
    }

    /// <summary>
    /// The nameof references bind each label to an existing Resources property at compile time, so
    /// deleting or renaming a resource entry breaks the build instead of leaving a blank label.
    /// Main is 0 and the default.
    /// </summary>
    public enum FaceLimitation
    {
        /// <summary>
        /// Resolved through DisplayAttribute.GetName and GetDescription, which read the named
        /// static properties of Resources; the generated Resources class returns text for its
        /// current culture.
        /// </summary>
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_FaceLimitation_Main_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_FaceLimitation_Main_Description))]
        Main,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_FaceLimitation_Back_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_FaceLimitation_Back_Description))]
        Back,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_FaceLimitation_Advanced_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_FaceLimitation_Advanced_Description))]
        Advanced,
    }


    /// <summary>
    /// KeyValue is 0, Replace is 1 and Liquid is 2; Liquid has no Display attribute, so code
    /// reading one for each member gets null for it.
    /// </summary>
    public enum HeaderInfoType
    {
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_HeaderInfoType_KeyValue_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_HeaderInfoType_KeyValue_Description))]
        KeyValue,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_HeaderInfoType_Replace_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_HeaderInfoType_Replace_Description))]
        Replace,
        // The front end's Liquid-template header values (013 ConditionButton).
        Liquid,
    }

    /// <summary>
    /// Relative is 0 and therefore the default; Absolute is 1 and Center is 2.
    /// </summary>
    public enum Dim
    {
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_Dim_Relative_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Dim_Relative_Description))]
        Relative,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_Dim_Absolute_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Dim_Absolute_Description))]
        Absolute,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_Dim_Center_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Dim_Center_Description))]
        Center,

    }

    /// <summary>
    /// NotAny is 0, so an unset Direction field reads as NotAny; the two Large members follow the
    /// plain ones as 3 and 4.
    /// </summary>
    public enum Direction
    {
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_Direction_NotAny_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Direction_NotAny_Description))]
        NotAny,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_Direction_CounterClockwise_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Direction_CounterClockwise_Description))]
        CounterClockwise,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_Direction_ClockWise_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Direction_ClockWise_Description))]
        ClockWise,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_Direction_CounterClockwiseLarge_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Direction_CounterClockwiseLarge_Description))]
        CounterClockwiseLarge,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_Direction_ClockWiseLarge_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Direction_ClockWiseLarge_Description))]
        ClockWiseLarge
    }

    /// <summary>
    /// Start is 0 and the default; End is 1.
    /// </summary>
    public enum Boundary
    {
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_Boundary_Start_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Boundary_Start_Description))]
        Start,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_Boundary_End_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Boundary_End_Description))]
        End
    }

    /// <summary>
    /// Values are pinned explicitly, so reordering the declarations does not change them. Numbers 4
    /// and 10 through 13 have no member: (CixLeadIn)4 still compiles and runs, but ToString gives
    /// "4" and Enum.IsDefined returns false for it.
    /// </summary>
    public enum CixLeadIn
    {
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadIn_None_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadIn_None_Description))]
        None = 0,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadIn_Arc_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadIn_Arc_Description))]
        Arc = 1,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadIn_Line_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadIn_Line_Description))]
        Line = 2,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadIn_LineArcTangent_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadIn_LineArcTangent_Description))]
        LineArcTangent = 3,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadIn_Helix_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadIn_Helix_Description))]
        Helix = 5,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadIn_LineArc3D_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadIn_LineArc3D_Description))]
        LineArc3D = 6,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadIn_Line3D_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadIn_Line3D_Description))]
        Line3D = 7,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadIn_Arc3D_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadIn_Arc3D_Description))]
        Arc3D = 8,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadIn_CorrectedLine_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadIn_CorrectedLine_Description))]
        CorrectedLine = 9,
        /// <summary>
        /// The member name starts lower-case, so Enum.Parse without ignoreCase needs "profile3D"
        /// exactly.
        /// </summary>
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadIn_profile3D_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadIn_profile3D_Description))]
        profile3D = 14
    }

    /// <summary>
    /// Matches CixLeadIn name for name and number for number, so casting an int taken from one enum
    /// to the other gives the member of the same name; the two still use separate resource entries.
    /// </summary>
    public enum CixLeadOut
    {
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadOut_None_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadOut_None_Description))]
        None = 0,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadOut_Arc_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadOut_Arc_Description))]
        Arc = 1,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadOut_Line_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadOut_Line_Description))]
        Line = 2,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadOut_LineArcTangent_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadOut_LineArcTangent_Description))]
        LineArcTangent = 3,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadOut_Helix_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadOut_Helix_Description))]
        Helix = 5,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadOut_LineArc3D_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadOut_LineArc3D_Description))]
        LineArc3D = 6,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadOut_Line3D_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadOut_Line3D_Description))]
        Line3D = 7,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadOut_Arc3D_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadOut_Arc3D_Description))]
        Arc3D = 8,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadOut_CorrectedLine_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadOut_CorrectedLine_Description))]
        CorrectedLine = 9,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadOut_profile3D_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_CixLeadOut_profile3D_Description))]
        profile3D = 14
    }

    /// <summary>
    /// Numbered 0 through 6 with no gaps, so any int in that range casts to a named member.
    /// </summary>
    public enum HopLeadIn
    {
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_HopLeadIn_None_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_HopLeadIn_None_Description))]
        None = 0,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_HopLeadIn_Linear_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_HopLeadIn_Linear_Description))]
        Linear = 1,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_HopLeadIn_Radial_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_HopLeadIn_Radial_Description))]
        Radial = 2,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_HopLeadIn_Undefined3_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_HopLeadIn_Undefined3_Description))]
        ZInterPolate = 3,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_HopLeadIn_LinearWithRk_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_HopLeadIn_LinearWithRk_Description))]
        LinearWithRk = 4,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_HopLeadIn_RadialWithRK_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_HopLeadIn_RadialWithRK_Description))]
        RadialWithRK = 5,
        /// <summary>
        /// LinearForLineRadialForArc is 6, the highest value; adding a member after it keeps all
        /// existing numbers.
        /// </summary>
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_HopLeadIn_LinearForLineRadialForArc_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_HopLeadIn_LinearForLineRadialForArc_Description))]
        LinearForLineRadialForArc = 6
    }

    /// <summary>
    /// STKX is 0 and XYZ is 1, with no display metadata.
    /// </summary>
    public enum ExportType
    {
        STKX,
        XYZ
    }

    /// <summary>
    /// JsonStringEnumConverter on the type makes System.Text.Json write the member name, such as
    /// "PTX", wherever an ExportSawType is serialized. Renaming a member therefore breaks reading
    /// stored JSON, while the explicit numbers keep integer casts stable; by default, reading also
    /// accepts a number.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum ExportSawType
    {
        /// <summary>
        /// None = 0 makes None the default for an unset field.
        /// </summary>
        None = 0,
        Schelling41 = 1,
        CombiCut = 2,
        MetlSaw = 3,
          /// <summary>
          /// PTX is 4 and serializes as "PTX"; the extra spaces in the declaration have no effect.
          /// </summary>
          PTX  = 4,
        AES = 5,
        XPRG = 6
    }

    /// <summary>
    /// Numbered by position: None 0, DXF 1, HOP 2, MPR 3, CIX 4, and so on up to WOODCONNECT 14.
    /// Formats shared with ExportFileType have different numbers there; for example, MPR is 3 here
    /// but 1 in ExportFileType, so converting between the two must go by name, not by value.
    /// </summary>
    public enum ImportFileType
    {
        None,
        DXF,
        HOP,
        MPR,
        CIX,
        BPP,
        BSM,
        BXF2,
        PYXCAM,
        XXL,
        WOODDEVELOP,
        CADCODE,
        MPRXE,
        TPA,
        WOODCONNECT
    }

    /// <summary>
    /// Numbered by position, from None 0, MPR 1 and DXF 2 through FORMAT4 26, then andi 27, andiP
    /// 28, MCH 29 and cnc 30. AES is 9 here but 5 in ExportSawType.
    /// </summary>
    public enum ExportFileType
    {
        None,
        MPR,
        DXF,
        HOP,
        TPA,
        CIX,
        Thermwood,
        XXL,
        XCS,
        AES,
        FMC,
        FANUC,
        KOCH,
        EXCITECH,
        K45,
        ELIX,
        MPRXE,
        KDT,
        TLF,
        SYNTEC,
        Implementation,
        WOODTRON,
        ANDERSON,
        NANXING,
        SVG,
        GENERICGCODE,
        /// <summary>
        /// FORMAT4 is 26, the last value before the members that follow it.
        /// </summary>
        FORMAT4,
        // Formats the front end names (013: hinge tools for andi/andiP, edging off for cnc, MCH as the default
        // header format); appended so the values above keep their numbers.
        andi,
        andiP,
        MCH,
        cnc
    }

    /// <summary>
    /// XML is 0 and the default; ASF is 1.
    /// </summary>
    public enum SydevanFileType
    {
        XML,
        ASF
    }

    /// <summary>
    /// Top is 0 and the default; Back is 1.
    /// </summary>
    public enum HorizontalSplitGroup
    {
        Top,
        Back
    }

    /// <summary>
    /// NotApplicable is 0, so a field that is never set holds NotApplicable rather than either
    /// conversion direction.
    /// </summary>
    public enum ConversionUnit
    {
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_ConversionUnit_NotApplicable_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_ConversionUnit_NotApplicable_Description))]
        NotApplicable,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_ConversionUnit_MMToInch_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_ConversionUnit_MMToInch_Description))]
        MMToInch,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_ConversionUnit_InchToMM_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_ConversionUnit_InchToMM_Description))]
        InchToMM
    }

    /// <summary>
    /// Part is 0 and the default, followed by Layout 1 and Custom 2.
    /// </summary>
    public enum LabelContext
    {
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_LabelContext_Part_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_LabelContext_Part_Description))]
        Part,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_LabelContext_Layout_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_LabelContext_Layout_Description))]
        Layout,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_LabelContext_Custom_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_LabelContext_Custom_Description))]
        Custom
    }


    /// <summary>
    /// None is 0, so an unset field holds None; Linear is 1 and Arc is 2.
    /// </summary>
    public enum ApproachMode
    {
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_ApproachMode_None_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_ApproachMode_None_Description))]
        None,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_ApproachMode_Linear_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_ApproachMode_Linear_Description))]
        Linear,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_ApproachMode_Arc_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_ApproachMode_Arc_Description))]
        Arc,
    }

    /// <summary>
    /// File is 0 and the default; these members carry no Display attributes, so DisplayAttribute
    /// lookups find nothing for them.
    /// </summary>
    public enum CounterSourceType
    {
        File,
        StoredProcedure,
        Api,
    }

    /// <summary>
    /// CSV is 0 and the default; SQL is 1.
    /// </summary>
    public enum EdgebanderExportType {
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_EdgebanderExportType_CSV_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_EdgebanderExportType_CSV_Description))]
        CSV,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_EdgebanderExportType_SQL_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_EdgebanderExportType_SQL_Description))]
        SQL
    }

    /// <summary>
    /// None is 0, so an unset field holds None rather than either cleaning method.
    /// </summary>
    public enum CleaningMethod
    {
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_CleaningMethod_None_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_CleaningMethod_None_Description))]
        None,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_CleaningMethod_FullContour_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_CleaningMethod_FullContour_Description))]
        FullContour,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_CleaningMethod_CornersOnly_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_CleaningMethod_CornersOnly_Description))]
        CornersOnly
    }

    /// <summary>
    /// FlipOverX is declared first, so it is 0 and the default: a new object's Flip field starts as
    /// FlipOverX, not DoNotFlip, unless it is set. Moving DoNotFlip to the top would change that
    /// default and every stored number.
    /// </summary>
    public enum Flip
    {
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_Flip_FlipOverX_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Flip_FlipOverX_Description))]
        FlipOverX,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_Flip_FlipOverY_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Flip_FlipOverY_Description))]
        FlipOverY,
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_Flip_DoNotFlip_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Flip_DoNotFlip_Description))]
        DoNotFlip
    }
}
