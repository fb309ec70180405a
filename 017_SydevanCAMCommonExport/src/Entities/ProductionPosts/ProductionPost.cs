namespace Sydevan.CAM.CommonExport.Entities.ProductionPosts
{
    /// <summary>
    /// A production post (.ppj): how a project is turned into programs for a machine.
    /// </summary>
    public partial class ProductionPost : Component
    {
    }
}
