/*
 * Merges another export file into this one; CanMergeWith tells whether that applies.
 */
namespace Sydevan.CAM.Common.Interfaces
{
    public interface ICanMergeFiles
    {
        void Merge(IExportFile exportFile);

        bool CanMergeWith(IExportFile exportFile);
    }
}
