/*
 * Describes a milling tool as a flat set of auto-properties on top of Tool, with no logic of its
 * own. Each visible property carries attributes that supply a localized name, description and
 * category from Resources, often an icon path, and the list of formatter names it belongs to.
 * Cloning goes through Clone, which calls the protected copy constructor; that constructor hands
 * inherited state to the base and then assigns all 32 properties declared here one by one. Two
 * nested enums give the value sets for a custom milling direction and for dirRouter.
 */
using Sydevan.CAM.Common.Attributes;
using Sydevan.CAM.Utilities.Attributes;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Sydevan.CAM.Common.Entities.Tooling
{
    using Sydevan.CAM.Common.Entities;
    using Sydevan.CAM.Common.Properties;
    using Sydevan.CAM.Utilities.Attributes;

    using System;
    /// <summary>
    /// Any property added to this class must also be assigned in the copy constructor below;
    /// otherwise Clone leaves it at its initializer or type default on the copy, and the copy
    /// silently differs from its source.
    /// </summary>
    public class MillingTool : Tool
    {
        #region Properties
        /// <summary>
        /// With ResourceType set, DisplayAttribute treats Name and Description as names of static
        /// properties on Resources and looks them up when GetName or GetDescription is called,
        /// throwing InvalidOperationException if no property matches. The keys are literal strings,
        /// not nameof, so renaming a property leaves its keys unchanged; the Resources entries must
        /// match the literal text. nameof in LinkedFormat passes member names such as "FANUC" and
        /// "GENERICGCODE", the only two listed here.
        /// </summary>
        [Display(
            Name = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutSpeed_Name",
            Description = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutSpeed_Description",
            ResourceType = typeof(Resources))]
        [LocalizedCategory(typeof(Resources), "Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutSpeed_LocalizedCategory")]
        [LinkedFormat(nameof(FormatterType.FANUC), nameof(FormatterType.GENERICGCODE))]
        public double LeadOutSpeed { get; set; }

        /// <summary>
        /// Lists ten formatter names, against two for LeadOutSpeed. Each list in this file is a
        /// separate literal, so adding a formatter to one property does not add it anywhere else.
        /// </summary>
        [Display(
            Name = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutFeed_Name",
            Description = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutFeed_Description",
            ResourceType = typeof(Resources))]
        [LocalizedCategory(typeof(Resources), "Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutFeed_LocalizedCategory")]
        [LinkedFormat(
            nameof(FormatterType.AES),
            nameof(FormatterType.GCODE),
            nameof(FormatterType.THERMWOOD),
            nameof(FormatterType.EXCITECH),
            nameof(FormatterType.K45),
            nameof(FormatterType.FANUC),
            nameof(FormatterType.XCS),
            nameof(FormatterType.KDT),
            nameof(FormatterType.ANDERSON),
            nameof(FormatterType.GENERICGCODE))]
        public double LeadOutFeed { get; set; }

        /// <summary>
        /// Carries 18 formatter names. MachiningFeed below lists the same 18 plus MPR. Its icon is
        /// a component resource path, while most other icons here are svg paths.
        /// </summary>
        [Display(
            Name = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_RotationSpeed_Name",
            Description = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_RotationSpeed_Description",
            ResourceType = typeof(Resources))]
        [LocalizedCategory(typeof(Resources), "Sydevan_CAM_Common_Entities_Tooling_MillingTool_RotationSpeed_LocalizedCategory")]
        [Icon("/CADIMPORT;component/images/Router.png")]
        [LinkedFormat(
            nameof(FormatterType.AES),
            nameof(FormatterType.GCODE),
            nameof(FormatterType.THERMWOOD),
            nameof(FormatterType.EXCITECH),
            nameof(FormatterType.K45),
            nameof(FormatterType.FANUC),
            nameof(FormatterType.TPA),
            nameof(FormatterType.XXL),
            nameof(FormatterType.XCS),
            nameof(FormatterType.KDT),
            nameof(FormatterType.TLF),
            nameof(FormatterType.FMC),
            nameof(FormatterType.SYNTEC),
            nameof(FormatterType.WOODTRON),
            nameof(FormatterType.ANDERSON),
            nameof(FormatterType.CIX),
            nameof(FormatterType.GENERICGCODE),
            nameof(FormatterType.FORMAT4))]
        public double RotationSpeed { get; set; }

        /// <summary>
        /// Order = 20 is the lowest of the four Order values in this class. HomeZ is 21, FlushTrim
        /// 22 and EnableBlower 23, so a UI that sorts by Order shows them in that sequence; the
        /// other properties set no Order.
        /// </summary>
        [Display(Order = 20,
            Name = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_MachiningFeed_Name",
            Description = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_MachiningFeed_Description",
            ResourceType = typeof(Resources))]
        [LocalizedCategory(typeof(Resources), "Sydevan_CAM_Common_Entities_Tooling_MillingTool_MachiningFeed_LocalizedCategory")]
        [LinkedFormat(
            nameof(FormatterType.AES),
            nameof(FormatterType.GCODE),
            nameof(FormatterType.THERMWOOD),
            nameof(FormatterType.EXCITECH),
            nameof(FormatterType.K45),
            nameof(FormatterType.FANUC),
            nameof(FormatterType.TPA),
            nameof(FormatterType.XXL),
            nameof(FormatterType.XCS),
            nameof(FormatterType.MPR),
            nameof(FormatterType.KDT),
            nameof(FormatterType.TLF),
            nameof(FormatterType.FMC),
            nameof(FormatterType.SYNTEC),
            nameof(FormatterType.WOODTRON),
            nameof(FormatterType.ANDERSON),
            nameof(FormatterType.CIX),
            nameof(FormatterType.GENERICGCODE),
            nameof(FormatterType.FORMAT4))]
        public double MachiningFeed { get; set; }

        /// <summary>
        /// Has no initializer, so a new tool starts with the default value of ApproachMode.
        /// ApproachMode below starts at ApproachMode.Linear, so the two match on a new tool only if
        /// Linear is that default. This list of 15 names equals ApproachMode's list without
        /// FORMAT4.
        /// </summary>
        [Display(
            Name = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_ApproachModeOut_Name",
            Description = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_ApproachModeOut_Description",
            ResourceType = typeof(Resources))]
        [LocalizedCategory(typeof(Resources), "Sydevan_CAM_Common_Entities_Tooling_MillingTool_ApproachModeOut_LocalizedCategory")]
        [Icon("SvgImages/XAF/Action_Inline_New.svg")]
        [LinkedFormat(
            nameof(FormatterType.AES),
            nameof(FormatterType.GCODE),
            nameof(FormatterType.THERMWOOD),
            nameof(FormatterType.EXCITECH),
            nameof(FormatterType.K45),
            nameof(FormatterType.FANUC),
            nameof(FormatterType.TPA),
            nameof(FormatterType.XXL),
            nameof(FormatterType.XCS),
            nameof(FormatterType.KDT),
            nameof(FormatterType.FMC),
            nameof(FormatterType.SYNTEC),
            nameof(FormatterType.WOODTRON),
            nameof(FormatterType.ANDERSON),
            nameof(FormatterType.GENERICGCODE))]
        public ApproachMode ApproachModeOut { get; set; }

        /// <summary>
        /// LeadInDistance and LeadOutDistance carry identical 15-name lists. They are separate
        /// literals, though, so editing one leaves the other unchanged.
        /// </summary>
        [Display(
            Name = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInDistance_Name",
            Description = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInDistance_Description",
            ResourceType = typeof(Resources))]
        [LocalizedCategory(typeof(Resources), "Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInDistance_LocalizedCategory")]
        [Icon("SvgImages/XAF/Action_Inline_New.svg")]
        [LinkedFormat(
            nameof(FormatterType.AES),
            nameof(FormatterType.GCODE),
            nameof(FormatterType.THERMWOOD),
            nameof(FormatterType.EXCITECH),
            nameof(FormatterType.K45),
            nameof(FormatterType.FANUC),
            nameof(FormatterType.TPA),
            nameof(FormatterType.XXL),
            nameof(FormatterType.XCS),
            nameof(FormatterType.KDT),
            nameof(FormatterType.SYNTEC),
            nameof(FormatterType.WOODTRON),
            nameof(FormatterType.ANDERSON),
            nameof(FormatterType.GENERICGCODE),
            nameof(FormatterType.FORMAT4))]
        public double LeadInDistance { get; set; }

        /// <summary>
        /// Mirrors LeadInDistance in its attributes; only its resource keys differ.
        /// </summary>
        [Display(
            Name = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutDistance_Name",
            Description = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutDistance_Description",
            ResourceType = typeof(Resources))]
        [LocalizedCategory(typeof(Resources), "Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutDistance_LocalizedCategory")]
        [Icon("SvgImages/XAF/Action_Inline_New.svg")]
        [LinkedFormat(
            nameof(FormatterType.AES),
            nameof(FormatterType.GCODE),
            nameof(FormatterType.THERMWOOD),
            nameof(FormatterType.EXCITECH),
            nameof(FormatterType.K45),
            nameof(FormatterType.FANUC),
            nameof(FormatterType.TPA),
            nameof(FormatterType.XXL),
            nameof(FormatterType.XCS),
            nameof(FormatterType.KDT),
            nameof(FormatterType.SYNTEC),
            nameof(FormatterType.WOODTRON),
            nameof(FormatterType.ANDERSON),
            nameof(FormatterType.GENERICGCODE),
            nameof(FormatterType.FORMAT4))]
        public double LeadOutDistance { get; set; }

        /// <summary>
        /// Lists 13 formatters, while LeadOutZ near the end lists only six. Only TPA, FANUC,
        /// EXCITECH, WOODTRON, ANDERSON and GENERICGCODE appear in both.
        /// </summary>
        [Display(
            Name = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInZ_Name",
            Description = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInZ_Description",
            ResourceType = typeof(Resources))]
        [LocalizedCategory(typeof(Resources), "Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInZ_LocalizedCategory")]
        [LinkedFormat(
            nameof(FormatterType.AES),
            nameof(FormatterType.GCODE),
            nameof(FormatterType.THERMWOOD),
            nameof(FormatterType.EXCITECH),
            nameof(FormatterType.K45),
            nameof(FormatterType.FANUC),
            nameof(FormatterType.TPA),
            nameof(FormatterType.KDT),
            nameof(FormatterType.SYNTEC),
            nameof(FormatterType.WOODTRON),
            nameof(FormatterType.ANDERSON),
            nameof(FormatterType.GENERICGCODE),
            nameof(FormatterType.FORMAT4))]
        public double LeadInZ { get; set; }

        /// <summary>
        /// Order = 22 places this flag between HomeZ and EnableBlower. It is linked only to MPR and
        /// FMC, and it starts false on a new tool.
        /// </summary>
        [Display(Order = 22, 
            Name = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_FlushTrim_Name", 
            Description = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_FlushTrim_Description", 
            ResourceType = typeof(Resources))]
        [LocalizedCategory(typeof(Resources), "Sydevan_CAM_Common_Entities_Tooling_MillingTool_FlushTrim_LocalizedCategory")]
        [Icon("/CADIMPORT;component/images/NewIcons/FlushTrim.png")]
        [LinkedFormat(
            nameof(FormatterType.MPR),
            nameof(FormatterType.FMC))]
        public bool FlushTrim { get; set; }

        /// <summary>
        /// CixLeadIn, LeadInAngle, CixLeadOut and LeadOutAngle all list CIX alone. The enum-like
        /// value here has no initializer and starts at the type's default.
        /// </summary>
        [Display(
            Name = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_CixLeadIn_Name",
            Description = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_CixLeadIn_Description",
            ResourceType = typeof(Resources))]
        [LocalizedCategory(typeof(Resources), "Sydevan_CAM_Common_Entities_Tooling_MillingTool_CixLeadIn_LocalizedCategory")]
        [Icon("SvgImages/XAF/Action_Inline_New.svg")]
        [LinkedFormat(nameof(FormatterType.CIX))]
        public CixLeadIn CixLeadIn { get; set; }

        /// <summary>
        /// Display uses named arguments, so putting ResourceType first here changes nothing
        /// compared with the other properties.
        /// </summary>
        [Display(ResourceType = typeof(Resources),
            Name = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInAngle_Name", 
            Description = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInAngle_Description")]
        [LocalizedCategory(typeof(Resources), "Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInAngle_LocalizedCategory")]
        [Icon("SvgImages/XAF/Action_Inline_New.svg")]
        [LinkedFormat(nameof(FormatterType.CIX))]
        public double LeadInAngle { get; set; }

        /// <summary>
        /// Paired with CixLeadIn above; it has its own type and its own default, so setting one
        /// never changes the other.
        /// </summary>
        [Display(
            Name = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_CixLeadOut_Name", 
            Description = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_CixLeadOut_Description",
            ResourceType = typeof(Resources))]
        [LocalizedCategory(typeof(Resources), "Sydevan_CAM_Common_Entities_Tooling_MillingTool_CixLeadOut_LocalizedCategory")]
        [Icon("SvgImages/XAF/Action_Inline_New.svg")]
        [LinkedFormat(nameof(FormatterType.CIX))]
        public CixLeadOut CixLeadOut { get; set; }

        /// <summary>
        /// Like LeadInAngle, this starts at 0 on a new tool and applies to CIX alone.
        /// </summary>
        [Display(ResourceType = typeof(Resources),
            Name = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutAngle_Name",
            Description = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutAngle_Description")]
        [LocalizedCategory(typeof(Resources), "Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutAngle_LocalizedCategory")]
        [Icon("SvgImages/XAF/Action_Inline_New.svg")]
        [LinkedFormat(nameof(FormatterType.CIX))]
        public double LeadOutAngle { get; set; }

        /// <summary>
        /// The property and its type share the name HopLeadIn, which C# allows; inside this class,
        /// HopLeadIn.Linear resolves to the type's member. It starts at Linear and applies to HOP
        /// only.
        /// </summary>
        [Display(Name = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_HopLeadIn_Name",
            Description = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_HopLeadIn_Description",
            ResourceType = typeof(Resources))]
        [LocalizedCategory(typeof(Resources), "Sydevan_CAM_Common_Entities_Tooling_MillingTool_HopLeadIn_LocalizedCategory")]
        [Icon("SvgImages/XAF/Action_Inline_New.svg")]
        [LinkedFormat(nameof(FormatterType.HOP))]
        public HopLeadIn HopLeadIn { get; set; } = HopLeadIn.Linear;

        /// <summary>
        /// A plain flag that starts false; with HopLeadIn it forms the HOP lead-in settings.
        /// </summary>
        [Display(Name = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_ZInterpolationIn_Name",
            ResourceType = typeof(Resources),
            Description = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_ZInterpolationIn_Description")]
        [LocalizedCategory(typeof(Resources), "Sydevan_CAM_Common_Entities_Tooling_MillingTool_ZInterpolationIn_LocalizedCategory")]
        [Icon("SvgImages/XAF/Action_Inline_New.svg")]
        [LinkedFormat(nameof(FormatterType.HOP))]
        public bool ZInterpolationIn { get; set; }

        /// <summary>
        /// Browsable(false) hides this property from property-grid style editors. It has no Display
        /// attribute, and its category is the plain word "Nesting" rather than a key of the pattern
        /// used above.
        /// </summary>
        [Browsable(false)]
        [LocalizedCategory(typeof(Resources), "Nesting")]
        [Icon("/CADIMPORT;component/images/Layout.png")]
        public bool NestingStandardTool { get; set; }

        /// <summary>
        /// Typed as HopLeadIn, so the lead-out choice draws on the same value set as the lead-in.
        /// It also starts at Linear.
        /// </summary>
        [Display(Name = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_HopLeadOut_Name",
            Description = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_HopLeadOut_Description",
            ResourceType = typeof(Resources))]
        [LocalizedCategory(typeof(Resources), "Sydevan_CAM_Common_Entities_Tooling_MillingTool_HopLeadOut_LocalizedCategory")]
        [Icon("SvgImages/XAF/Action_Inline_New.svg")]
        [LinkedFormat(nameof(FormatterType.HOP))]
        public HopLeadIn HopLeadOut { get; set; } = HopLeadIn.Linear;

        /// <summary>
        /// The lead-out counterpart of ZInterpolationIn; it also starts false.
        /// </summary>
        [Display(Name = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_ZInterpolationOut_Name",
            ResourceType = typeof(Resources),
            Description = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_ZInterpolationOut_Description")]
        [LocalizedCategory(typeof(Resources), "Sydevan_CAM_Common_Entities_Tooling_MillingTool_ZInterpolationOut_LocalizedCategory")]
        [Icon("SvgImages/XAF/Action_Inline_New.svg")]
        [LinkedFormat(nameof(FormatterType.HOP))]
        public bool ZInterpolationOut { get; set; }

        /// <summary>
        /// Order = 23 is the highest Order value here, so a UI that sorts by Order places this last
        /// of the four ordered properties. It is linked to XCS and CIX.
        /// </summary>
        [Display(Order = 23,
            Name = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_EnableBlower_Name",
            Description = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_EnableBlower_Description",
            ResourceType = typeof(Resources))]
        [LocalizedCategory(typeof(Resources), "Sydevan_CAM_Common_Entities_Tooling_MillingTool_EnableBlower_LocalizedCategory")]
        [Icon("SvgImages/Icon Builder/Weather_Wind.svg")]
        [LinkedFormat(nameof(FormatterType.XCS), nameof(FormatterType.CIX))]
        public bool EnableBlower { get; set; }

        /// <summary>
        /// DirectionOfRouter has a single member, RoughEndMilling = 0, which is also the type's
        /// default. So every new tool's dirRouter equals RoughEndMilling unless another value is
        /// cast in. The lowercase name is kept as it stands.
        /// </summary>
        [Browsable(false)]
        [LocalizedCategory(typeof(Resources), "Milling properties")]
        public DirectionOfRouter dirRouter { get; set; }

        /// <summary>
        /// Hidden from editors and 0 on a new tool; this class never reads it.
        /// </summary>
        [Browsable(false)]
        [LocalizedCategory(typeof(Resources), "General")]
        public int Priority { get; set; }

        /// <summary>
        /// Null on a new tool because it has no initializer. Since strings are immutable, the clone
        /// sharing the same reference cannot let either tool change the other's value.
        /// </summary>
        [Browsable(false)]
        [LocalizedCategory(typeof(Resources), "General")]
        public string TwinTool { get; set; }

        /// <summary>
        /// Hidden like the other General properties; it starts at 0.
        /// </summary>
        [Browsable(false)]
        [LocalizedCategory(typeof(Resources), "General")]
        public double UsableToolLength { get; set; }

        /// <summary>
        /// Starts at ApproachMode.Linear and lists 16 formatter names, ApproachModeOut's 15 plus
        /// FORMAT4.
        /// </summary>
        [Display(
            Name = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_ApproachMode_Name",
            Description = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_ApproachMode_Description",
            ResourceType = typeof(Resources))]
        [LocalizedCategory(typeof(Resources), "Sydevan_CAM_Common_Entities_Tooling_MillingTool_ApproachMode_LocalizedCategory")]
        [Icon("SvgImages/XAF/Action_Inline_New.svg")]
        [LinkedFormat(
            nameof(FormatterType.AES),
            nameof(FormatterType.GCODE),
            nameof(FormatterType.THERMWOOD),
            nameof(FormatterType.EXCITECH),
            nameof(FormatterType.K45),
            nameof(FormatterType.FANUC),
            nameof(FormatterType.TPA),
            nameof(FormatterType.XXL),
            nameof(FormatterType.XCS),
            nameof(FormatterType.KDT),
            nameof(FormatterType.FMC),
            nameof(FormatterType.SYNTEC),
            nameof(FormatterType.WOODTRON),
            nameof(FormatterType.ANDERSON),
            nameof(FormatterType.GENERICGCODE),
            nameof(FormatterType.FORMAT4))]
        public ApproachMode ApproachMode { get; set; } = ApproachMode.Linear;

        /// <summary>
        /// The only numeric property with a non-zero initializer: a new tool gets 50. A clone takes
        /// the source's value instead, because the copy constructor assigns it after the
        /// initializers have run.
        /// </summary>
        [Display(
            Name = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInFeed_Name",
            Description = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInFeed_Description",
            ResourceType = typeof(Resources))]
        [LocalizedCategory(typeof(Resources), "Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInFeed_LocalizedCategory")]
        [LinkedFormat(
            nameof(FormatterType.AES),
            nameof(FormatterType.GCODE),
            nameof(FormatterType.THERMWOOD),
            nameof(FormatterType.EXCITECH),
            nameof(FormatterType.K45),
            nameof(FormatterType.FANUC),
            nameof(FormatterType.XCS),
            nameof(FormatterType.KDT),
            nameof(FormatterType.SYNTEC),
            nameof(FormatterType.TLF),
            nameof(FormatterType.WOODTRON),
            nameof(FormatterType.ANDERSON), 
            nameof(FormatterType.GENERICGCODE),
            nameof(FormatterType.FORMAT4))]
        public double LeadInFeed { get; set; } = 50;

        /// <summary>
        /// Stored as text, with "0" as its initial value, so whatever reads it must parse it. It is
        /// linked to AES alone and has Order = 21.
        /// </summary>
        [Display(Order = 21,
            Name = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_HomeZ_Name",
            Description = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_HomeZ_Description",
            ResourceType = typeof(Resources))]
        [LocalizedCategory(typeof(Resources), "Sydevan_CAM_Common_Entities_Tooling_MillingTool_HomeZ_LocalizedCategory")]
        [Icon("SvgImages/Dashboards/WeightedPies.svg")]
        [LinkedFormat(
            nameof(FormatterType.AES))]
        public string HomeZ { get; set; } = "0";

        /// <summary>
        /// Starts at LeadInType.IGNORE and applies to MPR only.
        /// </summary>
        [Display(
            Name = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInType_Name",
            Description = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInType_Description",
            ResourceType = typeof(Resources))]
        [LocalizedCategory(typeof(Resources), "Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInType_LocalizedCategory")]
        [Icon("SvgImages/XAF/Action_Inline_New.svg")]
        [LinkedFormat(
            nameof(FormatterType.MPR))]
        public LeadInType LeadInType { get; set; } = LeadInType.IGNORE;

        /// <summary>
        /// Typed as LeadInType, so lead-in and lead-out share one value set. Both start at IGNORE.
        /// </summary>
        [Display(
            Name = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutType_Name",
            Description = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutType_Description",
            ResourceType = typeof(Resources))]
        [LocalizedCategory(typeof(Resources), "Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutType_LocalizedCategory")]
        [Icon("SvgImages/XAF/Action_Inline_New.svg")]
        [LinkedFormat(
            nameof(FormatterType.MPR))]
        public LeadInType LeadOutType { get; set; } = LeadInType.IGNORE;

        /// <summary>
        /// Lists 23 names, starting at omniDirectional. This list and CuttingTechnique's name
        /// FormatterType.Thermwood, whose nameof text is "Thermwood", whereas the other lists name
        /// THERMWOOD. Both members must exist for the file to compile, and the attribute receives
        /// differently cased strings.
        /// </summary>
        [Display(
            Name = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_DirRotation_Name",
            Description = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_DirRotation_Description",
            ResourceType = typeof(Resources))]
        [LocalizedCategory(typeof(Resources), "Sydevan_CAM_Common_Entities_Tooling_MillingTool_DirRotation_LocalizedCategory")]
        [LinkedFormat(
            nameof(FormatterType.DXF),
            nameof(FormatterType.HOP),
            nameof(FormatterType.TPA),
            nameof(FormatterType.CIX),
            nameof(FormatterType.Thermwood),
            nameof(FormatterType.XXL),
            nameof(FormatterType.XCS),
            nameof(FormatterType.AES),
            nameof(FormatterType.FMC),
            nameof(FormatterType.FANUC),
            nameof(FormatterType.KOCH),
            nameof(FormatterType.EXCITECH),
            nameof(FormatterType.K45),
            nameof(FormatterType.ELIX),
            nameof(FormatterType.MPRXE),
            nameof(FormatterType.MPR),
            nameof(FormatterType.KDT),
            nameof(FormatterType.TLF),
            nameof(FormatterType.SYNTEC),
            nameof(FormatterType.WOODTRON),
            nameof(FormatterType.ANDERSON),
            nameof(FormatterType.GENERICGCODE),
            nameof(FormatterType.FORMAT4))]
        public DirectionOfRotation DirRotation { get; set; } = DirectionOfRotation.omniDirectional;

        /// <summary>
        /// Its 17 names match the first 16 of DirRotation's list plus GENERICGCODE. It lacks KDT,
        /// TLF, SYNTEC, WOODTRON, ANDERSON and FORMAT4. It has no initializer, so it starts at the
        /// type's default.
        /// </summary>
        [Display(
            Name = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_CuttingTechnique_Name",
            Description = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_CuttingTechnique_Description",
            ResourceType = typeof(Resources))]
        [LocalizedCategory(typeof(Resources), "Sydevan_CAM_Common_Entities_Tooling_MillingTool_CuttingTechnique_LocalizedCategory")]
        [LinkedFormat(
            nameof(FormatterType.DXF),
            nameof(FormatterType.HOP),
            nameof(FormatterType.TPA),
            nameof(FormatterType.CIX),
            nameof(FormatterType.Thermwood),
            nameof(FormatterType.XXL),
            nameof(FormatterType.XCS),
            nameof(FormatterType.AES),
            nameof(FormatterType.FMC),
            nameof(FormatterType.FANUC),
            nameof(FormatterType.KOCH),
            nameof(FormatterType.EXCITECH),
            nameof(FormatterType.K45),
            nameof(FormatterType.ELIX),
            nameof(FormatterType.MPRXE),
            nameof(FormatterType.MPR),
            nameof(FormatterType.GENERICGCODE))]
        public CuttingTechniques CuttingTechnique { get; set; }

        /// <summary>
        /// DisplayFormat's NullDisplayText reuses the description key, resolved through Resources
        /// like the Display keys. The property is linked to five formatters.
        /// </summary>
        [Display(
            Name = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInSpeed_Name",
            Description = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInSpeed_Description",
            ResourceType = typeof(Resources))]
        [DisplayFormat(NullDisplayText = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInSpeed_Description", NullDisplayTextResourceType = typeof(Resources))]
        [LocalizedCategory(typeof(Resources), "Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInSpeed_LocalizedCategory")]
        [LinkedFormat(
            nameof(FormatterType.XCS),
            nameof(FormatterType.FANUC),
            nameof(FormatterType.WOODTRON),
            nameof(FormatterType.CIX),
            nameof(FormatterType.GENERICGCODE))]
        public double LeadInSpeed { get; set; }

        /// <summary>
        /// Six formatters, the shortest of the Z lists. It starts at 0.
        /// </summary>
        [Display(
            Name = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutZ_Name",
            Description = "Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutZ_Description",
            ResourceType = typeof(Resources))]
        [LocalizedCategory(typeof(Resources), "Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutZ_LocalizedCategory")]
        [LinkedFormat(
            nameof(FormatterType.TPA),
            nameof(FormatterType.FANUC),
            nameof(FormatterType.EXCITECH),
            nameof(FormatterType.WOODTRON),
            nameof(FormatterType.ANDERSON),
            nameof(FormatterType.GENERICGCODE))]
        public double LeadOutZ { get; set; }
        #endregion
        #region Constructor
        /// <summary>
        /// Declaring the protected copy constructor removes the implicit parameterless one, so this
        /// explicit one keeps new MillingTool() available. On it, only the initializers run:
        /// LeadInFeed becomes 50, HomeZ "0", several choice properties Linear, IGNORE or
        /// omniDirectional, and everything else takes its type default.
        /// </summary>
        public MillingTool()
        {
        }

        /// <summary>
        /// Property initializers run first, then the base copy constructor, then this body, so each
        /// initializer default is overwritten by the source's value. Inherited state is left to the
        /// base constructor. Being protected, it can be reached only through Clone or a derived
        /// constructor. A null source fails no later than the first property read below.
        /// </summary>
        protected MillingTool(MillingTool millingtool)
            : base(millingtool)
        {
            // Every member here is an auto-property with no setter logic, so the order of these 32
            // assignments does not affect the result.
            this.LeadOutSpeed = millingtool.LeadOutSpeed;
            this.LeadOutFeed = millingtool.LeadOutFeed;
            this.RotationSpeed = millingtool.RotationSpeed;
            this.MachiningFeed = millingtool.MachiningFeed;
            this.ApproachMode = millingtool.ApproachMode;
            this.ApproachModeOut = millingtool.ApproachModeOut;
            this.LeadInDistance = millingtool.LeadInDistance;
            this.LeadOutDistance = millingtool.LeadOutDistance;
            this.LeadInZ = millingtool.LeadInZ;
            this.LeadInFeed = millingtool.LeadInFeed;
            this.HomeZ = millingtool.HomeZ;
            this.LeadInType = millingtool.LeadInType;
            this.LeadOutType = millingtool.LeadOutType;
            this.FlushTrim = millingtool.FlushTrim;
            this.CixLeadIn = millingtool.CixLeadIn;
            this.LeadInAngle = millingtool.LeadInAngle;
            this.CixLeadOut = millingtool.CixLeadOut;
            this.LeadOutAngle = millingtool.LeadOutAngle;
            this.HopLeadIn = millingtool.HopLeadIn;
            this.ZInterpolationIn = millingtool.ZInterpolationIn;
            this.HopLeadOut = millingtool.HopLeadOut;
            this.ZInterpolationOut = millingtool.ZInterpolationOut;
            this.EnableBlower = millingtool.EnableBlower;
            this.DirRotation = millingtool.DirRotation;
            this.CuttingTechnique = millingtool.CuttingTechnique;
            this.LeadInSpeed = millingtool.LeadInSpeed;
            this.LeadOutZ = millingtool.LeadOutZ;
            this.NestingStandardTool = millingtool.NestingStandardTool;
            this.dirRouter = millingtool.dirRouter;
            this.Priority = millingtool.Priority;
            // Copies the string reference; see TwinTool for why sharing it is harmless.
            this.TwinTool = millingtool.TwinTool;
            this.UsableToolLength = millingtool.UsableToolLength;
        }

        /// <summary>
        /// Returns object to match the base signature, so callers cast the result to MillingTool.
        /// </summary>
        public override object Clone()
        {
            // Always builds exactly a MillingTool, so a derived type that does not override Clone
            // would get a MillingTool copy without its own state.
            return new MillingTool(this);
        }
        #endregion
        #region Enum
        /// <summary>
        /// Nested in MillingTool, so code outside this class refers to it as
        /// MillingTool.CustomMillingDirection. Its values run from 0 to 2.
        /// </summary>
        public enum CustomMillingDirection
        {
            /// <summary>
            /// All is the zero value and therefore the default. It carries AutoGenerateField =
            /// false and no name or description key, unlike the two directions below it.
            /// </summary>
            [Display(AutoGenerateField = false)]
            All = 0,
            /// <summary>
            /// These enum keys use CustomMillingDirection in their path rather than MillingTool, so
            /// they follow a different Resources naming than the property keys.
            /// </summary>
            [Display(
                Name = "Sydevan_CAM_Common_Entities_Tooling_CustomMillingDirection_ClockWise_Name", 
                Description = "Sydevan_CAM_Common_Entities_Tooling_CustomMillingDirection_ClockWise_Description",
                ResourceType = typeof(Resources))]
            ClockWise = 1,
            [Display(
                Name = "Sydevan_CAM_Common_Entities_Tooling_CustomMillingDirection_CounterClockWise_Name", 
                Description = "Sydevan_CAM_Common_Entities_Tooling_CustomMillingDirection_CounterClockWise_Description",
                ResourceType = typeof(Resources))]
            CounterClockWise = 2
        }

        /// <summary>
        /// A single-member enum, whose only value, 0, is the default for dirRouter.
        /// </summary>
        public enum DirectionOfRouter
        {
            [Display(Name = "Sydevan_CAM_Common_Entities_Tooling_DirectionOfRouter_RoughEndMilling_Name",
                Description = "Sydevan_CAM_Common_Entities_Tooling_DirectionOfRouter_RoughEndMilling_Description",
                ResourceType = typeof(Resources))]
            RoughEndMilling = 0
        }
        #endregion
    }
}
