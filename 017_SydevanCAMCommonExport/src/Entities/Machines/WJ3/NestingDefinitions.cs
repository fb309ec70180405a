namespace Sydevan.CAM.CommonExport.Entities.Machines.WJ3
{
    /// <summary>
    /// The rules of a nesting machine that are written against its layouts.
    /// </summary>
    public class NestingDefinitions
    {
    }
}
