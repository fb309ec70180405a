/*
 * Supplies integer numbers through GetNumber for code that needs counter values.
 */
namespace Sydevan.CAM.Common.GlobalCounter
{
    public interface ICounterSource
    {
        int GetNumber();
    }
}
