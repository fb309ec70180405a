/*
 * Exposes localized text for tool settings as static, read-only string properties. Each property's
 * key is made of a tooling entity, one of its members and a Description, LocalizedCategory or Name
 * suffix. Every getter passes a key identical to its own property name to
 * ResourceManager.GetString, together with the shared resourceCulture field; that manager and that
 * culture are the only state involved. Nothing is cached: each read does a fresh lookup, and a
 * change to resourceCulture is seen by the next read of any property. The properties don't depend
 * on each other, so they can be read in any order.
 */
namespace Sydevan.CAM.Common.Properties {
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des valeurs localisées.
    /// </summary>
    public partial class Resources {

        /// <summary>
        /// Opens the three properties for the MillingTool LeadInDistance member. Their keys share
        /// one prefix and differ only in the final Description, LocalizedCategory or Name segment,
        /// which is the layout most groups in this class follow.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInDistance_Description {
            get {
                // The literal must match the resource entry exactly. ResourceManager compares
                // names case-sensitively unless its IgnoreCase flag is set, so changing this
                // string, even only its casing, makes the lookup miss. A missing entry makes
                // GetString return null rather than throw, and that null reaches the caller
                // unchanged.
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInDistance_Description", resourceCulture);
            }
        }
        /// <summary>
        /// Category text is fetched the same way as names and descriptions, because the suffix is
        /// simply part of the key. A member with no category entry has no property here at all, as
        /// with RetractModes and TlFLeadIn further down.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInDistance_LocalizedCategory {
            get {
                // Using the class-wide resourceCulture rather than a culture argument gives every
                // caller text in the same culture. When that field is null, GetString falls back
                // to the current thread's CultureInfo.CurrentUICulture.
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInDistance_LocalizedCategory", resourceCulture);
            }
        }
        /// <summary>
        /// How a key is built, shown with this one: the prefix Sydevan_CAM_Common_Entities_Tooling,
        /// the entity MillingTool, the member LeadInDistance and the suffix Name, joined by
        /// underscores, give exactly the literal passed below.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInDistance_Name {
            get {
                // Suppose resourceCulture is fr-FR. GetString first tries fr-FR, then the parent
                // fr, then the neutral resources, and the first culture that holds this key
                // supplies the returned text.
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInDistance_Name", resourceCulture);
            }
        }
        /// <summary>
        /// LeadInFeed group. Like every property in the class it has only a getter, so its value
        /// changes only through the resource data or through resourceCulture, never by assignment.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInFeed_Description {
            get {
                // The getter returns exactly what the resource holds: nothing is trimmed,
                // formatted or checked for emptiness. An entry stored as an empty string comes
                // back empty, not null.
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInFeed_Description", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInFeed_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInFeed_LocalizedCategory", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInFeed_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInFeed_Name", resourceCulture);
            }
        }
        /// <summary>
        /// LeadInSpeed group. Each read repeats the resource lookup, so a caller reading these
        /// strings inside a loop can keep the result in a local; nothing would go stale within the
        /// loop unless resourceCulture changes.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInSpeed_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInSpeed_Description", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInSpeed_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInSpeed_LocalizedCategory", resourceCulture);
            }
        }
        /// <summary>
        /// The Name getter sits after Description and LocalizedCategory because properties follow
        /// their keys in sorted order, and Description sorts before LocalizedCategory, which sorts
        /// before Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInSpeed_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInSpeed_Name", resourceCulture);
            }
        }
        /// <summary>
        /// LeadInType group. As with the other members, the three entries are independent, so a
        /// translation can supply the Name while the Description falls back to the neutral text.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInType_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInType_Description", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInType_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInType_LocalizedCategory", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInType_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInType_Name", resourceCulture);
            }
        }
        /// <summary>
        /// LeadInZ closes the lead-in members of MillingTool. Groups are placed in key order
        /// without regard to case, so a new entry keeps that layout when inserted where its key
        /// sorts.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInZ_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInZ_Description", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInZ_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInZ_LocalizedCategory", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInZ_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInZ_Name", resourceCulture);
            }
        }
        /// <summary>
        /// LeadOutAngle opens the lead-out members of MillingTool. The lead-out groups mirror the
        /// lead-in ones for Distance, Feed, Speed, Type and Z, with Angle as an extra member on
        /// this side.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutAngle_Description {
            get {
                // Changing the key to the lead-in spelling would make this getter return the
                // LeadIn text, or null, without any compile error; only the string literal links a
                // property to its entry.
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutAngle_Description", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutAngle_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutAngle_LocalizedCategory", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutAngle_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutAngle_Name", resourceCulture);
            }
        }
        /// <summary>
        /// LeadOutDistance group. Its keys differ from the LeadInDistance ones only in the member
        /// segment, so both sets of entries must exist in each resource file for both properties to
        /// return text.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutDistance_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutDistance_Description", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutDistance_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutDistance_LocalizedCategory", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutDistance_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutDistance_Name", resourceCulture);
            }
        }
        /// <summary>
        /// LeadOutFeed group. A satellite culture may leave out any single key; the lookup then
        /// returns the neutral-culture text for that key alone, not for the whole group.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutFeed_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutFeed_Description", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutFeed_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutFeed_LocalizedCategory", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutFeed_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutFeed_Name", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutSpeed_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutSpeed_Description", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutSpeed_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutSpeed_LocalizedCategory", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutSpeed_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutSpeed_Name", resourceCulture);
            }
        }
        /// <summary>
        /// LeadOutType group. Its getters work the same way as LeadInType's, but they read separate
        /// entries, so one can be edited without touching the other.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutType_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutType_Description", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutType_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutType_LocalizedCategory", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutType_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutType_Name", resourceCulture);
            }
        }
        /// <summary>
        /// LeadOutZ group, the last lead-out member before the remaining MillingTool settings.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutZ_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutZ_Description", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutZ_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutZ_LocalizedCategory", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutZ_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadOutZ_Name", resourceCulture);
            }
        }
        /// <summary>
        /// MachiningFeed for MillingTool. SawTool has its own MachiningFeed keys further down;
        /// because the entity segment differs, these are separate entries and translating one
        /// leaves the other as it was.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_MachiningFeed_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_MachiningFeed_Description", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_MachiningFeed_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_MachiningFeed_LocalizedCategory", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_MachiningFeed_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_MachiningFeed_Name", resourceCulture);
            }
        }
        /// <summary>
        /// RotationSpeed for MillingTool, with the same split as MachiningFeed: the SawTool
        /// RotationSpeed properties read different keys and can return different text.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_RotationSpeed_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_RotationSpeed_Description", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_RotationSpeed_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_RotationSpeed_LocalizedCategory", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_RotationSpeed_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_RotationSpeed_Name", resourceCulture);
            }
        }
        /// <summary>
        /// ZInterpolationIn and ZInterpolationOut close the MillingTool members. Each has its own
        /// full set of Description, LocalizedCategory and Name keys.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_ZInterpolationIn_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_ZInterpolationIn_Description", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_ZInterpolationIn_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_ZInterpolationIn_LocalizedCategory", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_ZInterpolationIn_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_ZInterpolationIn_Name", resourceCulture);
            }
        }
        /// <summary>
        /// ZInterpolationOut group. Its keys differ from the ZInterpolationIn ones only in the last
        /// letters of the member segment, so a slip in one literal would point the getter at the
        /// other group.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_ZInterpolationOut_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_ZInterpolationOut_Description", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_ZInterpolationOut_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_ZInterpolationOut_LocalizedCategory", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_ZInterpolationOut_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_ZInterpolationOut_Name", resourceCulture);
            }
        }
        /// <summary>
        /// MultiDrillTool members start here, with Dir. The entity segment changes, but the getter
        /// form and the suffix layout stay the same as for MillingTool.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_Dir_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_Dir_Description", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_Dir_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_Dir_LocalizedCategory", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_Dir_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_Dir_Name", resourceCulture);
            }
        }
        /// <summary>
        /// NumberOfDrills group. The properties return text only; no number is parsed or checked
        /// here, whatever the member name suggests.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_NumberOfDrills_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_NumberOfDrills_Description", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_NumberOfDrills_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_NumberOfDrills_LocalizedCategory", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_NumberOfDrills_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_NumberOfDrills_Name", resourceCulture);
            }
        }
        /// <summary>
        /// ReplacementTool has only a LocalizedCategory entry, so there are no Name or Description
        /// properties for this member. Code asking for them fails to compile rather than getting
        /// null at run time.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_ReplacementTool_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_ReplacementTool_LocalizedCategory", resourceCulture);
            }
        }
        /// <summary>
        /// Spacing group, back to the full set of three keys.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_Spacing_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_Spacing_Description", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_Spacing_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_Spacing_LocalizedCategory", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_Spacing_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_Spacing_Name", resourceCulture);
            }
        }
        /// <summary>
        /// SubDrills group. Like the others, its getters can return null when the key is absent
        /// from every culture the lookup tries, so callers that concatenate or measure the text
        /// must allow for that.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_SubDrills_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_SubDrills_Description", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_SubDrills_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_SubDrills_LocalizedCategory", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_SubDrills_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_SubDrills_Name", resourceCulture);
            }
        }
        /// <summary>
        /// Tolerance group. A change to resourceCulture between reading its Name and its
        /// Description can return the two in different languages, since each getter reads the field
        /// separately.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_Tolerance_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_Tolerance_Description", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_Tolerance_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_Tolerance_LocalizedCategory", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_Tolerance_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_Tolerance_Name", resourceCulture);
            }
        }
        /// <summary>
        /// ToolList group. Its key follows the same Entities_Tooling_MultiDrillTool prefix as the
        /// rest of this entity.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_ToolList_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_ToolList_Description", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_ToolList_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_ToolList_LocalizedCategory", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_ToolList_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_ToolList_Name", resourceCulture);
            }
        }
        /// <summary>
        /// UseAsBlock group. The texts are looked up by name only; the class holds no link between
        /// these strings and any boolean or other value they may label.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_UseAsBlock_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_UseAsBlock_Description", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_UseAsBlock_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_UseAsBlock_LocalizedCategory", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_UseAsBlock_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_UseAsBlock_Name", resourceCulture);
            }
        }
        /// <summary>
        /// UseByDefault closes the MultiDrillTool members.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_UseByDefault_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_UseByDefault_Description", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_UseByDefault_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_UseByDefault_LocalizedCategory", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_UseByDefault_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MultiDrillTool_UseByDefault_Name", resourceCulture);
            }
        }
        /// <summary>
        /// RetractModes entries ASAP and Default each have only Description and Name, with no
        /// LocalizedCategory, unlike the tool members above.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_RetractModes_ASAP_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_RetractModes_ASAP_Description", resourceCulture);
            }
        }
        /// <summary>
        /// ASAP Name entry. The member segment is used as it stands, in capitals, and must match
        /// the resource key in that exact casing.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_RetractModes_ASAP_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_RetractModes_ASAP_Name", resourceCulture);
            }
        }
        /// <summary>
        /// Default entries for RetractModes, read with the same culture and fallback rules as every
        /// other property.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_RetractModes_Default_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_RetractModes_Default_Description", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_RetractModes_Default_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_RetractModes_Default_Name", resourceCulture);
            }
        }
        /// <summary>
        /// SawTool members start with DirLimitation. This entity has eleven members, each with a
        /// full set of three keys.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_SawTool_DirLimitation_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_SawTool_DirLimitation_Description", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_SawTool_DirLimitation_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_SawTool_DirLimitation_LocalizedCategory", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_SawTool_DirLimitation_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_SawTool_DirLimitation_Name", resourceCulture);
            }
        }
        /// <summary>
        /// The lowercase d in dirRotation is part of both the property name and the key and must
        /// stay matched. Because ordering ignores case, this group sits between DirLimitation and
        /// Explode.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_SawTool_dirRotation_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_SawTool_dirRotation_Description", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_SawTool_dirRotation_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_SawTool_dirRotation_LocalizedCategory", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_SawTool_dirRotation_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_SawTool_dirRotation_Name", resourceCulture);
            }
        }
        /// <summary>
        /// Explode group. The getters carry no logic beyond the lookup, so the meaning of each
        /// setting lives entirely in the resource text.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_SawTool_Explode_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_SawTool_Explode_Description", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_SawTool_Explode_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_SawTool_Explode_LocalizedCategory", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_SawTool_Explode_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_SawTool_Explode_Name", resourceCulture);
            }
        }
        /// <summary>
        /// LeadIn group for SawTool. SawTool has single LeadIn and LeadOut members rather than the
        /// Distance, Feed, Speed, Type and Z split used for MillingTool.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_SawTool_LeadIn_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_SawTool_LeadIn_Description", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_SawTool_LeadIn_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_SawTool_LeadIn_LocalizedCategory", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_SawTool_LeadIn_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_SawTool_LeadIn_Name", resourceCulture);
            }
        }
        /// <summary>
        /// LeadinMachiningFeed is spelled with a lowercase i, unlike LeadIn above. Under
        /// case-sensitive comparison a key spelled LeadInMachiningFeed would miss the entry.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_SawTool_LeadinMachiningFeed_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_SawTool_LeadinMachiningFeed_Description", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_SawTool_LeadinMachiningFeed_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_SawTool_LeadinMachiningFeed_LocalizedCategory", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_SawTool_LeadinMachiningFeed_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_SawTool_LeadinMachiningFeed_Name", resourceCulture);
            }
        }
        /// <summary>
        /// LeadOut group for SawTool, the counterpart of the LeadIn group above with its own three
        /// keys.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_SawTool_LeadOut_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_SawTool_LeadOut_Description", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_SawTool_LeadOut_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_SawTool_LeadOut_LocalizedCategory", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_SawTool_LeadOut_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_SawTool_LeadOut_Name", resourceCulture);
            }
        }
        /// <summary>
        /// MachiningFeed for SawTool, separate from the MillingTool entry with the same member
        /// name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_SawTool_MachiningFeed_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_SawTool_MachiningFeed_Description", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_SawTool_MachiningFeed_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_SawTool_MachiningFeed_LocalizedCategory", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_SawTool_MachiningFeed_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_SawTool_MachiningFeed_Name", resourceCulture);
            }
        }
        /// <summary>
        /// Overlap group. Any translation must keep the exact key; only the value side of the
        /// resource entry is meant to change per culture.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_SawTool_Overlap_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_SawTool_Overlap_Description", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_SawTool_Overlap_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_SawTool_Overlap_LocalizedCategory", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_SawTool_Overlap_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_SawTool_Overlap_Name", resourceCulture);
            }
        }
        /// <summary>
        /// RotationSpeed for SawTool. Its text comes from different keys than the MillingTool
        /// property of the same member name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_SawTool_RotationSpeed_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_SawTool_RotationSpeed_Description", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_SawTool_RotationSpeed_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_SawTool_RotationSpeed_LocalizedCategory", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_SawTool_RotationSpeed_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_SawTool_RotationSpeed_Name", resourceCulture);
            }
        }
        /// <summary>
        /// SafetyDistance group. A culture lacking these keys gets the neutral text through
        /// fallback.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_SawTool_SafetyDistance_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_SawTool_SafetyDistance_Description", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_SawTool_SafetyDistance_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_SawTool_SafetyDistance_LocalizedCategory", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_SawTool_SafetyDistance_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_SawTool_SafetyDistance_Name", resourceCulture);
            }
        }
        /// <summary>
        /// SawWidth closes the SawTool members.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_SawTool_SawWidth_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_SawTool_SawWidth_Description", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_SawTool_SawWidth_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_SawTool_SawWidth_LocalizedCategory", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_SawTool_SawWidth_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_SawTool_SawWidth_Name", resourceCulture);
            }
        }
        /// <summary>
        /// TlFLeadIn values NoSlowDown, SlowDownDownstairs and SlowDownUpAndDown each have
        /// Description and Name entries only, with no category.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_TlFLeadIn_NoSlowDown_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_TlFLeadIn_NoSlowDown_Description", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_TlFLeadIn_NoSlowDown_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_TlFLeadIn_NoSlowDown_Name", resourceCulture);
            }
        }
        /// <summary>
        /// SlowDownDownstairs entries. They are looked up by the same exact-key rule as all the
        /// others.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_TlFLeadIn_SlowDownDownstairs_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_TlFLeadIn_SlowDownDownstairs_Description", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_TlFLeadIn_SlowDownDownstairs_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_TlFLeadIn_SlowDownDownstairs_Name", resourceCulture);
            }
        }
        /// <summary>
        /// SlowDownUpAndDown, the last TlFLeadIn value. Its Name getter is the final property in
        /// this part of the class.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Tooling_TlFLeadIn_SlowDownUpAndDown_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_TlFLeadIn_SlowDownUpAndDown_Description", resourceCulture);
            }
        }
        public static string Sydevan_CAM_Common_Entities_Tooling_TlFLeadIn_SlowDownUpAndDown_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_TlFLeadIn_SlowDownUpAndDown_Name", resourceCulture);
            }
        }
    }
}
