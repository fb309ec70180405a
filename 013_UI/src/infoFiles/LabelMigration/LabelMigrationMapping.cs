/*
 * A grid row for the label migration window that links a production post to a target machine. Its
 * visible columns are read-only texts taken from the two objects it holds. Each column's header
 * text comes from a Resources property, named through nameof.
 */
using System.ComponentModel.DataAnnotations;
using UI.Properties;

namespace UI.infoFiles.LabelMigration
{
    /// <summary>
    /// One row of the label migration window: a post whose label settings are enabled, and the machine
    /// without labels (picked in the ComboBoxDropDown) that takes them over.
    /// </summary>
    public class LabelMigrationMapping
    {
        /// <summary>
        /// When no post is set, the three post columns show empty.
        /// </summary>
        [Display(Name = nameof(Resources.UI_infoFiles_LabelMigration_LabelMigrationMapping_ProductionPostName_Name), ResourceType = typeof(Resources))]
        public string ProductionPostName => FromProductionPost?.Name;

        [Display(Name = nameof(Resources.UI_infoFiles_LabelMigration_LabelMigrationMapping_ProductionPostPath_Name), ResourceType = typeof(Resources))]
        public string ProductionPostPath => FromProductionPost?.Path;

        [Display(Name = nameof(Resources.UI_infoFiles_LabelMigration_LabelMigrationMapping_ProductionPostDescription_Name), ResourceType = typeof(Resources))]
        public string ProductionPostDescription => FromProductionPost?.Description;

        /// <summary>
        /// Empty until a machine is picked.
        /// </summary>
        [Display(Name = nameof(Resources.UI_infoFiles_LabelMigration_LabelMigrationMapping_ToMachine_Name), ResourceType = typeof(Resources))]
        public string ToMachine => Machine?.Name;

        [Display(Name = nameof(Resources.UI_infoFiles_LabelMigration_LabelMigrationMapping_MachineDescription_Name), ResourceType = typeof(Resources))]
        public string MachineDescription => Machine?.Description;

        /// <summary>
        /// Hidden from generated columns; the grid shows only the text columns taken from this
        /// object.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public InfoProductionPost FromProductionPost { get; set; }

        [Display(AutoGenerateField = false)]
        public InfoMachineGuillotine Machine { get; set; }
    }
}
