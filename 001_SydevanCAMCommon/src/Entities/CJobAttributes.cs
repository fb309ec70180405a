/*
 * Defines the two choices of split method: a full set of five and a reduced set of three. Each
 * member's Display attribute names a key in the Resources class, and DisplayAttribute reads the
 * shown name and description from the static property of that name. The reduced set reuses the
 * same numbers and the same resource keys as the first three members of the full set.
 */
namespace Sydevan.CAM.Common.Entities
{
    /// <summary>
    /// TypeDescriptor-based conversion of this enum goes through ExcludeSplitMethodConverter
    /// instead of the default EnumConverter. Property grids and data binding use that path to
    /// convert values and list the standard values.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(ExcludeSplitMethodConverter))]
    public enum SplitMethods
    {
        /// <summary>
        /// Because ResourceType is set, GetName and GetDescription return the resource strings
        /// behind these keys, not the key text. Renaming a key without adding it to Resources
        /// breaks that lookup.
        /// </summary>
        [System.ComponentModel.DataAnnotations.DisplayAttribute(ResourceType = typeof(Sydevan.CAM.Common.Properties.Resources),
        Name = "Sydevan_CAM_Common_Entities_SplitMethods_Standard_Name",
        Description = "Sydevan_CAM_Common_Entities_SplitMethods_Standard_Description")]
        Standard = 0,

        [System.ComponentModel.DataAnnotations.DisplayAttribute(ResourceType = typeof(Sydevan.CAM.Common.Properties.Resources),
        Name = "Sydevan_CAM_Common_Entities_SplitMethods_Corner_Name",
        Description = "Sydevan_CAM_Common_Entities_SplitMethods_Corner_Description")]
        Corner = 1,

        [System.ComponentModel.DataAnnotations.DisplayAttribute(ResourceType = typeof(Sydevan.CAM.Common.Properties.Resources),
        Name = "Sydevan_CAM_Common_Entities_SplitMethods_CenterLongestLine_Name",
        Description = "Sydevan_CAM_Common_Entities_SplitMethods_CenterLongestLine_Description")]
        CenterLongestLine = 2,

        [System.ComponentModel.DataAnnotations.DisplayAttribute(ResourceType = typeof(Sydevan.CAM.Common.Properties.Resources),
        Name = "Sydevan_CAM_Common_Entities_SplitMethods_CenterInnerLongestLine_Name",
        Description = "Sydevan_CAM_Common_Entities_SplitMethods_CenterInnerLongestLine_Description")]
        CenterInnerLongestLine = 3,

        [System.ComponentModel.DataAnnotations.DisplayAttribute(ResourceType = typeof(Sydevan.CAM.Common.Properties.Resources),
        Name = "Sydevan_CAM_Common_Entities_SplitMethods_FinishTowardsCenter_Name",
        Description = "Sydevan_CAM_Common_Entities_SplitMethods_FinishTowardsCenter_Description")]
        FinishTowardsCenter = 4,

    }

    /// <summary>
    /// Values 0 to 2 match SplitMethods, so casting between the two enums keeps the meaning.
    /// SplitMethods values 3 and 4 have no named member here. This enum carries no TypeConverter
    /// attribute, so it uses the default enum conversion.
    /// </summary>
    public enum SplitMethodPtp
    {
        [System.ComponentModel.DataAnnotations.DisplayAttribute(ResourceType = typeof(Sydevan.CAM.Common.Properties.Resources),
        Name = "Sydevan_CAM_Common_Entities_SplitMethods_Standard_Name",
        Description = "Sydevan_CAM_Common_Entities_SplitMethods_Standard_Description")]
        Standard = 0,

        [System.ComponentModel.DataAnnotations.DisplayAttribute(ResourceType = typeof(Sydevan.CAM.Common.Properties.Resources),
        Name = "Sydevan_CAM_Common_Entities_SplitMethods_Corner_Name",
        Description = "Sydevan_CAM_Common_Entities_SplitMethods_Corner_Description")]
        Corner = 1,

        [System.ComponentModel.DataAnnotations.DisplayAttribute(ResourceType = typeof(Sydevan.CAM.Common.Properties.Resources),
        Name = "Sydevan_CAM_Common_Entities_SplitMethods_CenterLongestLine_Name",
        Description = "Sydevan_CAM_Common_Entities_SplitMethods_CenterLongestLine_Description")]
        CenterLongestLine = 2,

    }
}
