namespace Sydevan.CAM.CommonExport.Interfaces
{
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
