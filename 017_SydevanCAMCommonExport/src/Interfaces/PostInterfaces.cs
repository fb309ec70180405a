namespace Sydevan.CAM.CommonExport.Interfaces
{
    /// <summary>
    /// The pre-calculation of a post (CNC or TrueShape).
    /// </summary>
    public interface IPreCalculation
    {
        IPocketCalc GetPocketCalculation();
    }

    /// <summary>
    /// How the pockets of the parts are milled.
    /// </summary>
    public interface IPocketCalc
    {
    }
}
