namespace Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.ToolAssign
{
    /// <summary>
    /// Assigns the tools of the operations by one of the tool's properties.
    /// </summary>
    public class ToolAssignement
    {
    }
}
