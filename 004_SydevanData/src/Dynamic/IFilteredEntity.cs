/*
 * Contract for an entity that applies a string filter and returns a bool.
 */
namespace Sydevan.Data.Dynamic
{
    public interface IFilteredEntity
    {
        bool Apply(string filter);
    }
}
