/*
 * Defines a fixed list of 95 named choices: a None entry, eighty numbered EXT entries, PartCalc,
 * three PartRemark entries and ten CNCOut entries. Each member carries a DisplayAttribute whose
 * Name and Description are not literal text. They are keys into the Resources type, so code that
 * asks the attribute for its text through GetName or GetDescription gets the string returned by
 * the matching static property on Resources. Every key is written with nameof, so a missing or
 * renamed resource member fails the build instead of turning up later when the text is displayed.
 * No member sets an explicit value, so each member's integer is its position in the declaration,
 * counting from zero.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Resources;

using Sydevan.CAM.Common.Properties;

namespace Sydevan.CAM.Common.Entities
{
    /// <summary>
    /// The underlying type is the default int, and values run without gaps from 0 for None to 94
    /// for CNCOut10. Inserting, removing or reordering a member changes the integer of every member
    /// after it. Any number already stored or sent elsewhere would then map to a different member.
    /// Casting an int outside 0 to 94 to this type still compiles and runs, but the result matches
    /// no member, Enum.IsDefined returns false for it, and it has no DisplayAttribute to read.
    /// </summary>
    public enum PartFeedBackFields
    {
        /// <summary>
        /// None has the value 0, so it is also default(PartFeedBackFields) and the value of any
        /// field of this type that was never assigned. Code that reads an uninitialized field
        /// therefore sees None instead of an undefined number, and still finds a DisplayAttribute
        /// for it. Its resource keys follow the same pattern as every other member: the namespace,
        /// the enum name and the member name joined by underscores, then _Name or _Description.
        /// </summary>
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_None_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_None_Description), ResourceType = typeof(Resources))]
        None,
        /// <summary>
        /// From EXT01 through EXT80 the number in the member name equals its integer value, because
        /// None takes 0 and these eighty members follow in order. For example, EXT01 is 1, EXT37 is
        /// 37 and EXT80 is 80. Casting the integer 12 gives EXT12, and EXT12 cast to int gives 12.
        /// This holds only while nothing is inserted before or among these members.
        /// </summary>
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT01_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT01_Description), ResourceType = typeof(Resources))]
        EXT01,
        /// <summary>
        /// Only the Name and Description properties of the attribute are set.
        /// DisplayAttribute.GetShortName falls back to the Name text when ShortName is null, so
        /// asking for a short name gives the same resource string as GetName. GetPrompt and
        /// GetGroupName return null for every member here.
        /// </summary>
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT02_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT02_Description), ResourceType = typeof(Resources))]
        EXT02,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT03_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT03_Description), ResourceType = typeof(Resources))]
        EXT03,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT04_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT04_Description), ResourceType = typeof(Resources))]
        EXT04,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT05_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT05_Description), ResourceType = typeof(Resources))]
        EXT05,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT06_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT06_Description), ResourceType = typeof(Resources))]
        EXT06,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT07_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT07_Description), ResourceType = typeof(Resources))]
        EXT07,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT08_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT08_Description), ResourceType = typeof(Resources))]
        EXT08,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT09_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT09_Description), ResourceType = typeof(Resources))]
        EXT09,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT10_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT10_Description), ResourceType = typeof(Resources))]
        EXT10,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT11_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT11_Description), ResourceType = typeof(Resources))]
        EXT11,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT12_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT12_Description), ResourceType = typeof(Resources))]
        EXT12,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT13_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT13_Description), ResourceType = typeof(Resources))]
        EXT13,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT14_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT14_Description), ResourceType = typeof(Resources))]
        EXT14,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT15_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT15_Description), ResourceType = typeof(Resources))]
        EXT15,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT16_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT16_Description), ResourceType = typeof(Resources))]
        EXT16,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT17_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT17_Description), ResourceType = typeof(Resources))]
        EXT17,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT18_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT18_Description), ResourceType = typeof(Resources))]
        EXT18,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT19_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT19_Description), ResourceType = typeof(Resources))]
        EXT19,
        /// <summary>
        /// The EXT numbers are zero-padded to two digits, so ToString on EXT05 gives "EXT05", and
        /// Enum.Parse needs that exact text. Enum.Parse is case-sensitive unless its ignoreCase
        /// overload is used, so parsing "EXT5" or "ext05" with the default overload throws. Because
        /// of the padding, sorting the names as text puts EXT01 to EXT80 in the same order as their
        /// numbers.
        /// </summary>
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT20_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT20_Description), ResourceType = typeof(Resources))]
        EXT20,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT21_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT21_Description), ResourceType = typeof(Resources))]
        EXT21,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT22_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT22_Description), ResourceType = typeof(Resources))]
        EXT22,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT23_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT23_Description), ResourceType = typeof(Resources))]
        EXT23,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT24_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT24_Description), ResourceType = typeof(Resources))]
        EXT24,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT25_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT25_Description), ResourceType = typeof(Resources))]
        EXT25,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT26_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT26_Description), ResourceType = typeof(Resources))]
        EXT26,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT27_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT27_Description), ResourceType = typeof(Resources))]
        EXT27,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT28_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT28_Description), ResourceType = typeof(Resources))]
        EXT28,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT29_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT29_Description), ResourceType = typeof(Resources))]
        EXT29,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT30_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT30_Description), ResourceType = typeof(Resources))]
        EXT30,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT31_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT31_Description), ResourceType = typeof(Resources))]
        EXT31,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT32_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT32_Description), ResourceType = typeof(Resources))]
        EXT32,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT33_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT33_Description), ResourceType = typeof(Resources))]
        EXT33,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT34_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT34_Description), ResourceType = typeof(Resources))]
        EXT34,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT35_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT35_Description), ResourceType = typeof(Resources))]
        EXT35,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT36_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT36_Description), ResourceType = typeof(Resources))]
        EXT36,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT37_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT37_Description), ResourceType = typeof(Resources))]
        EXT37,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT38_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT38_Description), ResourceType = typeof(Resources))]
        EXT38,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT39_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT39_Description), ResourceType = typeof(Resources))]
        EXT39,
        /// <summary>
        /// Because of nameof, a member with each key's name must exist on Resources.
        /// DisplayAttribute also needs that member to be a public static string property. If it is
        /// not, GetName or GetDescription throws InvalidOperationException when called, not when
        /// the attribute is built. Changing how a Resources member is declared can therefore break
        /// display of this value at run time even though the build still succeeds.
        /// </summary>
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT40_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT40_Description), ResourceType = typeof(Resources))]
        EXT40,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT41_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT41_Description), ResourceType = typeof(Resources))]
        EXT41,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT42_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT42_Description), ResourceType = typeof(Resources))]
        EXT42,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT43_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT43_Description), ResourceType = typeof(Resources))]
        EXT43,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT44_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT44_Description), ResourceType = typeof(Resources))]
        EXT44,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT45_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT45_Description), ResourceType = typeof(Resources))]
        EXT45,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT46_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT46_Description), ResourceType = typeof(Resources))]
        EXT46,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT47_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT47_Description), ResourceType = typeof(Resources))]
        EXT47,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT48_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT48_Description), ResourceType = typeof(Resources))]
        EXT48,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT49_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT49_Description), ResourceType = typeof(Resources))]
        EXT49,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT50_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT50_Description), ResourceType = typeof(Resources))]
        EXT50,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT51_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT51_Description), ResourceType = typeof(Resources))]
        EXT51,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT52_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT52_Description), ResourceType = typeof(Resources))]
        EXT52,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT53_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT53_Description), ResourceType = typeof(Resources))]
        EXT53,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT54_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT54_Description), ResourceType = typeof(Resources))]
        EXT54,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT55_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT55_Description), ResourceType = typeof(Resources))]
        EXT55,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT56_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT56_Description), ResourceType = typeof(Resources))]
        EXT56,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT57_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT57_Description), ResourceType = typeof(Resources))]
        EXT57,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT58_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT58_Description), ResourceType = typeof(Resources))]
        EXT58,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT59_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT59_Description), ResourceType = typeof(Resources))]
        EXT59,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT60_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT60_Description), ResourceType = typeof(Resources))]
        EXT60,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT61_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT61_Description), ResourceType = typeof(Resources))]
        EXT61,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT62_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT62_Description), ResourceType = typeof(Resources))]
        EXT62,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT63_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT63_Description), ResourceType = typeof(Resources))]
        EXT63,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT64_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT64_Description), ResourceType = typeof(Resources))]
        EXT64,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT65_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT65_Description), ResourceType = typeof(Resources))]
        EXT65,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT66_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT66_Description), ResourceType = typeof(Resources))]
        EXT66,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT67_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT67_Description), ResourceType = typeof(Resources))]
        EXT67,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT68_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT68_Description), ResourceType = typeof(Resources))]
        EXT68,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT69_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT69_Description), ResourceType = typeof(Resources))]
        EXT69,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT70_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT70_Description), ResourceType = typeof(Resources))]
        EXT70,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT71_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT71_Description), ResourceType = typeof(Resources))]
        EXT71,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT72_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT72_Description), ResourceType = typeof(Resources))]
        EXT72,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT73_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT73_Description), ResourceType = typeof(Resources))]
        EXT73,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT74_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT74_Description), ResourceType = typeof(Resources))]
        EXT74,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT75_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT75_Description), ResourceType = typeof(Resources))]
        EXT75,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT76_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT76_Description), ResourceType = typeof(Resources))]
        EXT76,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT77_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT77_Description), ResourceType = typeof(Resources))]
        EXT77,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT78_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT78_Description), ResourceType = typeof(Resources))]
        EXT78,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT79_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT79_Description), ResourceType = typeof(Resources))]
        EXT79,
        /// <summary>
        /// EXT80 is the last numbered entry and holds 80. Adding EXT81 directly after it would give
        /// EXT81 the value 81. It would also move PartCalc from 81 to 82 and every PartRemark and
        /// CNCOut member up by one.
        /// </summary>
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT80_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT80_Description), ResourceType = typeof(Resources))]
        EXT80,
        /// <summary>
        /// PartCalc comes right after the EXT run and so has the value 81. It follows the same
        /// resource-key pattern as the EXT entries: nameof of its _Name and _Description members on
        /// Resources.
        /// </summary>
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_PartCalc_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_PartCalc_Description), ResourceType = typeof(Resources))]
        PartCalc,
        /// <summary>
        /// The three remark entries take the values 82, 83 and 84. The first one has no numeric
        /// suffix, so the names are PartRemark, PartRemark2 and PartRemark3. Parsing the text
        /// "PartRemark1" throws instead of giving PartRemark. The suffixes here are not
        /// zero-padded, unlike the EXT entries.
        /// </summary>
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_PartRemark_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_PartRemark_Description), ResourceType = typeof(Resources))]
        PartRemark,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_PartRemark2_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_PartRemark2_Description), ResourceType = typeof(Resources))]
        PartRemark2,
        /// <summary>
        /// PartRemark3 holds 84, which is the offset used to compute the CNCOut values that follow.
        /// </summary>
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_PartRemark3_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_PartRemark3_Description), ResourceType = typeof(Resources))]
        PartRemark3,
        /// <summary>
        /// The CNCOut entries run from 85 to 94, so CNCOutN equals 84 + N. For example, CNCOut1 is
        /// 85, CNCOut5 is 89 and CNCOut10 is 94. Their suffixes are not zero-padded, so sorting the
        /// ToString results as text places "CNCOut10" between "CNCOut1" and "CNCOut2" instead of
        /// last.
        /// </summary>
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut1_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut1_Description), ResourceType = typeof(Resources))]
        CNCOut1,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut2_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut2_Description), ResourceType = typeof(Resources))]
        CNCOut2,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut3_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut3_Description), ResourceType = typeof(Resources))]
        CNCOut3,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut4_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut4_Description), ResourceType = typeof(Resources))]
        CNCOut4,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut5_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut5_Description), ResourceType = typeof(Resources))]
        CNCOut5,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut6_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut6_Description), ResourceType = typeof(Resources))]
        CNCOut6,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut7_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut7_Description), ResourceType = typeof(Resources))]
        CNCOut7,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut8_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut8_Description), ResourceType = typeof(Resources))]
        CNCOut8,
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut9_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut9_Description), ResourceType = typeof(Resources))]
        CNCOut9,
        /// <summary>
        /// CNCOut10 is the last member and the highest defined value, 94. It has no trailing comma,
        /// so a member added after it needs one first. Casting 95 or higher gives an undefined
        /// value whose ToString is just the number, for example "95". Looking up its field by that
        /// name finds nothing, so no DisplayAttribute text can be read for it.
        /// </summary>
        [Display(Name = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut10_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut10_Description), ResourceType = typeof(Resources))]
        CNCOut10
    }
}
