namespace Sydevan.CAM.SDK.Entities.Result.Export
{
    /// <summary>
    /// Whether an export succeeded, with the request that asked for it.
    /// </summary>
    public class ExportResultOverview<T>
    {
        public T Request { get; set; }

        public bool Success { get; set; }
    }
}
