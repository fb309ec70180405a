/*
 * Lets an implementer report its machine area as a string.
 */
namespace Sydevan.CAM.Common.Interfaces
{
    public interface ICanDefineMachineArea
    {
        string GetMachineArea();
    }
}
