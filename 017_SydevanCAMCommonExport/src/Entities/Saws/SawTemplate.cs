namespace Sydevan.CAM.CommonExport.Entities.Saws
{
    /// <summary>
    /// A template of the saw side: a saw machine or a saw production post.
    /// </summary>
    public abstract class SawTemplate : Component
    {
    }
}
