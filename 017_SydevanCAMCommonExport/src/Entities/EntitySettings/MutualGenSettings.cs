namespace Sydevan.CAM.CommonExport.Entities.EntitySettings
{
    /// <summary>
    /// What every export template shows about itself: name, description and picture.
    /// </summary>
    public class MutualGenSettings
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string pathToImage { get; set; }

        public string ImageBase64 { get; set; }
    }

    /// <summary>
    /// How the exported files are named, and which edge bander export it is.
    /// </summary>
    public class ExportSettings
    {
        public string BuildFileName { get; set; }

        public bool IsComplex { get; set; }

        public bool IsAdvanced { get; set; }
    }
}
