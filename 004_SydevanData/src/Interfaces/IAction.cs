/*
 * Contract for an executable action exposing parameters, result, content type and TryNext.
 */
namespace Sydevan.Data.Interfaces
{
    public interface IAction
    {
        object Parameters { get; }
        void Execute();
        object Result { get; }
        string ContentType { get; }

        bool TryNext { get; }
    }

}
