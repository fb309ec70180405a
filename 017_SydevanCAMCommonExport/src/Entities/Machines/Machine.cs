namespace Sydevan.CAM.CommonExport.Entities.Machines
{
    /// <summary>
    /// A CNC machine (.mj).
    /// </summary>
    public partial class Machine : Component
    {
    }
}
