/*
 * Describes a TrueShape CNC machine template that is saved with the tmj extension and named after
 * its general settings. Its settings group the general, unit and export settings. The machine
 * reports the unit settings' file type as its export type, and it always reports that it nests.
 */
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.CommonExport.Entities.EntitySettings;
using Sydevan.CAM.CommonExport.Entities.Machines.MachSettings;
using Sydevan.CAM.CommonExport.Interfaces;

namespace Sydevan.CAM.CommonExport.Entities.TrueShape
{
    /// <summary>
    /// A TrueShape (nesting of free shapes) CNC machine (.tmj).
    /// </summary>
    public class MachineTrueShape : Component, ICncMachine
    {
        public MachineTrueShapeSettings Settings { get; set; } = new MachineTrueShapeSettings();

        public override string GetFileExtension() => "tmj";

        protected override string GetFileName() => Settings?.GeneralSettings?.Name;

        /// <summary>
        /// Settings and UnitSettings are read without null checks, so this call throws if either
        /// has been set to null.
        /// </summary>
        public ExportFileType GetExportFileType() => Settings.UnitSettings.FileType;

        /// <summary>
        /// A TrueShape machine always nests.
        /// </summary>
        public bool IsNesting() => true;
    }

    public class MachineTrueShapeSettings
    {
        public MutualGenSettings GeneralSettings { get; set; } = new MutualGenSettings();

        public UnitSettings UnitSettings { get; set; } = new UnitSettings();

        public ExportSettings ExportSettings { get; set; } = new ExportSettings();
    }
}
