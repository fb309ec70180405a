/*
 * Describes one machining tool for the rest of the program: its name, sizes, identifiers, and
 * several per-output-format settings. Derived tool classes add their own members, copy the shared
 * ones through the protected copy constructor, and implement Clone. Each setter backed by a
 * private field raises PropertyChanged and sets isDirty; the auto-properties do neither. The same
 * type is read and written through two JSON libraries (each via a polymorphic converter) and
 * through XmlSerializer (via XmlInclude). For property-grid display, Filter turns a parent's text
 * into a format key and returns a filter string, built from LinkedFormat attributes and cached per
 * format and concrete class name.
 */
#region using

using DevExpress.Mvvm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using System.Xml.Serialization;
using Sydevan.CAM.Common.Attributes;
using Sydevan.CAM.Common.Interfaces;
using Sydevan.CAM.Common.Properties;
using Sydevan.CAM.Utilities.Attributes;
using Sydevan.CAM.Utilities.IO;
using Newtonsoft.Json;
using IconAttribute = Sydevan.CAM.Utilities.Attributes.IconAttribute;

#endregion

namespace Sydevan.CAM.Common.Entities.Tooling
{
   /// <summary>
   /// Both JSON libraries are given a converter generic on Tool, because the class is abstract and
   /// a concrete type has to be chosen on read. XmlInclude names the four derived classes that
   /// XmlSerializer may write or read wherever a Tool-typed member appears.
   /// </summary>
   [Newtonsoft.Json.JsonConverter(typeof(PolymorphicNewtonJsonConverter<Tool>))]
   [System.Text.Json.Serialization.JsonConverter(typeof(PolymorphicSystemJsonConverter<Tool>))]
   [XmlInclude(typeof(DrillTool))]
   [XmlInclude(typeof(MillingTool))]
   [XmlInclude(typeof(SawTool))]
   [XmlInclude(typeof(CustomMillingTool))]
   [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
   public abstract class Tool : INotifyPropertyChanged, ITypeDiscriminator, ICloneable, IPropertyGridVisualizer
   {
      /// <summary>
      /// Every enum in this class follows the same pattern: Display takes its Name and Description
      /// as resource keys on the Resources type, so the grid shows localized text. Explicit numbers
      /// keep each member's integer value fixed even if declarations are reordered.
      /// </summary>
      public enum DrillMode
      {
         [Display
         (
            ResourceType = typeof (Common.Properties.Resources),
            Name = (nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_DrillMode_Slow_fastToDepth_Name)),
            Description = (nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillMode_Slow_fastToDepth_Description))
         )]
         Slow_fastToDepth = 0,
         [Display
         (
            ResourceType = typeof (Common.Properties.Resources),
            Name = (nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_DrillMode_Fast_fastToDepth_Name)),
            Description = (nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillMode_Fast_fastToDepth_Description))
         )]
         Fast_fastToDepth = 1,
         [Display
         (
            ResourceType = typeof (Common.Properties.Resources),
            Name = (nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillMode_Slow_fast_slowThrough_Name)),
            Description = (nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillMode_Slow_fast_slowThrough_Description))
         )]
         Slow_fast_slowThrough = 2,
         [Display
         (
            ResourceType = typeof (Common.Properties.Resources),
            Name = (nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillMode_Fast_fast_fastThrough_Name)),
            Description = (nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillMode_Fast_fast_fastThrough_Description))
         )]
         Fast_fast_fastThrough = 3,
         [Display
         (
            ResourceType = typeof (Common.Properties.Resources),
            Name = (nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillMode_Slow_fastToDepthFromDownSide_Name)),
            Description = (nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillMode_Slow_fastToDepthFromDownSide_Description))
         )]
         Slow_fastToDepthFromDownSide = 4,
         [Display
         (
            ResourceType = typeof (Common.Properties.Resources),
            Name = (nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillMode_Fast_fastFromBelow_Name)),
            Description = (nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillMode_Fast_fastFromBelow_Description))
         )]
         Fast_fastFromBelow = 5,

         [Display
         (
            ResourceType = typeof (Common.Properties.Resources),
            Name = (nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillMode_Slow_fast_slowToDepthFromDownSide_Name)),
            Description = (nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillMode_Slow_fast_slowToDepthFromDownSide_Description))
         )]
         Slow_fast_slowToDepthFromDownSide = 6,

         [Display
         (
            ResourceType = typeof (Common.Properties.Resources),
            Name = (nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillMode_Fast_fast_fastFromBelow_Name)),
            Description = (nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillMode_Fast_fast_fastFromBelow_Description))
         )]
         Fast_fast_fastFromBelow = 7,

         [Display
         (ResourceType = typeof (Common.Properties.Resources),
            Name = (nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillMode_DrillingWithReturn_Name)),
            Description = (nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_DrillMode_DrillingWithReturn_Description))
         )]
         DrillingWithReturn = 8,

         [Display
         (
            ResourceType = typeof (Common.Properties.Resources),
            Name = (nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillMode_DrillingWithRetractionFromBelow_Name)),
            Description = (nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillMode_DrillingWithRetractionFromBelow_Description))
         )]
         DrillingWithRetractionFromBelow = 9,
      }

      /// <summary>
      /// Two retract options. Default is 0, so an unset RetractMode field holds Default.
      /// </summary>
      public enum RetractModes
      {
         [Display
         (
            ResourceType = typeof (Common.Properties.Resources),
            Name = (nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_RetractModes_Default_Name)),
            Description = (nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_RetractModes_Default_Description))
         )]
         Default = 0,

         [Display
         (
            Name = (nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_RetractModes_ASAP_Name)),
            ResourceType = typeof (Common.Properties.Resources),
            Description = (nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_RetractModes_ASAP_Description))
         )]
         ASAP = 1,
      }

      /// <summary>
      /// Explicit values 0 to 6. Only four concrete tool classes are listed in the XmlInclude
      /// attributes above, so this enum and the class hierarchy are separate lists.
      /// </summary>
      public enum Types
      {
         [Display(ResourceType = typeof(Common.Properties.Resources),
                  Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Types_Drill_Name),
                  Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Types_Drill_Description))]
         Drill = 0,

         [Display(ResourceType = typeof(Common.Properties.Resources),
                  Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Types_Saw_Name),
                  Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Types_Saw_Description))]
         Saw = 1,

         [Display(ResourceType = typeof(Common.Properties.Resources),
                  Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Types_Milling_Name),
                  Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Types_Milling_Description))]
         Milling = 2,

         [Display(ResourceType = typeof(Common.Properties.Resources),
                  Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Types_MultiDrill_Name),
                  Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Types_MultiDrill_Description))]
         MultiDrill = 3,

         [Display(ResourceType = typeof(Common.Properties.Resources),
                  Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Types_CustomMilling_Name),
                  Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Types_CustomMilling_Description))]
         CustomMilling = 4,

         [Display(ResourceType = typeof(Common.Properties.Resources),
                  Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Types_Hinge_Name),
                  Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Types_Hinge_Description))]
         Hinge = 5,

         [Display(ResourceType = typeof(Common.Properties.Resources),
                  Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Types_HyperboloidMill_Name),
                  Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Types_HyperboloidMill_Description))]
         HyperboloidMill = 6,
      }

      /// <summary>
      /// Speed levels ordered by value, from Slow = 0 up to Fast = 2.
      /// </summary>
      public enum DrillSpeedMode
      {
         [Display(ResourceType = typeof(Common.Properties.Resources),
                  Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillSpeedMode_Slow_Name),
                  Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillSpeedMode_Slow_Description))]
         Slow = 0,

         [Display(ResourceType = typeof(Common.Properties.Resources),
                  Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillSpeedMode_Medium_Name),
                  Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillSpeedMode_Medium_Description))]
         Medium = 1,

         [Display(ResourceType = typeof(Common.Properties.Resources),
                  Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillSpeedMode_Fast_Name),
                  Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DrillSpeedMode_Fast_Description))]
         Fast = 2,
      }

      /// <summary>
      /// NoSlowDown is 0, so a field of this type that has never been set holds NoSlowDown.
      /// </summary>
      public enum TlFLeadIn
      {
         [Display
         (
            ResourceType = typeof (Common.Properties.Resources),
            Name = (nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_TlFLeadIn_NoSlowDown_Name)),
            Description = (nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_TlFLeadIn_NoSlowDown_Description))
         )]
         NoSlowDown = 0,

         [Display
         (
            ResourceType = typeof (Common.Properties.Resources),
            Name = (nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_TlFLeadIn_SlowDownUpstairs_Name)),
            Description = (nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_TlFLeadIn_SlowDownUpstairs_Description))
         )]
         SlowDownUpstairs = 1,

         [Display
         (
            ResourceType = typeof (Common.Properties.Resources),
            Name = (nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_TlFLeadIn_SlowDownDownstairs_Name)),
            Description = (nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_TlFLeadIn_SlowDownDownstairs_Description))
         )]
         SlowDownDownstairs = 2,

         [Display
         (
            ResourceType = typeof (Common.Properties.Resources),
            Name = (nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_TlFLeadIn_SlowDownUpAndDown_Name)),
            Description = (nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_TlFLeadIn_SlowDownUpAndDown_Description))
         )]
         SlowDownUpAndDown = 3,
      }

      /// <summary>
      /// Its resource keys use a shorter Tool_DirectionLimitation_ naming, unlike the other enums,
      /// and descriptions end in _Descr. NA = 0 is the default value.
      /// </summary>
      public enum DirectionLimitation
      {
         [Display(ResourceType = typeof(Common.Properties.Resources),
                  Name = nameof(Resources.Tool_DirectionLimitation_NA),
                  Description = nameof(Resources.Tool_DirectionLimitation_NA_Descr))]
         NA = 0,

         [Display(ResourceType = typeof(Common.Properties.Resources),
                  Name = nameof(Resources.Tool_DirectionLimitation_HLTR),
                  Description = nameof(Resources.Tool_DirectionLimitation_HLTR_Descr))]
         Hor_Left_To_Right = 1,

         [Display(ResourceType = typeof(Common.Properties.Resources),
                  Name = nameof(Resources.Tool_DirectionLimitation_HRTL),
                  Description = nameof(Resources.Tool_DirectionLimitation_HRTL_Descr))]
         Hor_Right_To_Left = 2,

         [Display(ResourceType = typeof(Common.Properties.Resources),
                  Name = nameof(Resources.Tool_DirectionLimitation_VTTB),
                  Description = nameof(Resources.Tool_DirectionLimitation_VTTB_Descr))]
         Ver_Top_To_Bottom = 3,

         [Display(ResourceType = typeof(Common.Properties.Resources),
                  Name = nameof(Resources.Tool_DirectionLimitation_VBTT),
                  Description = nameof(Resources.Tool_DirectionLimitation_VBTT_Descr))]
         Ver_Bottom_To_Top = 4
      }

      /// <summary>
      /// Three values. omniDirectional keeps its lower-case member name as written.
      /// </summary>
      public enum DirectionOfRotation
      {
         [Display
         (
            ResourceType = typeof (Common.Properties.Resources),
            Name = (nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_DirectionOfRotation_Clockwise_Name)),
            Description = (nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DirectionOfRotation_Clockwise_Description))
         )]
         Clockwise = 0,

         [Display
         (
            ResourceType = typeof (Common.Properties.Resources),
            Name = (nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_DirectionOfRotation_CounterClockwise_Name)),
            Description = (nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DirectionOfRotation_CounterClockwise_Description))
         )]
         CounterClockwise = 1,

         [Display
         (
            ResourceType = typeof (Common.Properties.Resources),
            Name = (nameof (Resources.Sydevan_CAM_Common_Entities_Tooling_DirectionOfRotation_omniDirectional_Name)),
            Description = (nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_DirectionOfRotation_omniDirectional_Description))
         )]
         omniDirectional = 2,
      }

      /// <summary>
      /// NotApplicable = 0 is what an unassigned field of this type holds.
      /// </summary>
      public enum CuttingTechniques
      {
         [Display(ResourceType = typeof(Common.Properties.Resources),
                  Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_CuttingTechniques_NotApplicable_Name),
                  Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_CuttingTechniques_NotApplicable_Description))]
         NotApplicable = 0,

         [Display(ResourceType = typeof(Common.Properties.Resources),
                  Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_CuttingTechniques_Conventional_Name),
                  Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_CuttingTechniques_Conventional_Description))]
         Conventional = 1,

         [Display(ResourceType = typeof(Common.Properties.Resources),
                  Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_CuttingTechniques_Climb_Name),
                  Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_CuttingTechniques_Climb_Description))]
         Climb = 2,
      }

      /// <summary>
      /// Each concrete tool supplies its own copy. The protected copy constructor below covers the
      /// members declared on Tool.
      /// </summary>
      public abstract object Clone();

      /// <summary>
      /// Ignored by both JSON serializers and hidden from the grid. Only OnPropertyChanged sets it
      /// to true. It is never cleared in this class, so resetting it is left to callers.
      /// </summary>
      [System.Text.Json.Serialization.JsonIgnore]
      [Newtonsoft.Json.JsonIgnore]
      [Display(AutoGenerateField = false)]
      public bool isDirty { get; set; }

      /// <summary>
      /// Computed from the runtime class, so a DrillTool instance returns "DrillTool". It has no
      /// setter, which is why the copy constructor leaves it out.
      /// </summary>
      [Display(Order = 1, ResourceType = typeof(Common.Properties.Resources),
               Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Tool_Type_Name),
               Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Tool_Type_Description))]
      [LocalizedCategory(typeof(Common.Properties.Resources),
                         nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Tool_Type_LocalizedCategory))]
      [Icon("/CADIMPORT;component/images/NewIcons/Settings.png")]
      public string Type => GetType().Name;

      /// <summary>
      /// Backing field for Name. The setter does not compare old and new values, so assigning the
      /// same name still notifies and sets isDirty.
      /// </summary>
      private string _Name;

      /// <summary>
      /// Required only takes effect when validation runs through DataAnnotations. The setter itself
      /// accepts null or empty names, and ToString then handles the null case.
      /// </summary>
      [Display(Order = 2, ResourceType = typeof(Common.Properties.Resources),
               Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Tool_Name_Name),
               Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Tool_Name_Description))]
      [Required(ErrorMessage = "Every tool needs a name")]
      [LocalizedCategory(typeof(Common.Properties.Resources), nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Tool_Name_LocalizedCategory))]
      public string Name
      {
         get => _Name;
         set
         {
            _Name = value;
            // The name is passed literally instead of through CallerMemberName, so it must be kept
            // equal to the property name if the property is renamed.
            OnPropertyChanged("Name");
         }
      }

      private string _Comment;

      [Display(Order = 3, Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Tool_Comment_Name),
               Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Tool_Comment_Description),
               ResourceType = typeof(Common.Properties.Resources))]
      [LocalizedCategory(typeof(Common.Properties.Resources), nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Tool_Comment_LocalizedCategory))]
      public string Comment
      {
         get => _Comment;
         set
         {
            _Comment = value;
            OnPropertyChanged("Comment");
         }
      }

      /// <summary>
      /// Backing field for Diameter, the tool's main size value.
      /// </summary>
      private double _Diameter;

      /// <summary>
      /// Range(0,10000) is metadata read by validation or the grid. The setter stores any double,
      /// including negative values, without a check.
      /// </summary>
      [Display(Order = 10, Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Tool_Diameter_Name),
               Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Tool_Diameter_Description),
               ResourceType = typeof(Properties.Resources))]
      [Range(0,10000)]
      [Icon("SvgImages/RichEdit/RulerVertical.svg")]
      [LocalizedCategory(typeof(Common.Properties.Resources), nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Tool_Diameter_LocalizedCategory))]
      public double Diameter
      {
         get => _Diameter;
         set
         {
            _Diameter = value;
            OnPropertyChanged("Diameter");
         }
      }

      /// <summary>
      /// Nothing in this class keeps minDiameter &lt;= Diameter &lt;= maxDiameter. These two
      /// setters are independent, and getProperties leaves both names out.
      /// </summary>
      private double _minDiameter;

      [Display(ResourceType = typeof(Common.Properties.Resources),
               Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Tool_minDiameter_Name),
               Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Tool_minDiameter_Description))]
      [Range(0, 10000)]
      [LocalizedCategory(typeof(Common.Properties.Resources), nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Tool_minDiameter_LocalizedCategory))]
      public double minDiameter
      {
         get => _minDiameter;
         set
         {
            _minDiameter = value;
            OnPropertyChanged("minDiameter");
         }
      }

      /// <summary>
      /// Backing field for the upper bound of the same diameter range.
      /// </summary>
      private double _maxDiameter;

      [Display(ResourceType = typeof(Common.Properties.Resources),
               Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Tool_maxDiameter_Name),
               Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Tool_maxDiameter_Description))]
      [LocalizedCategory(typeof(Common.Properties.Resources), nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Tool_maxDiameter_LocalizedCategory))]
      [Range(0,10000)]
      public double maxDiameter
      {
         get => _maxDiameter;
         set
         {
            _maxDiameter = value;
            OnPropertyChanged("maxDiameter");
         }
      }

      /// <summary>
      /// Backing field for ID, a free string with no uniqueness check here.
      /// </summary>
      private string _ID;

      [Display(ResourceType = typeof(Common.Properties.Resources),
               Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Tool_ID_Name),
               Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Tool_ID_Description))]
      [LocalizedCategory(typeof(Common.Properties.Resources), nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Tool_ID_LocalizedCategory))]
      public string ID
      {
         get => _ID;
         set
         {
            _ID = value;
            OnPropertyChanged("ID");
         }
      }

      /// <summary>
      /// Backing field for Spindle. Its JSON name is overridden below.
      /// </summary>
      private string _Spindle;

      /// <summary>
      /// Both JSON attributes give this property the serialized name "GroupId", while ToolGroupId
      /// below keeps its own name. A JSON field called GroupId therefore maps to Spindle, not to
      /// ToolGroupId.
      /// </summary>
      [Display(ResourceType = typeof(Common.Properties.Resources),
               Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Tool_Spindle_Name),
               Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Tool_Spindle_Description))]
      [LocalizedCategory(typeof(Common.Properties.Resources), nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Tool_Spindle_LocalizedCategory))]
      [JsonProperty("GroupId")]
      [System.Text.Json.Serialization.JsonPropertyName("GroupId")]
      public string Spindle
      {
         get => _Spindle;
         set
         {
            _Spindle = value;
            OnPropertyChanged("Spindle");
         }
      }

      /// <summary>
      /// Backing field for ToolGroupId, which is separate from the "GroupId" JSON name used by
      /// Spindle.
      /// </summary>
      private string _ToolGroupId;

      [Display(ResourceType = typeof(Common.Properties.Resources),
               Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Tool_GroupId_Name),
               Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Tool_GroupId_Description))]
      [LocalizedCategory(typeof(Common.Properties.Resources), nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Tool_GroupId_LocalizedCategory))]
      public string ToolGroupId
      {
         get => _ToolGroupId;
         set
         {
            _ToolGroupId = value;
            OnPropertyChanged("ToolGroupId");
         }
      }

      /// <summary>
      /// Backing field for IdOnMachine, kept as a string like the other identifiers.
      /// </summary>
      private string _IdOnMachine;

      [LocalizedCategory(typeof(Common.Properties.Resources), nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Tool_IdOnMachine_LocalizedCategory))]
      [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Tool_IdOnMachine_Name),
               ResourceType = typeof(Common.Properties.Resources),
               Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Tool_IdOnMachine_Description))]
      public string IdOnMachine
      {
         get => _IdOnMachine;
         set
         {
            _IdOnMachine = value;
            OnPropertyChanged("IdOnMachine");
         }
      }

      /// <summary>
      /// This is an auto-property, so changing it raises no PropertyChanged and leaves isDirty
      /// untouched. LinkedFormat lists the format keys under which getFilterString may include this
      /// row in the grid filter.
      /// </summary>
      [LocalizedCategory(typeof(Common.Properties.Resources),
                         nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Tool_RetractMode_LocalizedCategory))]
      [Display(Order = -1, Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Tool_RetractMode_Name),
               ResourceType = typeof(Common.Properties.Resources),
               Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Tool_RetractMode_Description))]
      [LinkedFormat(formats: new[] {"AES", "GCODE", "THERMWOOD", "KDT", "SYNTEC", "GENERICGCODE"})]
      public RetractModes RetractMode { get; set; }

      /// <summary>
      /// Nullable, so null means no side chosen. Its LinkedFormat lists only "MPR", so filters
      /// built for other format keys can leave this row out.
      /// </summary>
      [LocalizedCategory(typeof(Common.Properties.Resources),
                         nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Tool_Side_LocalizedCategory))]
      [Display(Order = -1, Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Tool_Side_Name),
               ResourceType = typeof(Common.Properties.Resources),
               Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Tool_Side_Description))]
      [LinkedFormat(formats: new[] {"MPR"})]
      public Side? Side { get; set; }

      /// <summary>
      /// A plain integer with no range attribute. LinkedFormat ties its grid row to the "TPA"
      /// format key.
      /// </summary>
      [LocalizedCategory(typeof(Common.Properties.Resources),
                         nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Tool_ToolTypology_LocalizedCategory))]
      [Display(Order = -1, Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Tool_ToolTypology_Name),
               ResourceType = typeof(Common.Properties.Resources),
               Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_Tool_ToolTypology_Description))]
      [LinkedFormat(formats: new[] {"TPA"})]
      public int ToolTypology { get; set; }

      /// <summary>
      /// Its Display and category reuse MillingTool resource keys. When it is false,
      /// getFilterString adds a clause that hides the HoodPosition row whatever the cached filter
      /// allows.
      /// </summary>
      [Display(Order = -1, Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_MillingTool_EnableHoodPosition_Name),
               Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_MillingTool_EnableHoodPosition_Description),
               ResourceType = typeof(Common.Properties.Resources))]
      [LocalizedCategory(typeof(Common.Properties.Resources),
                         nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_MillingTool_EnableBlower_LocalizedCategory))]
      [Icon("SvgImages/Icon Builder/Weather_Wind.svg")]
      [LinkedFormat(formats: new[] {"XCS"})]
      public bool EnableHoodPosition { get; set; }

      /// <summary>
      /// Range(0, 8) is metadata only; the setter stores any int. The row is visible only while
      /// EnableHoodPosition is true and the format's filter includes it.
      /// </summary>
      [Display(Order = -1, Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_MillingTool_Hood_Name),
               Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_MillingTool_Hood_Description),
               ResourceType = typeof(Common.Properties.Resources))]
      [Range(0, 8)]
      [LocalizedCategory(typeof(Common.Properties.Resources),
                         nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_MillingTool_EnableBlower_LocalizedCategory))]
      [Icon("SvgImages/Icon Builder/Weather_Wind.svg")]
      [LinkedFormat(formats: new[] { "XCS" })]
      public int HoodPosition { get; set; }

      /// <summary>
      /// Empty base constructor that derived classes chain to. It leaves every field at its
      /// default: null strings, zero numbers, and the zero member of each enum.
      /// </summary>
      protected Tool()
      {

      }

      /// <summary>
      /// Copies the fifteen settable members declared on Tool; derived classes copy their own. The
      /// setters of the backing-field properties call OnPropertyChanged, so isDirty is true when
      /// this constructor returns even if it was false on other. No handler can be attached yet, so
      /// nothing else observes these notifications. A null other throws on the first read.
      /// </summary>
      protected Tool(Tool other) : this()
      {
         isDirty            = other.isDirty;
         Comment            = other.Comment;
         Name               = other.Name;
         Diameter           = other.Diameter;
         minDiameter        = other.minDiameter;
         maxDiameter        = other.maxDiameter;
         ID                 = other.ID;
         Spindle            = other.Spindle;
         ToolGroupId        = other.ToolGroupId;
         IdOnMachine        = other.IdOnMachine;
         RetractMode        = other.RetractMode;
         Side               = other.Side;
         ToolTypology       = other.ToolTypology;
         EnableHoodPosition = other.EnableHoodPosition;
         HoodPosition       = other.HoodPosition;
      }

      /// <summary>
      /// Uses typeof(Tool), not the runtime type, so only the public properties declared here are
      /// listed, never those added by derived classes.
      /// </summary>
      [ExcludeFromCodeCoverage]
      public static List<string> getProperties()
      {
         // This gives 16 names, Type and isDirty included. After the two removals below, 14 names
         // remain. Reflection does not promise a fixed order for this list.
         List<string> toolProperties = typeof(Tool).GetProperties().Select(x => x.Name).ToList();
         // List.Remove removes the first match and returns false when the name is absent, so these
         // calls are harmless if a property is later renamed.
         toolProperties.Remove("minDiameter");
         toolProperties.Remove("maxDiameter");

         return toolProperties;
      }

      /// <summary>
      /// Raised by OnPropertyChanged. The auto-properties and isDirty never raise it.
      /// </summary>
      public event PropertyChangedEventHandler PropertyChanged;

      /// <summary>
      /// When name is omitted, CallerMemberName fills in the calling member. The explicit strings
      /// in this class pass the same names.
      /// </summary>
      [ExcludeFromCodeCoverage]
      protected void OnPropertyChanged([CallerMemberName] string name = null)
      {
         // Handlers run before isDirty is set, so a handler reading isDirty still sees the old
         // value. The null-conditional call skips raising when no one is subscribed.
         PropertyChanged?.Invoke(this,new PropertyChangedEventArgs(name));

         // isDirty is an auto-property, so this assignment does not call back into
         // OnPropertyChanged and cannot recurse.
         isDirty = true;
      }

      /// <summary>
      /// Only a null Name falls back to the class name. An empty Name returns an empty string,
      /// because ?? tests for null only.
      /// </summary>
      public override string ToString()
      {
         return Name ?? GetType().Name;
      }

      /// <summary>
      /// Every tool is shown; parent and args are ignored.
      /// </summary>
      [ExcludeFromCodeCoverage]
      public bool ShouldVisualize(object parent, object[] args = null)
      {
         return true;
      }

      /// <summary>
      /// The parent's ToString() result is used as the format key. args is not used.
      /// </summary>
      [ExcludeFromCodeCoverage]
      public string Filter(object parent, object[] args = null)
      {
         string parentAsString = parent?.ToString();

         // A null parent, or one whose text is null or empty, yields null instead of a filter
         // string, and nothing is cached for it.
         if (string.IsNullOrEmpty(parentAsString)) return null;

         // For example, a parent whose text is "XCS" produces the filter for the XCS format and
         // this tool's class.
         return getFilterString(parentAsString);
      }

      /// <summary>
      /// Static, so shared by every Tool instance. Outer key: format text. Inner key: concrete
      /// class name. Value: the built filter. Entries are only ever added, one per distinct format
      /// and class pair, and never removed.
      /// </summary>
      private static Dictionary<string, Dictionary<string, string>> cachingFilters =
         new Dictionary<string, Dictionary<string, string>>();

      /// <summary>
      /// Builds or fetches the cached filter for this format and runtime class, then applies the
      /// per-instance hood rule on top of it.
      /// </summary>
      [ExcludeFromCodeCoverage]
      private string getFilterString(string format)
      {
         // On the first request for a format, an empty inner dictionary is stored before any class
         // filter is built for it.
         if(!cachingFilters.TryGetValue(format,out Dictionary<string, string> formatFilter))
         {
            formatFilter = new Dictionary<string, string>();
            cachingFilters[format] = formatFilter;
         }

         // The inner key is the runtime class name, so all instances of one class share a single
         // cached string for a given format.
         if (!formatFilter.TryGetValue(GetType().Name, out string driverToolClassFilter))
         {
            // GetType() includes members of derived classes. Each property that
            // LinkedFormatAttribute.IsAllowed accepts for this format becomes one [Path] equality
            // clause. For example, allowed Name and HoodPosition give "[Path] = 'Name' OR [Path] =
            // 'HoodPosition' OR Contains([Path], '[')". The final clause also keeps any row whose
            // path contains '['.
            driverToolClassFilter = string.Join(" OR ", GetType()
                                                        .GetProperties()
                                                        .Where(x => LinkedFormatAttribute.IsAllowed(x, format))
                                                        .Select(y => $"[Path] = '{y.Name}'")) + " OR Contains([Path], '[')";

            // The cached string excludes the hood rule, so it stays valid for instances whose
            // EnableHoodPosition differs.
            formatFilter[GetType().Name] = driverToolClassFilter;
         }

         // Applied on every call from the current instance, and never stored in the cache. With
         // EnableHoodPosition false, the filter above becomes "Not([Path] = 'HoodPosition') And
         // (...)" wrapped around the cached string.
         if (!EnableHoodPosition)
         {
            driverToolClassFilter = $"Not([Path] = 'HoodPosition') And ({driverToolClassFilter})";
         }

         return driverToolClassFilter;
      }

      /// <summary>
      /// Always returns false; nothing in this class changes it.
      /// </summary>
      [ExcludeFromCodeCoverage]
      public bool ShowCategories()
      {
         return false;
      }
   }
}
