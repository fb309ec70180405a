namespace Sydevan.Tools.Polyline
{
    /// <summary>
    /// The boolean operations between two closed polylines.
    /// </summary>
    public enum BooleanOperation
    {
        Union,
        Intersection,
        Difference,
        Xor
    }
}
