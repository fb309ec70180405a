/*
 * Wraps a SawMachine that has been loaded from a template file, or else handed in through
 * WithMachine. It exposes the machine's path, name, description and image so the card can show
 * them. It also saves, deletes and validates the machine against the template folder given in
 * CustomSettings. getAllMachines builds one card for each readable *.smj file in that folder.
 */
using Sydevan.CAM.Common.Entities.Custom;
using Sydevan.Common.helper;
using Sydevan.CAM.Generic.Saws;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;

namespace UI.infoFiles.Saw
{
    /// <summary>
    /// A saw machine template (*.smj in the template folder), shown as a card in the saw machine tab.
    /// </summary>
    public class InfoSawMachine : IInfoFile
    {
        /// <summary>
        /// Null after the parameterless constructor until WithMachine is called; every property
        /// below then gives null or false.
        /// </summary>
        public SawMachine Machine { get; private set; }

        public string Path => Machine?.path;

        public string Name => Machine?.GeneralSettings?.MutualSawSettings?.Name;

        public string Description => Machine?.GeneralSettings?.MutualSawSettings?.Description;

        public string Image => Machine?.GeneralSettings?.MutualSawSettings?.ImageBase64;

        public string ExportType => Machine?.ExportType.ToString();

        /// <summary>
        /// A missing machine counts as unchanged.
        /// </summary>
        public bool IsDirty => Machine?.isDirtyExternal ?? false;

        public InfoSawMachine()
        {
        }

        public InfoSawMachine(string path)
        {
            // Load errors reach the caller; getAllMachines catches them for each file.
            Machine = SawMachine.Load<SawMachine>(path);
        }

        /// <summary>
        /// Returns this, so a new card can be created and filled in one expression.
        /// </summary>
        public InfoSawMachine WithMachine(SawMachine machine)
        {
            Machine = machine;
            return this;
        }

        /// <summary>
        /// Every *.smj file of the template folder; a file that cannot be read is logged and left out.
        /// </summary>
        public static List<InfoSawMachine> getAllMachines()
        {
            var machines = new List<InfoSawMachine>();
            string folder = CustomSettings.Settings.TemplateFolder;
            // A template folder that does not exist gives an empty list instead of an error.
            if (!Directory.Exists(folder))
                return machines;
            foreach (string file in Directory.GetFiles(folder, "*.smj"))
            {
                try
                {
                    machines.Add(new InfoSawMachine(file));
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Could not read saw machine " + file);
                }
            }
            return machines;
        }

        public bool Save()
        {
            // Saves into the current template folder, so a machine loaded from elsewhere is
            // written there; false when there is no machine.
            return Machine?.Save(CustomSettings.Settings.TemplateFolder) ?? false;
        }

        public bool Delete()
        {
            // With no machine, Path is null, File.Exists returns false, and nothing is deleted.
            if (File.Exists(Path))
            {
                File.Delete(Path);
                return true;
            }
            return false;
        }

        public bool Validate()
        {
            // The name is checked first; the path check runs only for a name that passes.
            return Utils.CheckName(Name) && Utils.CheckPath(CustomSettings.Settings?.TemplateFolder, Name, Machine?.GetFileExtension());
        }

        public object GetContext()
        {
            return Machine;
        }

        public override string ToString() => Name;
    }
}
