namespace Sydevan.Tools.Math2D.MathEnums
{
    /// <summary>
    /// Turning sense of an arc given by a radius, numbered as the CAM direction enums are
    /// (NotAny 0, CounterClockwise 1, ClockWise 2, CounterClockwiseLarge 3, ClockWiseLarge 4).
    /// </summary>
    public enum ArcDirection
    {
        NotAny,
        CounterClockwise,
        ClockWise,
        CounterClockwiseLarge,
        ClockWiseLarge
    }
}
