/*
 * Wraps a SawProductionPost that was loaded from a template file or handed in through With. The
 * card reads its path, name, description and image from it. Saving, deleting and validating work
 * against the template folder given in CustomSettings.
 */
using Sydevan.CAM.Common.Entities.Custom;
using Sydevan.Common.helper;
using Sydevan.CAM.Generic.Saws;
using System.IO;

namespace UI.infoFiles.Saw
{
    /// <summary>
    /// A saw production post template (*.sppj in the template folder), shown as a card in the saw post tab.
    /// </summary>
    public class InfoSawProductionPost : IInfoFile
    {
        /// <summary>
        /// Null after the parameterless constructor until With is called.
        /// </summary>
        public SawProductionPost ProductionPost { get; private set; }

        public string Path => ProductionPost?.path;

        public string Name => ProductionPost?.GeneralSettings?.MutualSawSettings?.Name;

        public string Description => ProductionPost?.GeneralSettings?.MutualSawSettings?.Description;

        public string Image => ProductionPost?.GeneralSettings?.MutualSawSettings?.ImageBase64;

        public string ExportType => ProductionPost?.ExportType.ToString();

        /// <summary>
        /// False while no post is held.
        /// </summary>
        public bool IsDirty => ProductionPost?.isDirtyExternal ?? false;

        public InfoSawProductionPost()
        {
        }

        public InfoSawProductionPost(string path)
        {
            // A file that cannot be loaded throws to the caller.
            ProductionPost = SawProductionPost.Load<SawProductionPost>(path);
        }

        /// <summary>
        /// Returns this so creation and assignment chain.
        /// </summary>
        public InfoSawProductionPost With(SawProductionPost post)
        {
            ProductionPost = post;
            return this;
        }

        public bool Save()
        {
            // Returns false when no post is held.
            return ProductionPost?.Save(CustomSettings.Settings.TemplateFolder) ?? false;
        }

        public bool Delete()
        {
            // A null Path makes File.Exists return false, so Delete reports false.
            if (File.Exists(Path))
            {
                File.Delete(Path);
                return true;
            }
            return false;
        }

        public bool Validate()
        {
            // CheckPath runs only when CheckName accepts the name.
            return Utils.CheckName(Name) && Utils.CheckPath(CustomSettings.Settings?.TemplateFolder, Name, ProductionPost?.GetFileExtension());
        }

        public object GetContext()
        {
            return ProductionPost;
        }

        public override string ToString() => Name;
    }
}
