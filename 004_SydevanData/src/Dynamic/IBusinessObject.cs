/*
 * Contract for an object that saves asynchronously, detaches, and tracks per-property changes.
 */
using System.Threading.Tasks;

namespace Sydevan.Data.Dynamic
{
    public interface IBusinessObject
    {
        Task<int> SaveAsync();
        void Detach();

        bool IsDirty { get; }
        bool HasChanged(string property);
        void Reset(string property);

    }

}
