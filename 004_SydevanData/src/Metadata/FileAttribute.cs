/*
 * Declares an empty class with no members and no base type beyond Object.
 */
namespace Sydevan.Data.Metadata
{
    public class FileAttribute
    {
    }
}
