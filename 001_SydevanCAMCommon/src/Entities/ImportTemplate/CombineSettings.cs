using Sydevan.CAM.Common.Properties;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using Sydevan.CAM.Utilities.Attributes;

namespace Sydevan.CAM.Common.Entities.ImportTemplate
{
    /// <summary>
    /// setting for combined files
    /// </summary>
    [XwikiTag("CC-import_combine_files")]
    public class CombineSettings
    {
        // Reference for language descriptions
        // REMARK: resource keys for new properties should be in this form...
        // for example: Property FlipMethod
        // Sydevan_CAM_Common_Entities_CombineSettings_FlipMethod_Name --> Localized name
        // Sydevan_CAM_Common_Entities_CombineSettings_FlipMethod_Description --> Localized Description
        [Display(ResourceType = typeof(Resources), Name = "Sydevan_CAM_Common_Entities_CombineSettings_FlipMethod_Name", Description = "Sydevan_CAM_Common_Entities_CombineSettings_FlipMethod_Description")]
        public Flip FlipMethod { get; set; }
    }
}
