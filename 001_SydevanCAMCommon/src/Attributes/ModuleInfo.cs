namespace Sydevan.CAM.Common.Attributes
{
    /// <summary>
    /// A licensed import or export module, by the file extension it handles.
    /// </summary>
    public class ModuleInfo
    {
        public string FileExtension { get; set; }
    }
}
