namespace Sydevan.Tools.Math2D.Interfaces
{
    /// <summary>
    /// A point or vector in the plane.
    /// </summary>
    public interface IVector2D
    {
        double X { get; set; }
        double Y { get; set; }
    }
}
