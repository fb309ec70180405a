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
}
