namespace Sydevan.Common
{
    /// <summary>
    /// The corner of a panel that its coordinates start from.
    /// </summary>
    public enum OriginPosition
    {
        BOTTOM_LEFT
    }
}
