namespace Sydevan.CAM.Common.Interfaces
{
    /// <summary>
    /// A list shown as a tree that adds its own new items.
    /// </summary>
    public interface ITreeList
    {
        void AddNewItem();
    }
}
