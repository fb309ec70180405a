namespace Sydevan.Asms2
{
    /// <summary>
    /// Marks a view entity whose properties are a projection of other tables; an export keeps
    /// the mapped properties that such a type declares.
    /// </summary>
    public interface IProjection
    {
    }
}
