// Stand-in for the post-processors (Sydevan.CAM.Converter.Export): the template files the front end reads and makes
// through them. Machines are read as the JSON they are; new machines and saw templates carry only their type and name.
using System;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.CommonExport.Entities;
using Sydevan.CAM.CommonExport.Entities.Machines;
using Sydevan.CAM.Generic.Saws;

namespace Sydevan.CAM.Converter
{
    public static partial class Export
    {
        /// <summary>
        /// Reads the machine template at the path; no older format is converted here.
        /// </summary>
        public static T GetTypedMachine<T>(string path, out bool converted) where T : Component
        {
            converted = false;
            return Component.Load<T>(path);
        }

        /// <summary>
        /// A new machine for the export format, nesting unless it is point to point.
        /// </summary>
        public static T GetNewTypedMachine<T>(bool isPTP, ExportFileType type) where T : Machine, new()
        {
            var machine = new T();
            machine.settings.unitSettings.ExportType = type.ToString();
            machine.settings.unitSettings.isNesting = !isPTP;
            return machine;
        }

        public static SawMachine GetDefaultSawMachine(string type)
        {
            var machine = new SawMachine { ExportType = ParseSawType(type) };
            machine.GeneralSettings.MutualSawSettings.Name = type;
            return machine;
        }

        public static SawProductionPost GetDefaultSawPost(string type)
        {
            var post = new SawProductionPost { ExportType = ParseSawType(type) };
            post.GeneralSettings.MutualSawSettings.Name = type;
            return post;
        }

        private static ExportSawType ParseSawType(string type) =>
            Enum.TryParse(type, true, out ExportSawType sawType) ? sawType : throw new ArgumentException($"No saw format is named {type}", nameof(type));
    }
}
