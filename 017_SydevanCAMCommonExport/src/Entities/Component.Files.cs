using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Sydevan.CAM.CommonExport.Entities
{
    /// <summary>
    /// The template file of a component: read from a path, saved as JSON into a folder under its name and extension.
    /// </summary>
    public abstract partial class Component
    {
        private static readonly JsonSerializerOptions writeOptions = new JsonSerializerOptions { WriteIndented = true };

        private DateTime loadedAt = DateTime.MaxValue;

        /// <summary>
        /// The file this component was read from or last saved to.
        /// </summary>
        [JsonIgnore]
        public string path { get; set; }

        /// <summary>
        /// True when the file was written by someone else after this component read or saved it.
        /// </summary>
        [JsonIgnore]
        public bool isDirtyExternal => !string.IsNullOrEmpty(path) && File.Exists(path) && File.GetLastWriteTimeUtc(path) > loadedAt;

        /// <summary>
        /// The extension of the component's template files, without the dot.
        /// </summary>
        public abstract string GetFileExtension();

        /// <summary>
        /// The name the component's file is saved under.
        /// </summary>
        protected abstract string GetFileName();

        /// <summary>
        /// Reads a component of type T from the template file at the path.
        /// </summary>
        public static T Load<T>(string path) where T : Component
        {
            using (var reader = new StreamReader(path))
            {
                var component = Load<T>(reader);
                component.path = path;
                component.loadedAt = File.GetLastWriteTimeUtc(path);
                return component;
            }
        }

        /// <summary>
        /// Writes the component as &lt;folder&gt;\&lt;name&gt;.&lt;extension&gt;; false when it has no name.
        /// </summary>
        public bool Save(string folder)
        {
            string name = GetFileName();
            if (string.IsNullOrWhiteSpace(name))
                return false;
            string file = Path.Combine(folder ?? string.Empty, name + "." + GetFileExtension());
            File.WriteAllText(file, JsonSerializer.Serialize(this, GetType(), writeOptions));
            path = file;
            loadedAt = File.GetLastWriteTimeUtc(file);
            return true;
        }
    }
}
