namespace Sydevan.Tools.Math2D.Interfaces
{
    /// <summary>
    /// A segment from Start to End bent by Bulge: tan(included angle / 4), positive counter-clockwise, 0 straight.
    /// </summary>
    public interface IArc2D : ILine2D
    {
        double Bulge { get; set; }
    }
}
