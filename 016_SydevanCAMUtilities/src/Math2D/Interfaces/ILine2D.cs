namespace Sydevan.Tools.Math2D.Interfaces
{
    /// <summary>
    /// A straight segment from Start to End.
    /// </summary>
    public interface ILine2D
    {
        IVector2D Start { get; set; }
        IVector2D End { get; set; }
    }
}
