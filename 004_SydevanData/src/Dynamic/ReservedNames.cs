/*
 * Holds the reserved names DBEdit and PropertySets as shared constants.
 */
namespace Sydevan.Data.Dynamic
{
    public static class ReservedNames
    {
        public static readonly string DBEdit = "DBEdit";
        public static readonly string PropertySets = "PropertySets";
    }
}
