namespace Sydevan.CAM.CommonExport.Entities.Machines
{
    /// <summary>
    /// A CNC machine (.mj).
    /// </summary>
    public class Machine : Component
    {
    }
}
