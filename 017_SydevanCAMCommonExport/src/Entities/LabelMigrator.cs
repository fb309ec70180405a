using System;
using Sydevan.CAM.CommonExport.Entities.Machines;
using Sydevan.CAM.CommonExport.Entities.Machines.MachSettings;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts;
using Sydevan.CAM.CommonExport.Interfaces;

namespace Sydevan.CAM.CommonExport.Entities
{
    /// <summary>
    /// Moves the part labels of a production post to the machine, where they are kept now.
    /// </summary>
    public static class LabelMigrator
    {
        /// <summary>
        /// The machine takes the post's label settings; the post's own are switched off.
        /// </summary>
        public static void Migrate(ProductionPost post, IMachSupportsLabels machine)
        {
            if (post == null)
                throw new ArgumentNullException(nameof(post));
            if (machine == null)
                throw new ArgumentNullException(nameof(machine));
            var from = post.Settings.LabelSettings;
            if (machine.GetLabelSettings() is LabelSettings labels)
                labels.PartLabelSettings = new PartLabelSettings
                {
                    Enable = from.Enable,
                    LabelTemplate = from.LabelTemplate,
                    SubPartLabels = new SubPartLabelSettings { Enable = from.SubPartLabels?.Enable ?? false }
                };
            from.Enable = false;
        }
    }
}
