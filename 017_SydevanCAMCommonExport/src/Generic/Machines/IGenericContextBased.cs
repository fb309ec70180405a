namespace Sydevan.CAM.Generic.Common.Entities.Machines
{
    /// <summary>
    /// A setting whose template is written against the operations of one draw type.
    /// </summary>
    public interface IGenericContextBased
    {
        string DrawContextType { get; }
    }
}
